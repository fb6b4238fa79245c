/*
 * Partial Main form class that handles retrying failed downloads, window
 * load/show/resize/move/activate events, and the status-area setup that depends on the program
 * variant. Form load restores proxy settings, the saved height and the popular-menu flag, and
 * starts the update check on a worker thread. Form shown then runs startup actions in a fixed
 * order, ending with queuing any URL from the command line. Resize, move and activation keep the
 * download view, empty panel, startup control and optional web banner positioned against the
 * status panel and the form's screen location.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;

    public partial class Main : DvsMain
    {
        #region Constants

        /// <summary>
        /// Error code checked by RetryFailedItems: a failed item whose LastError equals this value
        /// is never re-queued.
        /// </summary>
        const uint HaltedItemsExistError = 4003;

        #endregion

        #region Downloads

        /// <summary>
        /// Walks the top-level download items and queues failed ones again with
        /// ReDownloadOnlyFailed. A multi-item is queued as a whole when at least one failed
        /// sub-item has a LastError other than HaltedItemsExistError; a single item is queued when
        /// it failed with any other error.
        /// </summary>
        private void RetryFailedItems(bool isAutomatic = false)
        {
            VideoDownloadHelper.Mode refreshMode = VideoDownloadHelper.Mode.ReDownloadOnlyFailed;

            foreach (DliItem dlItem in downloadView.Items)
            {
                DliItemInfo minfoItem = dlItem.UserData as DliItemInfo;
                if (dlItem.IsMultiItem)
                {
                    // Multi-items with no info or no sub-items are skipped entirely.
                    if (null != minfoItem && null != minfoItem.SubItems && minfoItem.SubItems.Count > 0)
                    {
                        foreach (DliItem subItem in minfoItem.SubItems)
                        {
                            if (subItem.State != DliItem.ItemState.Failed)
                                continue;

                            DliItemInfo subItemInfo = subItem.UserData as DliItemInfo;
                            if (subItemInfo.LastError == HaltedItemsExistError)
                                continue;

                            // The parent item is queued, not the sub-item, and the break stops the
                            // loop so the parent is added once even when several sub-items failed.
                            GetVideoDownloadHelper().AddTask(dlItem, refreshMode, -1);
                            break;
                        }
                    }
                }
                else if (dlItem.State == DliItem.ItemState.Failed && minfoItem.LastError != HaltedItemsExistError)
                {
                    GetVideoDownloadHelper().AddTask(dlItem, refreshMode, -1);
                }
            }
        }

        private void OnRetryClick(object sender, EventArgs e)
        {
            RetryFailedItems(false);
        }

        #endregion

        #region Form events

        private void HandleFormLoad(object sender, EventArgs e)
        {
            // Proxy settings are read first, before the update check starts on its own thread with
            // the argument true.
            ReadProxySettingsFromRegistry();

            workerThread = new Thread(new ParameterizedThreadStart(CheckForUpdates));
            workerThread.Start(true);

            refreshTimer3.Start();
            BrowserHelper.SetLogger(DvsMain.Log);

            bool dontShowWarning = GetProvider().getBool(PreferenceKeys.DontShow3rdPartyWarning.ToString());
            // The third-party warning appears only for the classic downloader ID, when the user
            // has not opted out and ProcUtils reports another such program running.
            if (appId == AlnoZa.Utils.Programs.ID.FreeYTVDownloaderClassic && !dontShowWarning && ProcUtils.Is3rdPartyRunning())
            {
                // The splash is closed and the window restored before the modal box opens.
                CloseSplash();
                RestoreWindow();

                CheckedMessageBox msgBox = new CheckedMessageBox(this);
                string strText = GetThirdPartyWarningText().Replace(StringTable.Get(13584), StringTable.Get(13592));

                // The "don't ask again" checkbox writes back into dontShowWarning by ref, and that
                // value is then saved, so ticking it suppresses the warning on later starts.
                msgBox.Show(GetThirdPartyWarningCaption(), strText, GetDontAskAgainText(), ref dontShowWarning,
                                    CheckedMessageBox.BtnsMode.SingleBtn);
                GetProvider().set(PreferenceKeys.DontShow3rdPartyWarning.ToString(), dontShowWarning);
            }

            int nSavedWidth = 0;
            // Defaults to the current height, so a parse that leaves it unchanged skips the resize
            // below.
            int nSavedHeight = this.Height;
            try
            {
                FormattingFunctions.ParseSizeString(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.FormSize.ToString()), ref nSavedWidth, ref nSavedHeight);

                if (nSavedHeight != this.Height)
                {
                    this.Height = nSavedHeight;
                    Rectangle workingArea = Screen.GetWorkingArea(this.Location);
                    // Re-centres vertically in the working area: e.g. area top 0, height 1040,
                    // saved height 800 gives Top = 0 + 240 / 2 = 120.
                    this.Location = new Point(this.Left, workingArea.Top + (workingArea.Height - nSavedHeight) / 2);
                }

                // The history form's location is stored as an offset of (50, 120) from this form's
                // location.
                GetProvider().addStorableValue(PreferenceKeys.HistoryFormLocation.ToString(),
                    String.Format(Defs.FormR, (Location.X + 50), (Location.Y + 120)));
            }
            catch (Exception)
            {

            }

            popularMenu.Visible = GetProvider().getBool(PreferenceKeys.ShowPopularMenu.ToString());
        }

        private void HandleHelpRequested(object sender, HelpEventArgs e)
        {
            OnHelpRequested();
        }

        #endregion

        #region Program UI

        private void UpdateProgramUi()
        {
            bool bIsDailymotion = AlnoZa.Utils.Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeDailymotionDownload;
            bool bIsNico = AlnoZa.Utils.Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeNicoVideoDownload;
            bool bIsInstaDownloader = AlnoZa.Utils.Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeInstagramDownload;
            bool bCoubDownloader = AlnoZa.Utils.Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeCoubDownload;

            // Generic means none of the four specific program IDs matched.
            bool bIsGeneric = !bIsDailymotion && !bIsNico && !bIsInstaDownloader && !bCoubDownloader;

            string strProgramText = bIsDailymotion ? dailymotionStatusText
                : bIsNico ? nicoStatusText
                : bIsInstaDownloader ? instagramStatusText
                : bCoubDownloader ? coubStatusText
                : defaultStatusText;
            statusLabel.Text = String.Format(GetStatusTemplate(), strProgramText);

            if (bIsNico)
                accountLink.Text = StringTable.Get(13616);

            // Taken together, the account link shows only for Dailymotion and Nico; Instagram and
            // Coub are excluded explicitly.
            accountLink.Visible = !bIsGeneric && !bIsInstaDownloader && !bCoubDownloader;
            helpLink.Visible = bIsGeneric;
            closeButton.Visible = bIsGeneric && !m_bActivated;

            // For Dailymotion, Nico and Instagram the empty panel is placed 20 pixels below the
            // account link, even though Instagram hides that link.
            if (!bIsGeneric && !bCoubDownloader)
                emptyPanel.Top = accountLink.Top + accountLink.Height + 20;

            // Extra text replacement applied only for the Instagram variant under the Russian
            // culture.
            if (bIsInstaDownloader && locMgr.CurrentCulture == "ru")
                statusLabel.Text = statusLabel.Text.Replace(StringTable.Get(13664), StringTable.Get(13674));
        }

        private void HandleFormShown(object sender, EventArgs e)
        {
            if (DvsMain.Log.IsTraceEnabled)
                DvsMain.Log.Trace(StringTable.Get(13686));

            downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
            appExtender.DoAction(AlnoZa.AppFxApi.Defs.ACT.OnShown, this, null, null, null);
            // Startup settings are applied after the view and extender are told the form is shown;
            // the first-run account prompt then opens the options on the Accounts tab.
            ApplyStartupSettings();

            if (m_bRunningFirstTimeAfterInstallation && GetProvider().getBool(PreferenceKeys.NeedAccount.ToString()))
            {
                MessageBox.Show(GetAccountNoticeText(), GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Accounts);
                OnSettingsClick(this, null);
            }

            CheckBrowserCookies();
            ShowPrerequisiteForm();

            // A URL passed on the command line is queued last, after the prerequisite form has
            // been shown.
            if (!String.IsNullOrEmpty(m_sUrlFromTheCommandLine))
            {
                AddUrlsToQueue(m_sUrlFromTheCommandLine, true, false, true, false, false);
            }
        }

        /// <summary>
        /// testing cookies
        /// </summary>
        private void CheckBrowserCookies()
        {
            // Only logs a warning; browsers outside the three listed types never trigger one.
            bool bTestCookies;

            switch (currentBrowser) {
                case BrowserType.Firefox:
                    bTestCookies = !FirefoxBrowser.CookiesEnabled;
                    break;
                case BrowserType.Chrome:
                    bTestCookies = !ChromeBrowser.CookiesEnabled;
                    break;
                case BrowserType.IEBrowser:
                    bTestCookies = !IEBrowser.CookiesEnabled;
                    break;
                default:
                    bTestCookies = false;
                    break;
            }

            if (bTestCookies) {
                DvsMain.Log.Warning("Cookies disabled for: " + currentBrowser);
            }
        }

        #endregion

        #region Layout

        void LayoutControls2()
        {
            // Centres the empty panel vertically within the download view's span.
            emptyPanel.Top = downloadView.Top + (downloadView.Height - emptyPanel.Height) / 2;

            StartupControl strCont = startupControl;
            // Centres the startup control in the download view: a 400x300 view and 200x100 control
            // give Left 100, Top 100.
            strCont.Top = (downloadView.Height - strCont.Height) / 2;
            strCont.Left = (downloadView.Width - strCont.Width) / 2;

            if (contentPanel.Visible && !progressBar.Visible)
            {
                // When the content panel is visible without the progress bar, the control moves
                // down by the panel's height.
                strCont.Top = strCont.Top + contentPanel.Height;
            }

            // Passes the screen-relative origin of the download view so the startup control can
            // place its global controls.
            startupControl.UpdateGlobalControlsLocation(
                Location.X + downloadView.Left,
                Location.Y + downloadView.Top);
        }

        void HandleResize(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized != WindowState)
            {
                // The download view fills the space down to the top of statusPanel; this is skipped
                // when minimised, when sizes are not meaningful.
                downloadView.Height = statusPanel.Top - downloadView.Top;

                // A visible banner sits directly above the status panel, takes its height from the
                // download view, and shifts the empty panel and startup control up by half of it.
                if (webBanner != null && webBanner.Visible)
                {
                    webBanner.Location = new Point(0, statusPanel.Top - webBanner.Height);
                    downloadView.Height -= webBanner.Height;

                    emptyPanel.Top = emptyPanel.Top - webBanner.Height / 2;

                    startupControl.Top = startupControl.Top - webBanner.Height / 2;
                }
            }

            // Runs even when minimised, recomputing the empty panel and startup control positions.
            LayoutControls2();
        }

        void HandleActivated(object sender, EventArgs e)
        {
            downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);

            // Activation clears any pending-activation flag set elsewhere.
            if (pendingActivation)
                pendingActivation = false;
        }

        private void HandleWindowMove(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
            {
                // Stores Left modulo the primary screen width: Left 2000 with width 1920 gives 80;
                // a negative Left gives a negative remainder.
                Math.DivRem(Left, Screen.PrimaryScreen.Bounds.Width, out MaximizedModeLeft);
            }

            // Keeps the startup control's global controls following the form as it moves.
            startupControl.UpdateGlobalControlsLocation(
                Location.X + downloadView.Left,
                Location.Y + downloadView.Top);
        }

        #endregion
    }
}
