/*
 * Dialog and link-click handlers for the main download window: a delete confirmation that prompts
 * only when something in the download list is selected, a five-line information box whose width
 * follows its widest line, and handlers that open the support page, a link's URL, the proxy
 * settings tab or the common bin folder. The information box wires its OK button to OnOkClicked,
 * which opens the selected item in a browser, releases resources and exits. HandleFormClosed runs
 * the same release-and-exit without opening anything. Failures to open a URL are written to
 * DvsMain.Log.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.RockIdHelper;
using static AlnoZa.Utils.AdsHelper;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Returns true when the caller may go on: either nothing is selected, so no prompt appears
        /// at all, or the user answers Yes. Only a No answer returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConfirmDeleteSelected()
        {
            bool bResult = false;
            string sMsg;
            // Stops at the first selected item, since only whether any selection exists matters,
            // not how many.
            foreach (DliItem item in downloadView.Items)
            {
                if (IsItemSelected(item))
                {
                    bResult = true;
                    break;
                }
            }

            if (!bResult)
            {
                return true;
            }

            sMsg = String.Format(StringTable.StringTable.GetString(15768), GetConfirmMessageArg1(), GetConfirmMessageArg2());
            DialogResult dr = MessageBoxEx.Show(this, 
                sMsg,
                GetConfirmText(), 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question, 
                MessageBoxDefaultButton.Button1);
            if (dr == DialogResult.Yes)
            {
                // Output files are cleaned up only after a Yes answer, before returning true.
                CleanupOutputFiles(null);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds five auto-sized labels stacked at fixed y offsets 15, 41, 67, 93 and 125 at x 12,
        /// and tracks the widest measured text so the box can be sized to fit it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowLinkedMessage()
        {
            IList<Control> controls = new List<Control>();
            Label lblFirst = new Label();
            Label lblSecond = new Label();
            Label lblThird = new Label();
            Label lblFourth = new Label();
            Label lblFifth = new Label();
            float fMaxWidth = 0f;
            float fWidth = 0f;

            lblFirst.AutoSize = true;
            lblFirst.Location = new Point(12, 15);
            lblFirst.Name = StringTable.StringTable.GetString(15788);
            lblFirst.Size = new Size(353, 17);
            lblFirst.TabStop = true;
            lblFirst.Text = StringTable.StringTable.GetString(15824) + GetFirstLineValue();
            controls.Add(lblFirst);
            // fMaxWidth starts from the first label's measured width, and each later label
            // replaces it only when strictly wider.
            fMaxWidth = this.GetGraphics().MeasureString(lblFirst.Text, lblFirst.Font).Width;

            lblSecond.AutoSize = true;
            lblSecond.Location = new Point(12, 41);
            lblSecond.Name = StringTable.StringTable.GetString(15834);
            lblSecond.Size = new Size(389, 17);
            lblSecond.TabStop = true;
            lblSecond.Text = StringTable.StringTable.GetString(15872) + GetSecondLineValue();
            fWidth = this.GetGraphics().MeasureString(lblSecond.Text, lblSecond.Font).Width;
            if (fWidth > fMaxWidth)
            {
                fMaxWidth = fWidth;
            }
            controls.Add(lblSecond);

            lblThird.AutoSize = true;
            lblThird.Location = new Point(12, 67);
            lblThird.Name = StringTable.StringTable.GetString(15882);
            lblThird.Size = new Size(388, 13);
            lblThird.Text = StringTable.StringTable.GetString(15920) + GetThirdLineValue();
            fWidth = this.GetGraphics().MeasureString(lblThird.Text, lblThird.Font).Width;
            if (fWidth > fMaxWidth)
            {
                fMaxWidth = fWidth;
            }
            lblThird.TabStop = true;
            controls.Add(lblThird);

            lblFourth.AutoSize = true;
            lblFourth.Location = new Point(12, 93);
            lblFourth.Name = StringTable.StringTable.GetString(15930);
            lblFourth.Size = new Size(420, 17);
            lblFourth.TabStop = true;
            lblFourth.Text = StringTable.StringTable.GetString(15962) + GetFourthLineValue();
            fWidth = this.GetGraphics().MeasureString(lblFourth.Text, lblFourth.Font).Width;
            if (fWidth > fMaxWidth)
            {
                fMaxWidth = fWidth;
            }
            controls.Add(lblFourth);

            lblFifth.AutoSize = true;
            lblFifth.Location = new Point(12, 125);
            lblFifth.Name = StringTable.StringTable.GetString(15972);
            lblFifth.Size = new Size(420, 17);
            lblFifth.TabStop = true;
            // Unlike the other four labels, the fifth has no string-table prefix, and its text is
            // cast from GetFifthLineText's result.
            lblFifth.Text = (string)GetFifthLineText();
            fWidth = this.GetGraphics().MeasureString(lblFifth.Text, lblFifth.Font).Width;
            if (fWidth > fMaxWidth)
            {
                fMaxWidth = fWidth;
            }
            controls.Add(lblFifth);

            CommonLinkedMsgBox msgBox = new CommonLinkedMsgBox(this);
            // Width is the widest line plus 50 pixels, truncated to int, and height is fixed at
            // 235. For example, a widest line of 380.6 gives a width of 430.
            msgBox.Size = new Size((int)fMaxWidth + 50, 235);
            msgBox.Text = GetInformationText();
            // Subscribed before Show so that an OK click reaches OnOkClicked. The label list and
            // the OkLater button set are passed together.
            msgBox.onBtnOkClicked += new EventHandler(OnOkClicked);
            msgBox.Show(controls, CommonLinkedMsgBox.Buttons.OkLater);
        }
        /// <summary>
        /// Order matters here: the browser is opened with the sender and args forwarded, then
        /// resources are released, and only then does the application exit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOkClicked(object sender, EventArgs e)
        {
            OpenSelectedInBrowser(sender, e);
            ReleaseResources();
            ExitApplication();
        }
        /// <summary>
        /// Same shutdown sequence as OnOkClicked, without opening a browser first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleFormClosed(object sender, EventArgs e)
        {
            ReleaseResources();
            ExitApplication();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSupportLinkClicked2(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var sSupportUrl = DvsUrls.SupportUrl;
            // A nonzero return from OpenUrlInBrowser counts as failure and is logged with the URL
            // between two string-table fragments.
            if (NetUtils.OpenUrlInBrowser(sSupportUrl) != 0)
            {
                DvsMain.Log.Error(StringTable.StringTable.GetString(16006) + sSupportUrl + StringTable.StringTable.GetString(16048));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnProxySettingsLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The Proxy tab and its focus are set on the options form before OnSettingsClick runs,
            // so the settings open at the proxy options.
            GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Proxy);
            GetOptionsForm().SetFocusToProxyOptions();
            OnSettingsClick(this, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLinkOpenUrlClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The URL comes from the clicked link's LinkData. The as cast yields null when that
            // data is not a string, and that null is passed on unchanged.
            string sUrl = e.Link.LinkData as string;

            if (NetUtils.OpenUrlInBrowser(sUrl) != 0)
            {
                // The logged name is fixed text, not taken from this method, so it stays the same
                // however the handler is wired.
                DvsMain.Log.Error($"{GetType().Name}.OnHtmlLinkClicked() Can't open url ='{sUrl}' description=''.");
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOpenBinFolderClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string sRtmpDumpLocatedFolder = "";
            // The folder path comes from FileUtils for the CommonBin folder type and replaces the
            // empty initial value straight away.
            sRtmpDumpLocatedFolder = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin);
            // The folder is opened only when the bundled executable exists in it; otherwise the
            // click does nothing and nothing is logged.
            if (File.Exists(Path.Combine(sRtmpDumpLocatedFolder, "rtmpdump.exe")))
            {
                // The start info is built from the folder path alone, so the folder itself is
                // handed to DownloadHelper's process start rather than the executable inside it.
                ProcessStartInfo psi = new ProcessStartInfo(sRtmpDumpLocatedFolder);
                DownloadHelpers.DownloadHelper.StartProcess(psi);
            }
        }
    }

}
