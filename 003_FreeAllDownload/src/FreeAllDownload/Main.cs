/*
 * Sets up the main form's preferences and window behaviour: it registers default values for stored
 * preferences, reads slot, connection and license values from the property manager, finds the
 * preset chosen in the presets combo box, and re-applies the window state. Defaults go to the
 * props saver through addStorableValue. A few feature flags are instead worked out from prefixed
 * propman entries and written straight into the provider. RegisterDefaultSettings reads
 * defaultSlots and defaultConnections, which LoadSettings assigns, so the defaults registered for
 * those two keys depend on whether LoadSettings has already run.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Utils;
using BrareniaMain = AlnoZa.AppFx.DvsMain;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class Main : BrareniaMain
    {
        /// <summary>
        /// Registers a default for every stored preference and sets the derived flags in the
        /// provider. Defaults come from literals, constants, preset objects, current fields and the
        /// current time, so several of them depend on state at the moment of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterDefaultSettings()
        {
            // Copies the app title from propman into the provider under this form's title key, so
            // later reads through the provider find it.
            GetProvider().set(Defs.PN.AppTitle.ToString(), propman[BrareniaMain.App_Title_PN.ToString()]);

            AlnoZa.Utils.IPropsSaveToHelper provm = GetPropsSaver();

            provm.addStorableValue(Defs.PN.DontShowSubscriptionExpiredMsg.ToString(), false);
            provm.addStorableValue(Defs.PN.AutoPasteUrl.ToString(), false);
            provm.addStorableValue(PreferenceKeys.AutoDownload.ToString(), false);
            provm.addStorableValue(Defs.PN.AutoStart.ToString(), false);
            provm.addStorableValue(Defs.PN.OutputFolder.ToString(), "");
            provm.addStorableValue(Defs.PN.ShutDown.ToString(), false);
            provm.addStorableValue(PreferenceKeys.ConversionAfterDownload.ToString(), false);
            provm.addStorableValue(Defs.PN.CheckForUpdatesIndex.ToString(), 0);
            provm.addStorableValue(PreferenceKeys.StartViewMode.ToString(), 0);
            provm.addStorableValue(PreferenceKeys.ConversionPriority.ToString(), 1);
            provm.addStorableValue(PreferenceKeys.NameFormatOrder.ToString(), "");
            provm.addStorableValue(PreferenceKeys.PreferMP4.ToString(), true);
            provm.addStorableValue(PreferenceKeys.MaxVideoCountForPlaylist.ToString(), DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST);
            provm.addStorableValue(PreferenceKeys.FullDetection.ToString(), false);
            provm.addStorableValue(PreferenceKeys.MaxTitleLength.ToString(), DEFAULT_MAX_TITLE_SIZE);
            provm.addStorableValue(PreferenceKeys.LimitTitleSize.ToString(), false);
            provm.addStorableValue(PreferenceKeys.FIFOProcessing.ToString(), false);
            provm.addStorableValue(PreferenceKeys.DownloadMaxSpeed.ToString(), 0);
            provm.addStorableValue(Defs.PN.SaveOriginalFiles.ToString(), false);
            provm.addStorableValue(PreferenceKeys.OverrideExistingFiles.ToString(), false);
            provm.addStorableValue(PreferenceKeys.AddArtWork.ToString(), true);
            provm.addStorableValue(PreferenceKeys.NonVisualAccessSupport.ToString(), false);
            provm.addStorableValue(Defs.PN.EnableSounds.ToString(), true);
            provm.addStorableValue(PreferenceKeys.AddToIECtxMenu.ToString(), true);
            provm.addStorableValue(PreferenceKeys.AddToFFCtxMenu.ToString(), true);
            provm.addStorableValue(PreferenceKeys.SaveCover.ToString(), false);
            provm.addStorableValue(PreferenceKeys.SaveDownloadList.ToString(), false);
            provm.addStorableValue(PreferenceKeys.SaveHistory.ToString(), true);
            provm.addStorableValue(PreferenceKeys.ClearHistoryIndex.ToString(), 1);
            // The default is the current time in ticks, read at call time, so this default is
            // different on each run.
            provm.addStorableValue(PreferenceKeys.LastClearHistoryTme.ToString(), DateTime.Now.Ticks);
            provm.addStorableValue(PreferenceKeys.Show3DFormats.ToString(), false);
            provm.addStorableValue(PreferenceKeys.NotifyAboutRunningAvg.ToString(), true);
            provm.addStorableValue(PreferenceKeys.SimplifiedPlaylist.ToString(), false);
            provm.addStorableValue(PreferenceKeys.EnableAcceleratedDownload.ToString(), true);
            // Uses the value defaultSlots holds right now; LoadSettings sets it to 1 when
            // m_bActivated is false, and otherwise to the value read from propman.
            provm.addStorableValue(PreferenceKeys.SlotsForContentDownload.ToString(), defaultSlots);
            provm.addStorableValue(PreferenceKeys.LimitDownloadTo3threads.ToString(), true);
            // Like defaultSlots, defaultConnections is whatever LoadSettings last assigned, or its
            // initial value if LoadSettings has not run.
            provm.addStorableValue(PreferenceKeys.NumberOfConnections.ToString(), defaultConnections);
            provm.addStorableValue(PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(), DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
            provm.addStorableValue(PreferenceKeys.CreateFolderForPlaylist.ToString(), true);
            provm.addStorableValue(PreferenceKeys.DownloadSubtitles.ToString(), false);
            provm.addStorableValue(PreferenceKeys.EnableExtraDebugLogs.ToString(), 0);
            provm.addStorableValue(PreferenceKeys.AskToPastePlaylist.ToString(), true);
            provm.addStorableValue(PreferenceKeys.AskToPasteAddedUrls.ToString(), true);
            provm.addStorableValue(PreferenceKeys.PasteAddedUrls.ToString(), false);
            provm.addStorableValue(PreferenceKeys.PasteVideoAsPlaylist.ToString(), false);
            provm.addStorableValue(PreferenceKeys.SkipDownloading.ToString(), false);
            provm.addStorableValue(PreferenceKeys.DontShow3rdPartyWarning.ToString(), false);
            provm.addStorableValue(PreferenceKeys.ShowPopularMenu.ToString(), true);
            provm.addStorableValue(PreferenceKeys.MinimizeToSystemTray.ToString(), false);
            provm.addStorableValue(Defs.PN.AutoNumberTracks.ToString(), true);
            provm.addStorableValue(Defs.PN.AutoCompleteTags.ToString(), false);
            provm.addStorableValue(Defs.PN.WriteCurrentYearToTags.ToString(), false);
            provm.addStorableValue(Defs.PN.DefaultComment.ToString(), BrareniaUrls.CompanyWwwRoot);
            provm.addStorableValue(Defs.PN.AddArtwork.ToString(), true);
            provm.addStorableValue(PreferenceKeys.UseYTTitle.ToString(), true);
            provm.addStorableValue(PreferenceKeys.AskAboutItunesUnsupportedFiles.ToString(), true);
            provm.addStorableValue(PreferenceKeys.AutoRedownloadFailedVideos.ToString(), true);

            String key;

            // Each flag below follows the same rule: it is true only when propman holds the
            // string-table-prefixed key and IsTrueValue accepts its value. A missing key or any
            // other value gives false, and the provider is set either way, so the key always
            // exists afterwards.
            bool bForbidITunes = false;
            key = StringTable.Get(1752) + Defs.PN.ForbidITunesOption.ToString();
            if (propman.ContainsKey(key) && FormattingFunctions.IsTrueValue(propman[key]))
            {
                bForbidITunes = true;
            }
            GetProvider().set(Defs.PN.ForbidITunesOption.ToString(), bForbidITunes);

            bool bNeedAccount = false;
            key = StringTable.Get(1764) + PreferenceKeys.NeedAccount.ToString();
            if (propman.ContainsKey(key) && FormattingFunctions.IsTrueValue(propman[key]))
            {
                bNeedAccount = true;
            }
            GetProvider().set(PreferenceKeys.NeedAccount.ToString(), bNeedAccount);

            // The default for creating an iTunes playlist is the opposite of the forbid flag: if
            // the option is forbidden, the default is false.
            provm.addStorableValue(Defs.PN.CreateITunesPlaylist.ToString(), !bForbidITunes);

            bool bEnableM3U = false;
            key = StringTable.Get(1776) + Defs.PN.EnableM3UOption.ToString();
            if (propman.ContainsKey(key) && FormattingFunctions.IsTrueValue(propman[key]))
            {
                bEnableM3U = true;
            }
            GetProvider().set(Defs.PN.EnableM3UOption.ToString(), bEnableM3U);

            // The default is false whether or not the M3U option is enabled.
            provm.addStorableValue(Defs.PN.CreateM3UPlaylist.ToString(), false);

            bool bEnable = false;
            key = StringTable.Get(1788) + Defs.PN.TagsEditingEnabled.ToString();
            if (propman.ContainsKey(key) && FormattingFunctions.IsTrueValue(propman[key]))
            {
                bEnable = true;
            }
            GetProvider().set(Defs.PN.TagsEditingEnabled.ToString(), bEnable);

            provm.addStorableValue(PreferenceKeys.NicoVideoLogin.ToString(), "");
            provm.addStorableValue(PreferenceKeys.NicoVideoPasswd.ToString(), "");

            // IndexOf returns -1 when the default category is not in the list. That is clamped to
            // 0 below, so with categories [A, B] and default C the stored default becomes 0.
            int nValue = presets.Categories.IndexOf(presets.DefaultCategory);
            provm.addStorableValue(Defs.PN.LastCategoryIndex.ToString(), (nValue < 0) ? 0 : nValue);

            provm.addStorableValue(Defs.PN.LastPresetIndex.ToString(), presets.DefaultPreset);
            provm.addStorableValue(Defs.PN.DesiredVideoQuality.ToString(), qualityPresets.DefaultPreset);

            // If the provider already holds a negative quality index, it is replaced with the
            // quality presets' default. A non-negative value is kept as it is.
            key = Defs.PN.DesiredVideoQuality.ToString();
            if (GetProvider().containsKey(key))
            {
                int nQuality = GetProvider().get<int>(key);
                if (nQuality < 0)
                {
                    GetProvider().set(key, qualityPresets.DefaultPreset);
                }
            }

            provm.addStorableValue(Defs.PN.IncludeDownloadDate.ToString(), false);
            provm.addStorableValue(Defs.PN.IncludeUploadDate.ToString(), false);
            provm.addStorableValue(PreferenceKeys.IncludeAuthorName.ToString(), false);
            provm.addStorableValue(PreferenceKeys.IncludeResolutionStandard.ToString(), false);
            provm.addStorableValue(PreferenceKeys.EnumerateOutputFileNames.ToString(), false);
            provm.addStorableValue(PreferenceKeys.SeparateEnumeration.ToString(), false);
            provm.addStorableValue(PreferenceKeys.DateFormat.ToString(), DEFAULT_DATE_FORMAT);
            provm.addStorableValue(PreferenceKeys.ReverseEnumeration.ToString(), false);
            provm.addStorableValue(PreferenceKeys.ReplaceUmlauts.ToString(), false);
            provm.addStorableValue(Defs.PN.IncludeOriginalFileName.ToString(), true);
            provm.addStorableValue(Defs.PN.NamePrefix.ToString(), "");
            provm.addStorableValue(Defs.PN.NamePostfix.ToString(), "");
            provm.addStorableValue(Defs.PN.SeparatorIndex.ToString(), 0);
            // The default form size is a string-table prefix joined to the form's current Size
            // text, so it reflects the size at the time of the call.
            provm.addStorableValue(Defs.PN.FormSize.ToString(), StringTable.Get(1800) + Size.ToString());
            provm.addStorableValue(PreferenceKeys.HistoryFormHeight.ToString(), -1);
        }

        /// <summary>
        /// Reads the slot counts, connection count and cached license state from propman entries
        /// keyed by string-table prefixes. Convert.ToInt32 turns a null string into 0 and throws
        /// FormatException for text that is not a number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadSettings()
        {
            // The "as" cast turns a non-string object into null, which converts to 0. The next
            // line uses a direct cast instead, which throws on a non-string object.
            slotsForInfoDownload = Convert.ToInt32(propman.GetObject(StringTable.Get(1808) + PreferenceKeys.SlotsForInfoDownload.ToString()) as String);
            slotsForConversion = Convert.ToInt32((String)propman.GetObject(StringTable.Get(1830) + PreferenceKeys.SlotsForConversion.ToString()));

            // When m_bActivated is false, content download is fixed at one slot and the propman
            // value is not read.
            if (m_bActivated)
            {
                defaultSlots = Convert.ToInt32((String)propman.GetObject(StringTable.Get(1852) + PreferenceKeys.SlotsForContentDownload.ToString()));
            }
            else
            {
                defaultSlots = 1;
            }

            {
                // Sets the flag to false first, so the provider holds a value even when propman
                // has no entry; an entry found below then replaces it.
                GetProvider().set(PreferenceKeys.AudioOnlyOptimizedDetection.ToString(), false);

                String key = StringTable.Get(1874) + PreferenceKeys.AudioOnlyOptimizedDetection.ToString();
                if (propman.ContainsKey(key))
                {
                    String value = propman.GetObject(key) as String;
                    GetProvider().set(PreferenceKeys.AudioOnlyOptimizedDetection.ToString(), FormattingFunctions.IsTrueValue(value));
                }
            }

            // Same rule as the slots: without m_bActivated the connection count is
            // DEFAULT_NR_OF_CONNECTIONS.
            if (m_bActivated)
            {
                defaultConnections = Convert.ToInt32((String)propman.GetObject(StringTable.Get(1896) + PreferenceKeys.NumberOfConnections.ToString()));
            }
            else
            {
                defaultConnections = DEFAULT_NR_OF_CONNECTIONS;
            }

            // The number is cast to LicenseState with no range check, so any integer, including 0
            // for a missing entry, becomes the cached state.
            cachedLicenseState = (LicenseHelper.LicenseState)Convert.ToInt32((String)propman.GetObject(StringTable.Get(1918)));
        }

        /// <summary>
        /// Returns the preset behind the combo box's selected item, or null if nothing is selected
        /// or the item holds no preset. Two item shapes are accepted: a ComboBoxItem that wraps a
        /// Preset directly, and one that wraps a CustomListItem whose Object is a Preset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AlnoZa.Presets.Preset GetSelectedPreset()
        {
            if (null == comboBoxPresets.SelectedItem)
            {
                return null;
            }
            AlnoZa.Presets.Preset preset = null;
            try
            {
                // If the item is not a ComboBoxItem of Preset, "as" gives null and reading Value
                // throws. The catch then tries the second item shape.
                preset = (comboBoxPresets.SelectedItem as AlnoZa.Utils.ComboBoxItem<AlnoZa.Presets.Preset>).Value;
            }
            catch
            {
                try
                {
                    // If this shape also fails, the exception is swallowed and preset stays null.
                    // If Object is something other than a Preset, "as" also gives null.
                    preset = (comboBoxPresets.SelectedItem as AlnoZa.Utils.ComboBoxItem<AlnoZa.Utils.CustomListItem<AlnoZa.Utils.CustomListItemRow>>).Value.Object as AlnoZa.Presets.Preset;
                }
                catch
                {
                }
            }
            return preset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyWindowState(bool bRefresh)
        {
            // Reads the maximized-mode width limit from layoutStore entry 1 before the state
            // change below, so the new limit is already set when the form passes through the state
            // change.
            MaximizedModeMaxWidth = (int)layoutStore.Get(1);

            // Minimizing and then restoring the saved state makes the form pass through a state
            // change and come back to the same state. Setting WindowState to its current value
            // directly would not cause a change.
            FormWindowState state = WindowState;
            WindowState = FormWindowState.Minimized;
            WindowState = state;
        }
    }

}
