/*
 * Fills the options dialog from the preference provider. Connection counts are clamped to their
 * spinners' maxima. Accelerated encoding is offered only when it isn't forbidden, the stored
 * availability is 0 and a transcoder type other than kGpu_None is stored. LoadSettings computes
 * that flag once and passes it to ShowAcceleratorIcon, while UpdateGpuInfo rereads the same
 * preferences to choose the checkbox label and vendor logo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoFileToIPOD_EXTERN;
using AlnoZa.VideoUtils;
using AlnoZa.Presets;

namespace FreeAllDownload
{
	public partial class OptionsForm : OptionsFormBase
	{
		private void LoadSettings()
		{
            // Math.Min keeps a stored count above the spinner's Maximum from reaching Value, which
            // would throw; for example, a stored 20 with Maximum 16 shows 16.
            AccelerationConnectionsUpDown.Value = Math.Min(this.provider.get<int>(Main.PreferenceKeys.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS), AccelerationConnectionsUpDown.Maximum);
            ProxyConnectionsUpDown.Value = Math.Min(this.provider.get<int>(Main.PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY), ProxyConnectionsUpDown.Maximum);

            // A missing availability preference falls back to -1, which fails the == 0 test, so
            // acceleration stays off.
            bool bEnableGPU = !this.provider.get<bool>(Defs.PN.ForbidAccelerateEncodingOption.ToString(), false) && this.provider.get<int>(Defs.PN.TranscoderAvailability.ToString(), -1) == 0 && EGpuTranscoder.kGpu_None != (EGpuTranscoder)this.provider.get<int>(Defs.PN.TranscoderAvailableType.ToString(), 0); 

            // A stored true is ignored while bEnableGPU is false, so the box is never checked
            // while disabled.
            AccelerateEncodingCheckBox.Checked = bEnableGPU && this.provider.get<bool>(Defs.PN.AccelerateEncoding.ToString());
            AccelerateEncodingCheckBox.Enabled = bEnableGPU;

            AccelerationLinkLabel.Visible = !bEnableGPU;

            UpdateGpuInfo();
            ShowAcceleratorIcon(bEnableGPU);
        }

        private void UpdateGpuInfo()
        {
            SystemHelper.ETranscoderAvailability transcoderAvailability = (SystemHelper.ETranscoderAvailability)this.provider.get<int>(Defs.PN.TranscoderAvailability.ToString(), -1);
            EGpuTranscoder gpuTranscoder = (EGpuTranscoder)this.provider.get<int>(Defs.PN.TranscoderAvailableType.ToString(), 0);

            string vendor;

            switch (gpuTranscoder)
            {
                case EGpuTranscoder.kGpu_ATI:
                    vendor = "AMD";
                    AccelerateEncodingCheckBox.Text = GetLocalizedString("Options_UseAccelerateEncoding_AMD");
                    break;              
                
                
                case EGpuTranscoder.kGpu_CUDA:
                    vendor = "nVIDIA";
                    AccelerateEncodingCheckBox.Text = GetLocalizedString("Options_UseAccelerateEncoding_nVidia");
                    break;
                              
                // Any type other than ATI or CUDA hides the logo and returns before the resource
                // lookup, which needs a vendor.
                default:
                    GpuLogoPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
                    GpuLogoPictureBox.Visible = false;
                    return;
                
            }

            GpuLogoPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            // For example, AMD with availability 0 loads Icons\Hardware_acceleration_AMD.png. A
            // non-zero value appends an underscore and its enum member name.
            GpuLogoPictureBox.Image = new Bitmap(typeof (CommonData).Assembly.GetManifestResourceStream(@"Icons\Hardware_acceleration_" + vendor + 
                                                                (transcoderAvailability == 0 ? "" : "_" + Enum.GetName(typeof(SystemHelper.ETranscoderAvailability), transcoderAvailability)) 
                                                                + ".png"));
            
        }

        private void ShowAcceleratorIcon(bool enable)
        {           
            StatusPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            // Enabled loads Icons\Hardware_acceleration_.png and disabled loads
            // Icons\Hardware_acceleration_Off.png.
            StatusPictureBox.Image = new Bitmap(typeof(CommonData).Assembly.GetManifestResourceStream(@"Icons\Hardware_acceleration_" + (enable ?  "" :  "Off") + ".png"));
            
        }
    }
}
