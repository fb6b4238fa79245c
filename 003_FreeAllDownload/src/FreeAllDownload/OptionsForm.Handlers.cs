/*
 * Event handlers for the options dialog. They uppercase serial input, run activation on a worker
 * thread, pick or reset the output folder, and open help or store links. They also enable controls
 * that depend on checkboxes, keep the browser add-on checkboxes matched to their parent, reorder
 * the name-part list and retitle the conversion checkbox. StartActivation and RunActivation share
 * the activationPending flag. It is set on the UI thread before the worker starts and cleared on
 * the worker thread once a result exists.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using static AlnoZa.dlhpr_extern;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using AlnoZa.VideoFileToIPOD_EXTERN;
using FreeAllDownload.Properties;


namespace FreeAllDownload
{
	public partial class OptionsForm : OptionsFormBase
	{
		#region Ввод серийного номера
		/// <summary>
		/// Переводит вводимые символы в верхний регистр.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HandleKeyPress( object sender, KeyPressEventArgs e )
		{
			// Characters above 'A' are uppercased, so 'b' becomes 'B'; 'A' and everything below
			// it, such as digits, control keys and '@', pass through unchanged.
			if( e.KeyChar > 'A' )
				e.KeyChar = e.KeyChar.ToString().ToUpper()[0];
		}

		/// <summary>
		/// The body is empty, so any event wired here is absorbed with no effect.
		/// </summary>
		private void IgnoreEvent( object sender, EventArgs e )
		{
		}
		#endregion

		#region Метод StartActivation - обработчик нажатия кнопки регистрации.
		/// <summary>
		/// Метод StartActivation - обработчик нажатия кнопки регистрации.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StartActivation(object sender, EventArgs e)
		{
			// The serial box text, trimmed, serves as the email; blank or whitespace-only input
			// returns before any state changes.
			string email			= serialTextBox.Text.Trim();

			if( string.IsNullOrEmpty( email ) )
				return;

			// Clicks are ignored while a previous activation is still running; the flag is cleared
			// only at the end of RunActivation.
			if( activationPending )
				return;

			activationPending = true;

			// The input box and button are disabled here and are not re-enabled anywhere in this
			// method or in RunActivation.
			serialTextBox.Enabled	= false;
			submitButton.Enabled	= false;

			string fingerprint		= "<FINGERPRINT>";
			string exeName			= "<PRODUCT_CODE>";

			// The serial number of the drive holding the system folder is passed, as a decimal
			// string, as the second ActivationData argument; the third, sixth and seventh
			// arguments are empty strings.
			ulong currentDriveSerial	= SysUtils.GetDiskSerialNumber( Environment.GetFolderPath( System.Environment.SpecialFolder.System ) );

			string serialRk 		= currentDriveSerial.ToString();
			
			ActivationData data		= new ActivationData(email,
													serialRk,
													"",
													fingerprint,
													exeName,
													"",
													"");
				
			// Activation runs on its own thread so the dialog stays responsive; the data reaches
			// RunActivation as an untyped object.
			Thread thread			= new Thread( new ParameterizedThreadStart( this.RunActivation ) );
			thread.Start( data );
		}

		/// <summary>
		/// Метод RunActivation вызывает метод регистрации и передаёт 
		/// результат (в том числе ошибку) в AfterPerformRegistration.
		/// </summary>
		/// <param name="data">Данные для регистрации.</param>
		private void RunActivation( object data )
		{
			// Any argument that is not ActivationData ends the thread at once, leaving
			// activationPending set.
			if( !( data is ActivationData ) )
				return;

			logger.Debug( "RunActivation. Activation started" );

			ActivationData activationData	= data as ActivationData;

			// If no registrationHandler is set, this default result is the one reported.
			ActivationResult result			= new ActivationResult();

			try
			{
				if( registrationHandler != null )
					result		= registrationHandler( activationData );
			} catch( SubscriptionMgrException exc )
			{
				// The exception's system and custom error codes are copied into a fresh result, so
				// the failure is still reported through AfterPerformRegistration.
				result					= new ActivationResult();
				result.ErrorCode		= exc.SystemError;
				result.ExtendedErrorCode = exc.CustomError;

				logger.Debug( "OnRegistrationClicked. SubscriptionMgrException in PerformRegistration(). SystemError: " + exc.SystemError + " CustomError: " + exc.CustomError + " Exception details: " + exc.ToString() );
			} catch( Exception exc )
			{
				result					= new ActivationResult();
				// Any other exception is reported with 100001 in both error fields.
				result.ErrorCode		= 100001;
				result.ExtendedErrorCode = 100001;

				logger.Debug( "OnRegistrationClicked. Exception in PerformRegistration(): " + exc.ToString() );
			}

			// Every exception from the handler is caught above, so the flag is cleared on success
			// and failure alike, before the result is delivered.
			activationPending = false;
			
			// The result is delivered only while the form still has a window handle; this call
			// runs on the worker thread.
			if( IsHandleCreated )
				AfterPerformRegistration( result );

			logger.Debug( "RunActivation. Activation finished" );
		}
		#endregion

		#region Сброс выходной папки на папку по умолчанию.
		/// <summary>
		/// Сброс выходной папки на папку по умолчанию.
		/// </summary>
		private void ResetOutputFolder( object sender, EventArgs e )
		{
			// The default folder comes from the owning form, cast to Main.
			outputFolderBox.Text = ( parent as Main ).GetDefaultOutputFolder();
		}
		#endregion
		#region Обработчик для события UpdateAcceleratedDownloadControls
		/// <summary>
		/// Обработчик для события UpdateAcceleratedDownloadControls
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void UpdateAcceleratedDownloadControls( object sender, EventArgs e )
		{
			// The connections count and its label are usable only while accelerated download is
			// checked.
			AccelerationConnectionsUpDown.Enabled	= acceleratedDownloadCheckBox.Checked;
			connectionsLabel.Enabled						= acceleratedDownloadCheckBox.Checked;
		}
		#endregion

		private void OnProxyModeChanged( object sender, EventArgs e )
		{
			UpdateProxyControls();
		}

		#region Обработчик для события ShowGpuHelp.
		/// <summary>
		/// Обработчик для события ShowGpuHelp.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowGpuHelp( object sender, EventArgs e )
		{
			string url = DvsUrls.AboutCuda;
			// The available GPU transcoder type is read from settings, defaulting to 0; only the
			// ATI type switches to the ATI page, any other value keeps the CUDA page.
			EGpuTranscoder gpuTranscoder = (EGpuTranscoder)provider.get<int>( Defs.PN.TranscoderAvailableType.ToString(), 0 );
			if( gpuTranscoder == EGpuTranscoder.kGpu_ATI )
				url = DvsUrls.AboutAti;
			// A non-zero return means the browser could not be opened; it is only logged.
			if( NetUtils.OpenUrlInBrowser( url ) != 0 )
				logger.Error( string.Concat( "OpenUrlInBrowser", url, "failed" ) );
		}

		#endregion

		#region Обработчик для события HandleLinkClicked.
		/// <summary>
		/// Обработчик для события HandleLinkClicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HandleLinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			// Each link carries its LinkType in LinkData; link types other than the two handled
			// below are ignored.
			LinkType linkType	= ( LinkType ) e.Link.LinkData;

			if( linkType == LinkType.MoreDls )
			{
				if( NetUtils.OpenStoreUrl( ) != 0 )
					logger.Error( "NetUtils.OpenStoreUrl() returned an error" );

				return;
			}

			if( linkType == LinkType.InstallToolbar )
			{
				// The toolbar link does nothing unless linkClickedHandler is set.
				if( linkClickedHandler != null )
					linkClickedHandler();
				return;
			}
		}

		#endregion

		#region Обработчики для событий "выбраны все", "отменен выбор всех"
		/// <summary>
		/// Обработчик для событий "выбраны все", "отменен выбор всех"
		/// </summary>
		private void UpdateAddonChecks( object sender, EventArgs e )
		{
			// Checking or unchecking the parent applies the same state to both browser add-on
			// boxes.
			ieContextMenuCheckBox.Checked		= addonParentCheckBox.Checked;
			firefoxContextMenuCheckBox.Checked		= addonParentCheckBox.Checked;
		}

		/// <summary>
		/// "Расширения браузеров"!!
		/// </summary>
		private void UpdateParentCheck( object sender, EventArgs e )
		{
			// The parent is checked if at least one child is checked and cleared only when both
			// are clear.
			addonParentCheckBox.Checked	= ieContextMenuCheckBox.Checked || firefoxContextMenuCheckBox.Checked;			
		}
		#endregion


		#region Метод "Выбрать папку".
		/// <summary>
		/// Метод "Выбрать папку".
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BrowseOutputFolder( object sender, EventArgs e )
		{
			// The dialog preselects the current folder only if it exists; cancelling leaves the
			// folder unchanged.
			if( Directory.Exists( outputFolderBox.Text ) )
				folderBrowser.SelectedPath	= outputFolderBox.Text;

			if( folderBrowser.ShowDialog() != DialogResult.OK )
				return;

			SetOutputFolder( folderBrowser.SelectedPath );
		}
		#endregion

		#region Перемещение выбранных элементов списка вверх
		/// <summary>
		/// Перемещает выбранные элементы списка на одну позицию вверх.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MoveSelectedItemsUp( object sender, EventArgs e )
		{
			// If the first selected item is already at the top, nothing moves; with {0, 2}
			// selected, neither item moves and only focus returns to the list.
			if( namePartList.SelectedIndices.Count != 0 && namePartList.SelectedIndices[0] < 1 )
			{
				namePartList.Focus();
				return;
			}

			// Redraw is suspended while items swap; UpdateListButtons then refreshes the move
			// buttons for the new positions.
			namePartList.BeginUpdate();

			foreach( int idx in namePartList.SelectedIndices )
			{
				// Each item swaps with the one above it by writing clones back, and the selection
				// and focus move up with it.
				ListViewItem itm				= namePartList.Items[idx].Clone() as ListViewItem;
				namePartList.Items[idx]				= namePartList.Items[idx - 1].Clone() as ListViewItem;
				namePartList.Items[idx - 1]			= itm;
				namePartList.Focus();
				namePartList.Items[idx].Selected		= false;
				namePartList.Items[idx - 1].Focused	= true;
				namePartList.Items[idx - 1].Selected	= true;
				namePartList.Items[idx - 1].EnsureVisible();
			}

			namePartList.EndUpdate();
			UpdateListButtons( sender, e );
		}
		#endregion
		#region Перемещение выбранных элементов списка вниз
		/// <summary>
		/// Перемещает выбранные элементы списка на одну позицию вниз.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MoveSelectedItemsDown( object sender, EventArgs e )
		{
			int count				= namePartList.SelectedIndices.Count;

			// The move is blocked if the last selected item is already at the bottom; with 5
			// items, index 4 is greater than 3.
			if( count != 0 && namePartList.SelectedIndices[count - 1] > namePartList.Items.Count - 2 )
			{
				namePartList.Focus();
				return;
			}

			namePartList.BeginUpdate();

			// The loop walks from the last selected item upward so each item's lower neighbour has
			// moved before it; with {1, 2} selected, 2 swaps with 3 first, then 1 swaps with 2.
			for( int idx = count - 1; idx >= 0; idx -- )
			{
				int pos							= namePartList.SelectedIndices[idx];
				ListViewItem itm				= namePartList.Items[pos].Clone() as ListViewItem;
				namePartList.Items[pos]				= namePartList.Items[pos + 1].Clone() as ListViewItem;
				namePartList.Items[pos + 1]			= itm;
				namePartList.Focus();
				namePartList.Items[pos].Selected		= false;
				namePartList.Items[pos + 1].Focused	= true;
				namePartList.Items[pos + 1].Selected	= true;
				namePartList.Items[pos + 1].EnsureVisible();
			}

			namePartList.EndUpdate();
			UpdateListButtons( sender, e );
		}
		#endregion

		#region Обработчик для события UpdateFormatInfo
		/// <summary>
		/// Обработчик для события UpdateFormatInfo
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void UpdateFormatInfo( object sender, EventArgs e )
		{
			// The checkbox is disabled for the preset at index 0. With no preset selected there is no format to name.
			conversionCheckBox.Enabled		= presetCombo.SelectedIndex > 0;
			if( presetCombo.SelectedIndex < 0 )
				return;

			// The preset at the combo's selected index supplies the extension that determines the
			// format.
			WebMediaFormatType format	= MediaFormatHelper.GetFormatByExt( presets[presetCombo.SelectedIndex].Extension );

			string formatName;
			// MP4, FLV, WebM and 3GP are named directly; any other format falls to the default and
			// is shown as MP3.
			switch( format )
			{
				case WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4:
					formatName = "MP4";
					break;
				case WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV:
					formatName = "FLV";
					break;
				case WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM:
					formatName = "WebM";
					break;
				case WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP:
					formatName = "3GP";
					break;
				default:
					formatName = "MP3";
					break;
			}

			// The format name fills the placeholder in the ConvertToFormat resource string.
			conversionCheckBox.Text			= string.Format( Resources.ConvertToFormat, formatName );
		}
		#endregion
	}
}
