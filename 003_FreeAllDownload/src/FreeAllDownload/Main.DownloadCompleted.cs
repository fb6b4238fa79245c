/*
 * Finishes a download for a single item or for one sub-item of a multi-item entry, always on the
 * UI thread. When IsFeatureEnabledForProgram is true (and, for single items, the UrlType allows
 * it), the downloaded file is queued on a lazily built MediaConverter. Otherwise the item is
 * marked Completed at once, subtitles are fetched if the preference asks for it, and views and
 * counters are updated. processedCount, m_bShowOfferScreen, historyItems and the lazily created
 * mediaConverter and secondaryHelper are form state shared with the rest of the class. The test
 * result is written only once per single item, or once per playlist when its last sub-item ends.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.VideoUtils;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.Presets;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Brings an item's state and views up to date and adds it to historyItems only when it has
        /// reached Completed. While playlistForm is open, the controls for this item's Id are
        /// turned off there as well.
        /// </summary>
        private void ProcessDliItem(DliItem item)
        {
            UpdateItemState(item);
            UpdateItemView(item);
            RefreshToolbarState();

            if (playlistForm != null)
                playlistForm.DisableControls((item.UserData as DliItemInfo).Id);

            if (item.State == DliItem.ItemState.Completed)
                historyItems.Add(item);

            downloadView.Refresh(true);
            UpdateEmptyState();
            UpdateItemStatus();
        }

        /// <summary>
        /// Fetches each closed-caption URL to a temporary file, turns it into an .srt next to the
        /// output file, then deletes the temporary file. Returns at once when there are no CcUrls.
        /// </summary>
        private void DownloadSubtitles(DliItem item)
        {
            DliItemInfo info = item.UserData as DliItemInfo;

            if (info.CcUrls == null || info.CcUrls.Length == 0)
                return;

            // Uses the converted file's path if it exists and the downloaded file's path
            // otherwise, so the subtitle ends up beside whichever media file is actually on disk.
            string fileName = File.Exists(info.OutputFileNameAfterConversion) ? info.OutputFileNameAfterConversion : info.OutputFileNameAfterDownloading;
            
            fileName = Path.ChangeExtension(fileName, ".srt");

            foreach (string ccUrl in info.CcUrls)
            {
                using (WebClient client = new WebClient())
                {
                    if (GetWebProxy() != null)
                        client.Proxy = GetWebProxy();

                    client.DownloadFile(ccUrl, fileName);
                }

                string res = "";
                try
                {
                    // Takes the text between "<body>" and "</body>" in the URL string as a name
                    // suffix. For example, "...<body>en</body>" gives ".en" and "movie.en.srt". If
                    // the markers are missing, Substring throws, the catch logs it, and res stays
                    // empty.
                    int i = ccUrl.IndexOf("<body>") + 6;
                    int j = ccUrl.IndexOf("</body>", i);
                    res = ccUrl.Substring(i, j - i);
                }
                catch (Exception ex)
                {
                    Log.Debug("Error getting subtitle body: " + ccUrl + " --------------- " + ex.ToString());
                }

                if (res != "")
                    res = "." + res;

                string srtFileName = Path.GetFileNameWithoutExtension(fileName) + res;
                srtFileName = srtFileName + ".srt";
                srtFileName = Path.Combine(Path.GetDirectoryName(fileName), srtFileName);

                // When res is empty, srtFileName equals the temporary file just downloaded and so
                // always exists here. An index is then appended, so the converter does not write
                // over its own source.
                if (File.Exists(srtFileName))
                    srtFileName = FileUtils.AppendIndexToFileName(srtFileName);

                Google2SRTConverter.SaveToSrt(fileName, srtFileName);

                // The temporary download is removed after conversion. A failure is only logged, so
                // the loop goes on with the next URL.
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception e1)
                {
                    Log.Debug("Error copying subtitle source file for debug: " + e1.ToString());
                }
            }
        }

        /// <summary>
        /// The download helper can raise this from another thread. Such calls are sent to the UI
        /// thread with the same ids through Invoke, and the method returns. Ids that no longer
        /// match an item are ignored.
        /// </summary>
        private void HandleDownloadCompleted(ulong id, ulong subId)
        {
            if (InvokeRequired)
            {
                VideoDownloadHelper.OnCompletedEventHandler handler = new VideoDownloadHelper.OnCompletedEventHandler(HandleDownloadCompleted);
                Invoke(handler, new object[] { id, subId });
                return;
            }

            DliItem item;
            DliItem subItem;
            if (!TryGetItemAndSubItemById(id, subId, out item, out subItem))
                return;

            DliItemInfo info = item.UserData as DliItemInfo;

            // A multi-item entry with a null subItem matches neither branch and goes straight to
            // the checks below.
            if (item.IsMultiItem && subItem != null)
            {
                DliItemInfo subInfo = subItem.UserData as DliItemInfo;
                subInfo.DownloadTime = DateTime.Now - subInfo.StartDownloadTime;
                subInfo.DownloadSpeed = 0;
                // Counted for every finished sub-item, before the branch below decides between
                // conversion and completion.
                processedCount++;

                // With SkipDownloading set and the converted file already there, the sub-item is
                // completed without conversion. The early return also skips the playlist test log
                // below.
                if (GetProvider().getBool(Main.PreferenceKeys.SkipDownloading.ToString()) && File.Exists(subInfo.OutputFileNameAfterConversion))
                {
                    subItem.State = DliItem.ItemState.Completed;
                    RefreshItem(subItem);
                    m_bShowOfferScreen = true;
                    return;
                }

                if (IsFeatureEnabledForProgram())
                {
                    // The preset's extension is used for the name, or an empty string when no
                    // preset is selected. The item's own OutputFolder wins over the OutputFolder
                    // preference. Unless overwriting is allowed, an index is added so that an
                    // existing file is kept.
                    string fileName = DownloadHelper.BuildOutputFileName(GetProvider(), subItem, GetSelectedPreset() != null ? GetSelectedPreset().Extension : "", info.IndexToAddToFileName, true);
                    string folder = string.IsNullOrEmpty(info.OutputFolder) ? GetProvider().getString(Defs.PN.OutputFolder.ToString()) : info.OutputFolder;
                    fileName = Path.Combine(folder, fileName);

                    if (!GetProvider().getBool(Main.PreferenceKeys.OverrideExistingFiles.ToString()) && File.Exists(fileName))
                        fileName = FileUtils.AppendIndexToFileName(fileName);

                    subInfo.OutputFileNameAfterConversion = FileUtils.MakeCorrectPathLenght(fileName);
                    // Conversion reads from the downloaded file and writes to the path just built.
                    // The last argument is the negated ConversionAfterDownload preference.
                    GetMediaConverter().addTask(subInfo.OutputFileNameAfterDownloading, subInfo.OutputFileNameAfterConversion, subInfo, GetSelectedPreset() != null && GetSelectedPreset().AudioFormat == -2, !GetProvider().getBool(Main.PreferenceKeys.ConversionAfterDownload.ToString()));
                }
                else
                {
                    WriteExtraDebugLog(subItem);
                    if (GetProvider().getBool(Main.PreferenceKeys.DownloadSubtitles.ToString()))
                        DownloadSubtitles(subItem);

                    subItem.State = DliItem.ItemState.Completed;
                    RefreshItem(subItem);
                    OnItemCompleted(subItem);
                    m_bShowOfferScreen = true;
                    WriteTestLog(subItem, TestResult.DownloadingSuccess, true);
                }
            }
            else if (!item.IsMultiItem)
            {
                info.DownloadTime = DateTime.Now - info.StartDownloadTime;
                info.DownloadSpeed = 0;

                if (GetProvider().getBool(Main.PreferenceKeys.SkipDownloading.ToString()) && File.Exists(info.OutputFileNameAfterConversion))
                {
                    m_bShowOfferScreen = true;
                    processedCount++;
                    item.State = DliItem.ItemState.Completed;
                    RefreshItem(item);
                    ProcessDownloadedItem(id);
                    return;
                }

                // Items whose UrlType is 7600 or 7601 take the immediate-completion path even when
                // the feature is enabled.
                if (IsFeatureEnabledForProgram() && info.UrlType != 7601 && info.UrlType != 7600)
                {
                    // -1 is passed as the file-name index for single items, where the multi-item
                    // path passes info.IndexToAddToFileName.
                    string fileName = DownloadHelper.BuildOutputFileName(GetProvider(), item, GetSelectedPreset() != null ? GetSelectedPreset().Extension : "", -1, true);
                    string folder = string.IsNullOrEmpty(info.OutputFolder) ? GetProvider().getString(Defs.PN.OutputFolder.ToString()) : info.OutputFolder;
                    fileName = Path.Combine(folder, fileName);

                    if (!GetProvider().getBool(Main.PreferenceKeys.OverrideExistingFiles.ToString()) && File.Exists(fileName))
                        fileName = FileUtils.AppendIndexToFileName(fileName);

                    info.OutputFileNameAfterConversion = FileUtils.MakeCorrectPathLenght(fileName);
                    GetMediaConverter().addTask(info.OutputFileNameAfterDownloading, info.OutputFileNameAfterConversion, info, GetSelectedPreset() != null && GetSelectedPreset().AudioFormat == -2, !GetProvider().getBool(Main.PreferenceKeys.ConversionAfterDownload.ToString()));
                }
                else
                {
                    WriteExtraDebugLog(item);
                    if (GetProvider().getBool(Main.PreferenceKeys.DownloadSubtitles.ToString()))
                        DownloadSubtitles(item);

                    m_bShowOfferScreen = true;
                    processedCount++;
                    item.State = DliItem.ItemState.Completed;
                    RefreshItem(item);
                    OnItemCompleted(item);
                    ProcessDownloadedItem(id);
                }
            }

            // When the feature is enabled, no completion test log is written here, even for single
            // items that skipped conversion.
            if (IsFeatureEnabledForProgram())
                return;

            // For a multi-item entry, only the sub-item at the last index of info.SubItems goes
            // on. With three sub-items, only the one at index 2 does.
            if (item.IsMultiItem && info.SubItems.IndexOf(subItem) != info.SubItems.Count - 1)
                return;

            TestResult result = item.IsMultiItem ? TestResult.PlaylistSuccess : TestResult.ItemSuccess;

            // The entry is removed from the list after processing when the command line asks for
            // it. Success is logged only if removal did not throw.
            if (CommandLineHelper.RemoveUrlAfterProcessing)
            {
                try
                {
                    RemoveItems(new List<DliItem>() { item });
                    WriteTestLog(item, result, true);
                }
                catch (Exception)
                {
                    WriteTestLog(item, result, false);
                }
            }
            else
                WriteTestLog(item, result, true);
        }

        /// <summary>
        /// Creates the converter on first use and wires its callbacks once. overrideExistingFiles
        /// and the shared static convPriority are read from preferences only at that moment, so
        /// later preference changes do not reach an existing converter.
        /// </summary>
        private MediaConverter GetMediaConverter()
        {
            if (mediaConverter == null)
            {
                mediaConverter = new MediaConverter(Log);
                mediaConverter.completedEventHandler = new MediaConverter.OnCompletedEventHandler(converterCompletedCallback);
                mediaConverter.progressEventHandler = new MediaConverter.OnProgressEventHandler(OnProgress);
                mediaConverter.overrideExistingFiles = GetProvider().getBool(Main.PreferenceKeys.OverrideExistingFiles.ToString());
                mediaConverter.outputNameChanged = new MediaConverter.OnOutputNameChangedEventHandler(OnOutputNameChanged);
                MediaConverter.convPriority = GetProvider().getInt(Main.PreferenceKeys.ConversionPriority.ToString());
                mediaConverter.errorEventHandler = new MediaConverter.OnErrorEventHandler(OnError);
                mediaConverter.conversionStartEventHandler = new MediaConverter.OnConversionStartEventHandler(OnConversionStarted);
            }

            return mediaConverter;
        }

        /// <summary>
        /// Records the converter's task id and start time on the item's info, so later progress and
        /// completion callbacks can be matched to timing.
        /// </summary>
        void OnConversionStarted(ulong id, object userData)
        {
            DliItemInfo info = userData as DliItemInfo;

            if (info != null)
                info.ConversionId = id;
            info.StartConversionTime = DateTime.Now;
        }

        /// <summary>
        /// The converter may pick a different output name, for example when a file already exists.
        /// It is stored so later code, such as the subtitle step, uses the real path.
        /// </summary>
        void OnOutputNameChanged(object userData, string fileName)
        {
            DliItemInfo info = userData as DliItemInfo;
            info.OutputFileNameAfterConversion = fileName;
        }

        /// <summary>
        /// Builds the secondary helper once, with the preset extension selected at that time, and
        /// hooks up detection, playlist, error and download events.
        /// </summary>
        private VideoDownloadHelper GetVideoDownloadHelper()
        {
            if (secondaryHelper == null)
            {
                secondaryHelper = new VideoDownloadHelper(GetProvider(), GetSelectedPreset() != null ? GetSelectedPreset().Extension : "", Log);
                secondaryHelper.detectCompletedEventHandler = new VideoDownloadHelper.OnDetectCompletedEventHandler(HandleDetectCompleted);
                secondaryHelper.playlistDetectCompletedEventHandler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(ProcessPlaylistCompleted);
                secondaryHelper.errorEventHandler = new VideoDownloadHelper.OnErrorEventHandler(HandleItemError);
                WireDownloadEvents(secondaryHelper);
            }

            return secondaryHelper;
        }
    }
}
