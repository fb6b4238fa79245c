/*
 * Handles the download helper's callbacks for detection results, download progress, download speed
 * and playlist completion. Each handler that finds InvokeRequired sends itself back through
 * InvokeOnControl with the same arguments and returns, so the code after that check runs on the UI
 * thread. TryGetItemAndSubItemById turns a handle and mask into a top item and, for a playlist, a
 * subitem. Detection copies metadata from the callback's item, applies a quality preset, and may
 * start downloads, write test log entries or exit the application. A playlist is marked ready to
 * download when its last subitem is detected or when a playlist-completed callback arrives.
 */
using System;
using System.Collections.Generic;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        private void HandleDetectCompleted(ulong handle, ulong mask, object args)
        {
            if (InvokeRequired)
            {
                VideoDownloadHelper.OnDetectCompletedEventHandler handler = new VideoDownloadHelper.OnDetectCompletedEventHandler(HandleDetectCompleted);
                InvokeOnControl(this, handler, new object[] { handle, mask, args });
                return;
            }

            // args carries the detected metadata as a DliItem, and its UserData supplies the
            // stream definitions. A null args casts to null here and the method returns a few
            // lines below.
            DliItem argsItem = (DliItem)args;

            // Unknown ids return quietly, so a callback for an item that is no longer found
            // changes nothing.
            if (!TryGetItemAndSubItemById(handle, mask, out DliItem item, out DliItem subitem))
            {
                return;
            }

            if (args == null)
            {
                return;
            }

            WriteExtraDebugLogDBG(StringTable.StringTable.Get(10724), item);

            DliItemInfo iteminfo = item.UserData as DliItemInfo;

            // The playlist branch needs a resolved subitem. A multi item with a null subitem skips
            // both branches and goes straight to the test-log step.
            if (item.IsMultiItem && subitem != null)
            {
                subitem.Duration = argsItem.Duration;

                // An existing thumbnail is kept; the callback's thumbnail only fills an empty
                // slot.
                if (subitem.Thumbnail == null && argsItem.Thumbnail != null)
                {
                    subitem.Thumbnail = argsItem.Thumbnail;
                }

                if (!string.IsNullOrEmpty(argsItem.ThumbnailUrl))
                {
                    subitem.ThumbnailUrl = argsItem.ThumbnailUrl;
                    LoadThumbnail(subitem);
                }

                subitem.Title = argsItem.Title;

                subitem.User = argsItem.User;

                subitem.State = DliItem.ItemState.Ready;

                // Subitems use the playlist's DefaultFormatForPlaylist as the preset, not the
                // global DesiredVideoQuality used for single videos.
                DownloadHelper.ApplyPresetFormat(qualityPresets.Presets, iteminfo.DefaultFormatForPlaylist, subitem, GetProvider().getBool(PreferenceKeys.PreferMP4.ToString()));

                // The playlist duration is recomputed from the selected videos after each subitem,
                // and the fraction is truncated by the int cast.
                item.Duration = (int)iteminfo.SelectedVideosDuration;

                if (!CommandLineHelper.AutoDownload)
                {
                    WriteTestLog(subitem, TestResult.DetectionSuccess, false);
                }

                // Readiness depends on position in SubItems, not on the order in which detections
                // arrive. With five subitems, only the detection of the subitem at index 4 sets
                // the flag.
                if (iteminfo.SubItems.IndexOf(subitem) == iteminfo.SubItems.Count - 1)
                {
                    iteminfo.ItemsReadyToDownload = true;
                }

                DownloadHelper.UpdateEstimatedSize(item, true);
            }
            else if (!item.IsMultiItem)
            {
                item.Duration = argsItem.Duration;

                item.ThumbnailUrl = argsItem.ThumbnailUrl;

                if (item.Thumbnail == null && argsItem.Thumbnail != null)
                {
                    item.Thumbnail = argsItem.Thumbnail;
                }

                item.Title = argsItem.Title;

                item.User = argsItem.User;

                if (!string.IsNullOrEmpty(argsItem.YTArtworkPath))
                {
                    item.YTArtworkPath = argsItem.YTArtworkPath;
                }

                iteminfo.InfoDetectedSuccessfully = true;

                // The video's default tags, as a playlist's videos get theirs (Main.Download): the tags button and
                // Get tags work on them.
                AssignConversionTags(item);

                // A single video takes its preset id from the DesiredVideoQuality preference.
                var presetId = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());

                DownloadHelper.ApplyPresetFormat(qualityPresets.Presets, presetId, item, GetProvider().getBool(PreferenceKeys.PreferMP4.ToString()));

                iteminfo.StreamDefs = (argsItem.UserData as DliItemInfo).StreamDefs;

                // Sorting with streamDefComparer puts the stream definitions in a fixed order for
                // the code that reads them later.
                iteminfo.StreamDefs.Sort(streamDefComparer);

                iteminfo.OutputFolder = GetProvider().getString(Defs.PN.OutputFolder.ToString());

                item.State = DliItem.ItemState.Ready;

                UpdateItemStatus();

                UpdateEmptyState();

                getBannerParamsAndShowBannerInThread(3000);

                bool hasUrls = !string.IsNullOrEmpty(CommandLineHelper.Urls) || !string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath);

                // Downloads start when the AutoDownload preference is on, when URLs came from the
                // command line together with its auto-download switch, or when autoDownloadPending
                // is set. The output index is assigned before StartDownloads.
                if (GetProvider().getBool(PreferenceKeys.AutoDownload.ToString()) || (hasUrls && CommandLineHelper.AutoDownload) || autoDownloadPending)
                {
                    AssignOutputIndex(item);
                    StartDownloads(item);
                }
            }

            // Test results are logged only when the command-line auto-download switch is off. For
            // a playlist they are logged once, on its last subitem.
            if (!CommandLineHelper.AutoDownload)
            {
                if (!item.IsMultiItem || iteminfo.SubItems.IndexOf(subitem) == iteminfo.SubItems.Count - 1)
                {
                    TestResult result = item.IsMultiItem ? TestResult.PlaylistSuccess : TestResult.DownloadSuccess;

                    if (CommandLineHelper.RemoveUrlAfterProcessing)
                    {
                        // When items are removed after processing, the last argument of
                        // WriteTestLog records whether RemoveItems threw.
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
                    {
                        WriteTestLog(item, result, true);
                    }

                    // The application exits only when the command line asked for it and no item is
                    // still active.
                    if (!HasActiveItems() && CommandLineHelper.Exit)
                    {
                        ExitApplication();
                    }
                }
            }

            // With a DummyExtender no size update is sent.
            if (appExtender is DummyExtender)
            {
                return;
            }

            appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateDownloadSizeMb(), null, null);
        }

        /// <summary>
        /// Updates item and playlist progress from download callbacks. args is either a
        /// DownloadProgressData or a boxed double percentage.
        /// </summary>
        private void HandleDownloadProgress(ulong handle, ulong mask, object args)
        {
            if (InvokeRequired)
            {
                VideoDownloadHelper.OnProgressEventHandler handler = new VideoDownloadHelper.OnProgressEventHandler(HandleDownloadProgress);
                InvokeOnControl(this, handler, new object[] { handle, mask, args });
                return;
            }

            double progress = 0;
            double ds = 0;

            if (args is DownloadProgressData)
            {
                progress = (args as DownloadProgressData).dProgress;
                // Speed is divided by 1024 before it is stored; for example, a dSpeed of 2048 is
                // stored as 2.
                ds = (args as DownloadProgressData).dSpeed / 1024;
            }
            else
            {
                // Any args that is not a DownloadProgressData must be a boxed double; another type
                // throws at this cast.
                progress = (double)args;
            }

            // Only values in (0, 100] are used, so a 0% report neither changes state nor refreshes
            // the display.
            if (progress <= 0 || progress > 100)
            {
                return;
            }

            // While actionButton is blocked, progress callbacks are dropped.
            if (IsControlBlocked(actionButton))
            {
                return;
            }

            if (!TryGetItemAndSubItemById(handle, mask, out DliItem item, out DliItem subitem))
            {
                return;
            }

            if (item.IsMultiItem && subitem != null)
            {
                // A paused subitem keeps its state, so a late progress report can't flip it back
                // to Downloading.
                if (subitem.State != DliItem.ItemState.Paused)
                {
                    subitem.State = DliItem.ItemState.Downloading;
                    subitem.Progress = (float)progress;

                    // A zero speed leaves the previously stored DownloadSpeed in place.
                    if (ds > 0)
                    {
                        (subitem.UserData as DliItemInfo).DownloadSpeed = ds;
                    }

                    // The playlist's progress is aggregated by ComputeProgress, which takes the
                    // ConversionNeeded preference. The playlist itself is shown as Processing
                    // rather than Downloading.
                    float totalProgress = ComputeProgress(item, GetProvider().getBool(PreferenceKeys.ConversionNeeded.ToString()));
                    item.Progress = totalProgress;
                    item.Status = (string)FormatTemplate(StringTable.StringTable.Get(10760), totalProgress);
                    item.State = DliItem.ItemState.Processing;
                }
            }
            else if (!item.IsMultiItem)
            {
                if (item.State != DliItem.ItemState.Paused)
                {
                    item.State = DliItem.ItemState.Downloading;
                    item.Progress = (float)progress;

                    if (ds > 0)
                    {
                        (item.UserData as DliItemInfo).DownloadSpeed = ds;
                    }
                }
            }

            // The display refresh runs for every accepted callback, paused items included.
            UpdateProgress(false);
        }

        /// <summary>
        /// Stores val as the download speed unchanged, unlike the progress path, which divides by
        /// 1024.
        /// </summary>
        private void HandleDownloadSpeed(ulong handle, ulong mask, double val)
        {
            if (InvokeRequired)
            {
                VideoDownloadHelper.OnCalcDownloadSpeedEventHandler handler = new VideoDownloadHelper.OnCalcDownloadSpeedEventHandler(HandleDownloadSpeed);
                InvokeOnControl(this, handler, new object[] { handle, mask, val });
                return;
            }

            if (!TryGetItemAndSubItemById(handle, mask, out DliItem item, out DliItem subitem))
            {
                return;
            }

            if (item.IsMultiItem && subitem != null)
            {
                DliItemInfo subiteminfo = subitem.UserData as DliItemInfo;
                subiteminfo.DownloadSpeed = val;
            }
            else if (!item.IsMultiItem)
            {
                DliItemInfo iteminfo = item.UserData as DliItemInfo;
                iteminfo.DownloadSpeed = val;
            }
        }

        /// <summary>
        /// Marks a playlist's detection as finished without starting any downloads. When called off
        /// the UI thread, it re-dispatches to itself.
        /// </summary>
        private void ProcessPlaylistCompleted(ulong itemId)
        {
            if (InvokeRequired)
            {
                VideoDownloadHelper.OnPlaylistCompletedEventHandler handler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(ProcessPlaylistCompleted);
                InvokeOnControl(this, handler, new object[] { itemId });
                return;
            }

            // Unknown ids and single videos are ignored. Only a top-level playlist is updated.
            if (!TryGetTopItemById(itemId, out DliItem item))
            {
                return;
            }

            if (!item.IsMultiItem)
            {
                return;
            }

            // Sets the same duration and readiness state as OnPlaylistCompleted but stops before
            // ProcessDliItem.
            item.Duration = (int)(item.UserData as DliItemInfo).SelectedVideosDuration;

            (item.UserData as DliItemInfo).ItemsReadyToDownload = true;

            DownloadHelper.UpdateEstimatedSize(item, true);
        }

        /// <summary>
        /// Marks a playlist ready to download and then processes it, unless a checked subitem is
        /// still pending.
        /// </summary>
        private void OnPlaylistCompleted(ulong itemId)
        {
            if (InvokeRequired)
            {
                VideoDownloadHelper.OnPlaylistCompletedEventHandler handler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(OnPlaylistCompleted);
                InvokeOnControl(this, handler, new object[] { itemId });
                return;
            }

            if (!TryGetTopItemById(itemId, out DliItem item))
            {
                return;
            }

            if (!item.IsMultiItem)
            {
                return;
            }

            item.Duration = (int)(item.UserData as DliItemInfo).SelectedVideosDuration;

            (item.UserData as DliItemInfo).ItemsReadyToDownload = true;

            DownloadHelper.UpdateEstimatedSize(item, true);

            // While any checked subitem is pending, the playlist is left for a later call to
            // process.
            if (AnySubItemPending(item))
            {
                return;
            }

            ProcessDliItem(item);
        }

        /// <summary>
        /// Returns true when a checked subitem is in a state other than Completed, Failed or
        /// Cancelled. A null item, non-DliItemInfo UserData, or null or empty CheckedSubItems all
        /// give false.
        /// </summary>
        private bool AnySubItemPending(DliItem item)
        {
            if (item == null)
            {
                return false;
            }
            DliItemInfo info = item.UserData as DliItemInfo;

            bool anyPending = default;
            if (info != null)
            {
                if (info.CheckedSubItems == null)
                {
                    return false;
                }

                if (info.CheckedSubItems.Count == 0)
                {
                    return false;
                }
                // The loop does not break early; it checks every subitem. For example, Completed
                // followed by Downloading gives true.
                foreach (DliItem _item in info.CheckedSubItems)
                {
                    if (_item.State == DliItem.ItemState.Completed)
                        continue;
                    if (_item.State == DliItem.ItemState.Failed)
                        continue;
                    if (_item.State == DliItem.ItemState.Cancelled)
                        continue;

                    anyPending = true;
                }
            }

            return anyPending;
        }
    }
}
