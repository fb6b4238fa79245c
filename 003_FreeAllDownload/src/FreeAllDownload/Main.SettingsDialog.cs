/*
 * Runs the settings dialog and the small link and preset handlers of the main window.
 * OnSettingsClick first snapshots several preferences, then loads registry values, slot and
 * connection caps, the update result, the log level and the title into the provider returned by
 * GetProvider(), and shows the options form modally against that provider. On OK it reads the
 * edited values back and pushes them to the download helper, the folder, the browser menus, the
 * proxy, the tray and the converter; some side effects run only when a value differs from its
 * snapshot. The link handlers either open a URL in the default browser and log a nonzero error
 * code, or queue a value through AddUrlsToQueue. SyncPresetSelection stores the chosen preset
 * index and the conversion flag, then asks the extender to update the size estimate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Builds one string from every storable key: the key, a table string, the value from
        /// getAsString and a second table string, concatenated in key order. An empty key list
        /// returns an empty string.
        /// </summary>
        private string DumpProviderSettings(PropsProvider provider)
        {
            string result = "";
            IList<string> keys = provider.StorableKeys;

            for (int i = 0; i < keys.Count; i++)
            {
                string value = provider.getAsString(keys[i]);
                string line = keys[i] + StringTable.StringTable.Get(14334) + value + StringTable.StringTable.Get(14340);
                result = result + line;
            }

            return result;
        }

        private void OnSettingsClick(object sender, EventArgs e)
        {
            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug(StringTable.StringTable.Get(14346));
            }

            // These values are read before the dialog opens so that, after OK, the clipboard
            // paste, preset reapplication and browser menu changes fire only when the user
            // actually changed them.
            bool autoPasteUrl = GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString());
            int desiredVideoQuality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            GetProvider().getString(Defs.PN.OutputFolder.ToString());
            bool addToIeCtxMenu = GetProvider().getBool(PreferenceKeys.AddToIECtxMenu.ToString());
            bool addToFfCtxMenu = GetProvider().getBool(PreferenceKeys.AddToFFCtxMenu.ToString());

            // The cookie flag comes from the registry and defaults to 1 when the value is absent,
            // so a missing entry counts as enabled. Any positive number means true. It is copied
            // into the provider so the form shows it.
            bool useCookies = Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Programs.ID.FreeStudio.ToString(), Defs.CommonPN.UseCookies.ToString(), 1) > 0;
            GetProvider().set(Defs.CommonPN.UseCookies.ToString(), useCookies);

            new PropsBuffer(GetProvider());

            // With acceleration off, the slot count is forced to 1 before the dialog, so the form
            // never shows more slots.
            if (!GetProvider().get<bool>(PreferenceKeys.EnableAcceleratedDownload.ToString(), false))
            {
                GetProvider().set(PreferenceKeys.SlotsForContentDownload.ToString(), 1);
            }

            // Stored values are only lowered to their caps, never raised. For example, 12 slots
            // with a slotCountLimit of 8 becomes 8, and 3 stays 3.
            int nrOfValue = GetProvider().get<int>(PreferenceKeys.SlotsForContentDownload.ToString(), defaultSlots);
            GetProvider().set(PreferenceKeys.SlotsForContentDownload.ToString(), Math.Min(nrOfValue, slotCountLimit));
            nrOfValue = GetProvider().getInt(PreferenceKeys.NumberOfConnections.ToString());
            GetProvider().set(PreferenceKeys.NumberOfConnections.ToString(), Math.Min(nrOfValue, MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION));

            // These values are placed in the provider so the form can show the update result, the
            // current log level (registry, default 5) and the title.
            GetProvider().set(Defs.PN.CheckUpdateResult.ToString(), updateChecker.Result);
            GetProvider().set(Defs.PN.LogLevel.ToString(), Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Defs.PN.Logger.ToString(), Defs.PN.LogLevel.ToString(), 5));
            GetProvider().set(Defs.PN.AppTitleWithVersion.ToString(), getAppTitleWithVersion());

            ApplyRuntimeSetting(GetRuntimeSetting(GetRuntimeContext()));

            new StringBuilder(DumpProviderSettings(GetProvider()), 5000);
            new StringBuilder(5000);

            // The form edits the provider in place, so every setting applied below is read back
            // from it rather than from the form.
            DialogResult dialogResult = GetOptionsForm().ShowModal(GetProvider());

            if (dialogResult == DialogResult.OK)
            {
                // When checkForAVG returns true and the limit option is on, the connection count
                // the user chose is overwritten with NR_OF_CONNECTIONS_IF_AVG_RUNNING.
                if (Functions.checkForAVG() && GetProvider().getBool(PreferenceKeys.LimitDownloadTo3threads.ToString()))
                {
                    GetProvider().set(PreferenceKeys.NumberOfConnections.ToString(), NR_OF_CONNECTIONS_IF_AVG_RUNNING);
                }

                int nrOfSlotsValue = defaultSlots;
                int nrOfConnValue = GetProvider().get<int>(PreferenceKeys.NumberOfConnections.ToString(), defaultConnections);

                // A connection count of zero or less leaves the download helper's thread count at
                // its previous setting.
                if (nrOfConnValue > 0)
                {
                    dlhpr.setProperty(dlhpr.s_pszConfig_downloadThreadCount, nrOfConnValue.ToString());
                }

                // Both the maximum speed and its default of 0 are passed to the download helper as
                // text.
                ulong maxSpeed = (ulong)GetProvider().get<int>(PreferenceKeys.DownloadMaxSpeed.ToString(), 0);
                dlhpr.setProperty(dlhpr.s_pszConfig_maxDownloadSpeed, maxSpeed.ToString());

                // The slot count the form held is replaced: defaultSlots when acceleration is on,
                // 1 when it is off.
                if (!GetProvider().get<bool>(PreferenceKeys.EnableAcceleratedDownload.ToString(), false))
                {
                    nrOfSlotsValue = 1;
                }

                GetProvider().set(PreferenceKeys.SlotsForContentDownload.ToString(), nrOfSlotsValue);

                // This runs after the slot count is settled, so the written values include the
                // final slot count.
                WriteProviderValues();

                popularMenu.Visible = GetProvider().getBool(PreferenceKeys.ShowPopularMenu.ToString());

                string outputFolder = GetProvider().getString(Defs.PN.OutputFolder.ToString());
                SetOutputFolder(null, outputFolder);

                // Only a change from off to on, with text on the clipboard, queues the clipboard
                // contents right away. A setting that was already on does nothing here.
                if (!autoPasteUrl && GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString()) && Clipboard.ContainsText())
                {
                    AddUrlsToQueue(Clipboard.GetText(), true, false, true, false, false);
                }

                // A changed quality reapplies the selected preset and collects the downloadable
                // items again, so the list reflects the new quality.
                if (desiredVideoQuality != GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString()))
                {
                    ApplySelectedPreset();
                    CollectDownloadableItems();
                }

                // Each browser's context menu entry is added or removed only when its checkbox
                // differs from the value captured before the dialog.
                bool addToCtxMenu = GetProvider().getBool(PreferenceKeys.AddToIECtxMenu.ToString());
                if (addToIeCtxMenu != addToCtxMenu)
                {
                    BrowserHelper.AddOrRemoveToBrowserCtxMenu(BrowserType.IEBrowser, appAsmName, addToCtxMenu);
                }

                addToCtxMenu = GetProvider().getBool(PreferenceKeys.AddToFFCtxMenu.ToString());
                if (addToFfCtxMenu != addToCtxMenu)
                {
                    BrowserHelper.AddOrRemoveToBrowserCtxMenu(BrowserType.Firefox, appAsmName, addToCtxMenu);
                }

                cookieRetryPending = true;
                minimizeToTray = GetProvider().getBool(PreferenceKeys.MinimizeToSystemTray.ToString());

                // After the proxy check, a non-blocking test of the exit event returns early if
                // exit was requested. That skips every apply step below and the closing debug log.
                CheckProxy(true);

                if (appExitRequestedEvent.WaitOne(0))
                {
                    return;
                }

                UpdateProxySettings();
                ApplySettingsChanges();
                ApplyTagsToItems();
                RefreshMainView();

                trayIcon.Visible = GetProvider().getBool(PreferenceKeys.MinimizeToSystemTray.ToString());
                SetComboEnabled(true);

                // The override flag is set on the instance from GetMediaConverter(), while
                // priority and acceleration are static fields. Acceleration is stored as 1 or 0.
                GetMediaConverter().overrideExistingFiles = GetProvider().getBool(PreferenceKeys.OverrideExistingFiles.ToString());
                MediaConverter.convPriority = GetProvider().getInt(PreferenceKeys.ConversionPriority.ToString());
                MediaConverter.acceleratorActivated = GetProvider().getBool(Defs.PN.AccelerateEncoding.ToString()) ? 1 : 0;
            }

            // This log runs on both OK and cancel.
            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug(StringTable.StringTable.Get(14390));
            }
        }

        private void SetComboEnabled(bool enabled = true)
        {
            comboBoxPresets.Enabled = enabled;
        }

        /// <summary>
        /// The URL is built from a template with the culture name. A nonzero result from
        /// OpenUrlInBrowser is only logged and the user sees nothing.
        /// </summary>
        private void OnTwitterClick(object sender, System.EventArgs e)
        {
            string strURL = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.TwitterRedirectUrlTemplate, true);
            int errorCode = NetUtils.OpenUrlInBrowser(strURL);
            if (0 != errorCode)
            {
                DvsMain.Log.Error(string.Format("unable to open {0} in default browser. Error code: {1}", strURL, errorCode));
            }
        }

        private void OnFacebookClick(object sender, System.EventArgs e)
        {
            string strURL = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.FacebookRedirectUrlTemplate, true);
            int errorCode = NetUtils.OpenUrlInBrowser(strURL);
            if (0 != errorCode)
            {
                DvsMain.Log.Error(string.Format("unable to open {0} in default browser. Error code: {1}", strURL, errorCode));
            }
        }

        private void OnGooglePlusClick(object sender, System.EventArgs e)
        {
            string strURL = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.GooglePlusRedirectUrlTemplate, true);
            int errorCode = NetUtils.OpenUrlInBrowser(strURL);
            if (0 != errorCode)
            {
                DvsMain.Log.Error(string.Format("unable to open {0} in default browser. Error code: {1}", strURL, errorCode));
            }
        }

        private void OnDonateClick(object sender, System.EventArgs e)
        {
            string strURL = DvsUrls.DonateUrl;
            int errorCode = NetUtils.OpenUrlInBrowser(strURL);
            if (0 != errorCode)
            {
                DvsMain.Log.Error(string.Format("unable to open {0} in default browser. Error code: {1}", strURL, errorCode));
            }
        }

        /// <summary>
        /// Unlike OnHomePageLinkClick, which opens the same value in the browser, this queues it
        /// through AddUrlsToQueue.
        /// </summary>
        private void OnHomePageClick(object sender, System.EventArgs e)
        {
            AddUrlsToQueue((string)DownloadHelper.DefaultPlaceholder, false, false, true, false, false);
        }

        /// <summary>
        /// This queues the SecondaryLabel value, while OnSupportLinkClick opens it in the browser.
        /// </summary>
        private void OnSupportClick(object sender, System.EventArgs e)
        {
            AddUrlsToQueue((string)DownloadHelper.SecondaryLabel, false, false, true, false, false);
        }

        private void OnHomePageLinkClick(object sender, System.EventArgs e)
        {
            string url = (string)DownloadHelper.DefaultPlaceholder;
            int errorCode = NetUtils.OpenUrlInBrowser(url);
            if (0 != errorCode)
            {
                DvsMain.Log.Error(string.Format("unable to open {0} in default browser. Error code: {1}", url, errorCode));
            }
        }

        private void OnSupportLinkClick(object sender, System.EventArgs e)
        {
            string url = (string)DownloadHelper.SecondaryLabel;
            int errorCode = NetUtils.OpenUrlInBrowser(url);
            if (0 != errorCode)
            {
                DvsMain.Log.Error(string.Format("unable to open {0} in default browser. Error code: {1}", url, errorCode));
            }
        }

        private void SyncPresetSelection(object sender, EventArgs e)
        {
            // While a conversion is pending, preset changes are ignored entirely and nothing is
            // stored.
            if (isConversionPending)
            {
                return;
            }

            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug("Restoring default video format and size");
            }

            // When nothing is selected (SelectedIndex is -1), index 0 is used, so the stored index
            // is never negative.
            int index = comboBoxPresets.SelectedIndex > -1 ? comboBoxPresets.SelectedIndex : 0;

            if (Programs.GetProgramID(Id) == Programs.ID.FreeYTVDownloaderClassic && index > 0)
            {
                // In the classic program, choosing any preset after the first while the quality
                // sits at the last entry of qualityPresets resets the quality to the default preset and
                // collects the items again. For example, with five presets a stored quality of 4
                // is replaced.
                if (GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString()) == qualityPresets.Presets.Length - 1)
                {
                    GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), qualityPresets.DefaultPreset);
                    CollectDownloadableItems();
                }
            }

            // The converter presets are applied before the index and the conversion flag are
            // stored. The size estimate is requested last, after all provider updates.
            ApplyConverterPresets();
            GetProvider().set(Defs.PN.LastPresetIndex.ToString(), index);
            GetProvider().set(PreferenceKeys.ConversionNeeded.ToString(), IsFeatureEnabledForProgram());
            appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateDownloadSizeMb(), null, null);
        }

        private void OnIdleHandler(object sender, EventArgs e)
        {
        }
    }
}
