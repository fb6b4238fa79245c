/*
 * Turns playlist URL lists into checked child download items and starts their detection, folds
 * each child's state back into its playlist, and collects finished video files, progress values
 * and preset matches from the download list. ProcessPlaylistUrls builds the children, starts a
 * background RunDetectionThread and queues each child on the video download helper in Detect mode.
 * RunDetectionThread refreshes the children one by one under a lock on pendingState.
 * UpdateItemState then turns the children's outcomes into one state for the playlist, and
 * GetCompletedVideoFiles reads completed items from historyItems.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {

        #region Parse information methods

        // Processing of adding items to list to detect/parse

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessPlaylistUrls(DliItem playlistItem, IList<string> urls, Image thumbnail)
        {
            DliItemInfo item;
            // Without item info there is nowhere to store sub-items or the output folder, so the
            // playlist is left unprocessed.
            if (!DownloadHelpers.DownloadHelper.TryGetItemInfo(playlistItem, out item))
            { return; };

            //get quality
            int quality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            item.DefaultFormatForPlaylist = quality;

            //set playlist output folder
            string playlistFolderName = FileUtils.MakeSafeName(playlistItem.Title);
            // A trailing word "Playlist" is removed as a unit, so a title "Best Hits Playlist"
            // becomes "Best Hits " and other titles keep their letters.
            if (playlistFolderName.EndsWith("Playlist"))
                playlistFolderName = playlistFolderName.Substring(0, playlistFolderName.Length - "Playlist".Length);

            // With the folder preference on, children go to a subfolder named after the cleaned
            // title inside the output folder; otherwise they go straight to the output folder.
            item.OutputFolder = GetProvider().getBool(Main.PreferenceKeys.CreateFolderForPlaylist.ToString())
               ? Path.Combine(GetProvider().getString(Defs.PN.OutputFolder.ToString()), playlistFolderName)
               : GetProvider().getString(Defs.PN.OutputFolder.ToString());

            AssignConversionTags(playlistItem);
            DliItemInfo playItemInfo = (DliItemInfo)playlistItem.UserData;

            for (int i = 0, n = urls.Count; i < n; i++)
            {
                string url = urls[i];
                List<string> sArr = new List<string> { "\u005E" };
                List<string> strLst = new List<string>(url.Split(sArr.ToArray(), System.StringSplitOptions.None));
                DliItem di = new DliItem(DliItem.ItemKind.Video);

                // For these URL types the first field is used as the URL exactly as given; for
                // every other type it goes through yt.makeVideoUrl.
                if (playItemInfo.UrlType == yt.UrlType.googleVideo || playItemInfo.UrlType == yt.UrlType.googlePlus || playItemInfo.UrlType == yt.UrlType.vkPlaylist)
                {
                    di.Url = strLst[0];
                }
                else
                {
                    di.Url = yt.makeVideoUrl(strLst[0], false);
                }
                if (strLst.Count > 1)
                {
                    di.Title = strLst[1];
                }
                int duration;
                // A duration that does not parse, or that is zero or negative, leaves Duration
                // unset.
                if (strLst.Count > 2 && int.TryParse(strLst[2], out duration) && duration > 0)
                {
                    di.Duration = duration;
                }
                if (strLst.Count > 3)
                {
                    // A thumbnail beginning with "//" (an address without its scheme) gets "https:"
                    // put in front of it; any other value is used exactly as given.
                    di.ThumbnailUrl = (strLst[3].StartsWith("//") ? "https:" : "") +
                        strLst[3];
                }
                di.State = DliItem.ItemState.Ready;
                di.Thumbnail = null;

                // Every child is marked as a checked playlist member whose info is already
                // detected, in full-download mode, sharing the playlist's output folder.
                DliItemInfo itemInfo = new DliItemInfo();
                di.UserData = itemInfo;
                di.Checked = true;
                itemInfo.BelongsToPlaylist = true;
                itemInfo.FullDownloadMode = true;
                itemInfo.InfoDetectedSuccessfully = true;
                itemInfo.OutputFolder = item.OutputFolder;
                // VideoIndex is 1-based and follows the order of urls; ParentId links the child
                // back to the playlist item.
                itemInfo.VideoIndex = i + 1;
                itemInfo.ParentId = item.Id;
                item.AddSubItem(di);

                AssignConversionTags(di);
            }

            // The totals are taken from the collected sub-items, so every child starts out counted
            // as checked.
            playlistItem.VideoCount = item.SubItems == null ? 0 : item.SubItems.Count;
            playlistItem.CheckedVideoCount = playlistItem.VideoCount;
            playlistItem.Duration = (int)item.SelectedVideosDuration;

            ((DliItemInfo)playlistItem.UserData).ItemsReadyToDownload = false;
            {
                // The detection thread starts before the test branch is checked, so it runs in
                // both branches.
                var thread = new Thread(new ParameterizedThreadStart(RunDetectionThread));
                thread.Start(playlistItem);
                //For fast testing
                if (GetProvider().get<int>(Main.PreferenceKeys.EnableTestLogs.ToString(), 0) == 1 && CommandLineHelper.Fast)
                {
                    TestResult se = TestResult.DetectionSuccess;
                    if (CommandLineHelper.RemoveUrlAfterProcessing)
                    {
                        try
                        {
                            RemoveItems(new List<DliItem>() { playlistItem });
                            WriteTestLog(playlistItem, se, true);
                        }
                        catch (Exception)
                        {
                            // A failure while removing the playlist is logged as an unsuccessful
                            // test run rather than thrown.
                            WriteTestLog(playlistItem, se, false);
                        }
                    }
                    else
                    {
                        WriteTestLog(playlistItem, se, true);
                    }
                    if (!HasActiveItems() && CommandLineHelper.Exit)
                        Application.Exit();
                    return;
                }
                else
                {
                    foreach (DliItem pd in item.SubItems)
                    {
                        // Each child is queued for detection with -1 as the last argument.
                        GetVideoDownloadHelper().AddTask(pd, VideoDownloadHelper.Mode.Detect, -1);
                    }
                }
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunDetectionThread(object state)
        {
            Log.Debug(StringTable.StringTable.GetString(12854));
            // The lock on pendingState lets only one detection pass run at a time and makes it
            // wait for any other code holding that lock.
            lock (this.pendingState)
            {
                DliItem ip = state as DliItem;
                if (ip != null)
                {
                    DliItemInfo itemInfo = ip.UserData as DliItemInfo;
                    List<DliItem> ipLst = new List<DliItem>();
                    // The children are copied into a new list first, so the loop walks a snapshot
                    // even if SubItems changes while it runs.
                    ipLst.AddRange(itemInfo.SubItems);

                    foreach (DliItem ipl in ipLst)
                    {
                        // Refreshing stops early when application exit has been signalled or when
                        // the playlist is no longer in the download view.
                        if (appExitRequestedEvent.WaitOne(0))
                        {
                            break;
                        };
                        if (!this.downloadView.Items.Contains(ip))
                        {
                            break;
                        };
                        RefreshItem(ipl);
                    }
                }
            }
            Log.Debug(StringTable.StringTable.GetString(12914));
        }

        #endregion

        #region Generate download urls

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<string> GetCompletedVideoFiles()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetFilesToDownload");
            };
            string sType = "Input file '{0}' has no video stream and will be skipped";
            var lst = new List<string>();
            // historyItems is walked from its last entry to its first, so the returned paths come
            // in reverse history order.
            for (int i = historyItems.Count - 1; i >= 0; i--)
            {
                DliItem item = historyItems[i];
                if (item.State == DliItem.ItemState.Completed)
                {
                    DliItemInfo diInfo;
                    if (DownloadHelpers.DownloadHelper.TryGetItemInfo(item, out diInfo))
                    {
                        if (item.IsMultiItem)
                        {
                            foreach (DliItem subItem in diInfo.SubItems)
                            {
                                // diInfo is reused for each sub-item; a sub-item counts only when
                                // it has item info, is Completed, and its output file exists on
                                // disk.
                                if (!(!DownloadHelpers.DownloadHelper.TryGetItemInfo(subItem, out diInfo)
                                   || subItem.State != DliItem.ItemState.Completed
                                   || !File.Exists(diInfo.OutputFileNameAfterDownloading)))
                                {
                                    // A file with no video stream is logged with sType and left
                                    // out of the result instead of being returned.
                                    if (VideoFunctions.containsVideoStream(diInfo.OutputFileNameAfterDownloading))
                                    {
                                        lst.Add(diInfo.OutputFileNameAfterDownloading);
                                    }
                                    else
                                    {
                                        Log.Debug(string.Format(sType, diInfo.OutputFileNameAfterDownloading));
                                    };
                                };
                            }
                        }
                        else if (File.Exists(diInfo.OutputFileNameAfterDownloading))
                        {
                            // A single completed item contributes its own output file under the
                            // same existence and video-stream checks.
                            if (VideoFunctions.containsVideoStream(diInfo.OutputFileNameAfterDownloading))
                            {
                                lst.Add(diInfo.OutputFileNameAfterDownloading);
                            }
                            else
                            {
                                Log.Debug(string.Format(sType, diInfo.OutputFileNameAfterDownloading));
                            }
                        }
                    }
                }
            }
            return lst;
        }

        #endregion

        #region Download processing control methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateItemState(DliItem dliItem)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("SetItemAsPreReady");
            }
            DliItemInfo item;

            if (!DownloadHelpers.DownloadHelper.TryGetItemInfo(dliItem, out item))
            {
                return;
            }

            // Only multi-items change state here; a single item passes through with nothing but
            // the debug logs.
            if (dliItem.IsMultiItem)
            {
                string str = "";
                bool hasCompleted = false, hasFailed = false;

                foreach (var subItem in item.SubItems)
                {
                    if (subItem.State == DliItem.ItemState.Completed)
                    {
                        hasCompleted = true;
                    }
                    else if (subItem.State == DliItem.ItemState.Ready || subItem.State == DliItem.ItemState.PreReady || subItem.State == DliItem.ItemState.Opening)
                    {
                        (subItem.UserData as DliItemInfo).StreamDefs = null;
                        RefreshItem(subItem);
                        subItem.State = DliItem.ItemState.Cancelled;
                    }
                    else if (subItem.State == DliItem.ItemState.Failed)
                    {
                        // When several children failed, the error code, message and status of the
                        // last failed child in the list are the ones kept.
                        item.LastError = (subItem.UserData as DliItemInfo).LastError;
                        item.LastErrorMessage = (subItem.UserData as DliItemInfo).LastErrorMessage;
                        str = subItem.Status;
                        hasFailed = true;
                    }
                }
                // The failure status is copied to the playlist only when no child completed.
                if (!hasCompleted && hasFailed)
                {
                    dliItem.Status = str;
                }
                // Any completed child makes the playlist Completed; otherwise any failed child
                // makes it Failed; otherwise it is Cancelled. For example, children Completed and
                // Failed give Completed, while Failed and Cancelled give Failed.
                dliItem.State = hasCompleted ? DliItem.ItemState.Completed : hasFailed ? DliItem.ItemState.Failed : DliItem.ItemState.Cancelled;
                if (hasCompleted)
                {
                    RefreshItem(dliItem);
                }
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(13178));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetItemProgress(DliItem item, float fProgress, bool bUpdateSizeOnly = false)
        {
            // Progress is written only in the Downloading, Converting and Processing states, and
            // for a multi-item in Opening unless only the size is being updated; in any other
            // state the item keeps its current progress.
            if (item.State == DliItem.ItemState.Downloading)
            {
                item.Progress = fProgress > 1f ? fProgress : 1f;
                return;
            }
            if (item.State == DliItem.ItemState.Converting)
            {
                item.Progress = fProgress > 1f ? fProgress : 1f;
                return;
            }
            if (item.State == DliItem.ItemState.Processing)
            {
                item.Progress = fProgress > 1f ? fProgress : 1f;
                return;
            }
            if (item.IsMultiItem)
            {
                if (item.State == DliItem.ItemState.Opening && !bUpdateSizeOnly)
                {
                    item.Progress = fProgress > 1f ? fProgress : 1f;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyDownloadProgress(DliItem item)
        {
            float fProgress = 0;

            // Single items are left alone; only multi-items get a computed progress here.
            if (!item.IsMultiItem)
            {
                return;
            };

            // ComputeProgress is told whether conversion is enabled in preferences; a negative
            // result is stored as 0.
            fProgress = ComputeProgress(item, GetProvider().getBool(Main.PreferenceKeys.ConversionNeeded.ToString()));
            item.Progress = fProgress > 0f ? fProgress : 0f;
            item.Status = string.Format("{0}MB", fProgress);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void NotifyIfNoActiveItems()
        {
            foreach (DliItem di in downloadView.Items)
            {
                // Paused items do not count as active, so a list holding only paused or inactive
                // items still triggers OnNoActiveItems.
                if (DownloadHelpers.DownloadHelper.IsItemActive(di) && di.State != DliItem.ItemState.Paused)
                {
                    return;
                }
            }
            OnNoActiveItems();
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CollectDownloadableItems()
        {
            IList<DliItem> lst = new List<DliItem>();

            foreach (DliItem di in downloadView.Items)
            {
                // Items not yet Completed, Cancelled or Failed are collected, and all of them are
                // given a preset for the quality set in preferences.
                if (di.State != DliItem.ItemState.Completed && di.State != DliItem.ItemState.Cancelled && di.State != DliItem.ItemState.Failed)
                {
                    lst.Add(di);
                }
            }

            int quality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            if (Log.IsDebugEnabled)
            {
                Log.Debug("quality = " + quality);
            }
            AssignPresetToItems(lst, quality);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AnySelectedItemMatchesPreset(Preset preset)
        {
            DliItemInfo item;

            foreach (DliItem di in downloadView.SelectedItems)
            {
                // Selected items already in the download queue are skipped.
                if (!downloadQueue.Items.Contains(di))
                {
                    // A selected item without item info ends the whole search with false, even if
                    // a later selected item would match.
                    if (!DownloadHelpers.DownloadHelper.TryGetItemInfo(di, out item))
                    {
                        return false;
                    }
                    // A multi-item matches when any of its children with item info is compatible
                    // with the preset. A multi-item whose SubItems is null is checked against its
                    // own info instead.
                    if (di.IsMultiItem && item.SubItems != null)
                    {
                        foreach (DliItem id in item.SubItems)
                        {
                            DliItemInfo subItemInfo;
                            if (DownloadHelpers.DownloadHelper.TryGetItemInfo(id, out subItemInfo) && IsPresetCompatible(preset, subItemInfo))
                            {
                                return true;
                            }
                        }
                        continue;
                    }
                    if (IsPresetCompatible(preset, item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
