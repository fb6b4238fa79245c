/*
 * Queues downloads for the main form and undoes them. Items are built around a fresh DliItemInfo,
 * and the answers to the paste confirmation dialogs are stored as preferences. StartDownloads
 * validates items, numbers their output files, checks free disk space and passes each item to the
 * video download helper. CleanupOutputFiles reverses this by removing tasks, deleting output files
 * and resetting items. The number counter nextFileIndex is shared under syncLock2, and the
 * downloadsRunning flag decides when system sleep is turned off and back on.
 */
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Each new item gets an empty DliItemInfo as UserData and starts in the Opening state. The
        /// methods below cast UserData to DliItemInfo and use it without a null check, so items
        /// created some other way need the same setup.
        /// </summary>
        private DliItem CreateItem(String url)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("VDH: ParseUrl(): Analyzing url = ");
            }

            DliItem di = new DliItem(url);

            {
                DliItemInfo dii = new DliItemInfo();

                di.UserData = dii;
                di.State = DliItem.ItemState.Opening;
            }
            return di;
        }

        /// <summary>
        /// Un-minimizes and activates the form, so that the dialogs shown right after this call
        /// appear in front of the user.
        /// </summary>
        private void RestoreWindow()
        {
            if (this.WindowState == System.Windows.Forms.FormWindowState.Minimized)
            {
                this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            }
            Activate();
        }

        /// <summary>
        /// The Yes/No answer is saved as PasteVideoAsPlaylist, and the inverted checkbox becomes
        /// AskToPastePlaylist, so ticking "do not show again" stops future prompts. The return
        /// value is read back from the provider after it has just been written.
        /// </summary>
        private bool ConfirmPlaylistPaste(String link)
        {
            CheckedMessageBox checkedMessageBox = new CheckedMessageBox(this);
            bool check = false;
            RestoreWindow();
            DialogResult dialogresult = checkedMessageBox.Show(GetConfirmText(), string.Format(Localizable.TextAskAboutPlaylist, link, GetProgramName(), GetShortSystemDownloadManagerName()), Localizable.TextDoNotShowThisDialogAgain, ref check);
            GetProvider().set(PreferenceKeys.PasteVideoAsPlaylist.ToString(), dialogresult == DialogResult.Yes);
            GetProvider().set(PreferenceKeys.AskToPastePlaylist.ToString(), !check);
            return GetProvider().getBool(PreferenceKeys.PasteVideoAsPlaylist.ToString());
        }

        /// <summary>
        /// Returns at once when prompting is turned off. The answer is not returned; it is only
        /// stored in PasteAddedUrls for callers to read. The message template used depends on
        /// whether any extra URLs were found.
        /// </summary>
        private void ConfirmAddedUrls(String url, String addedUrls)
        {
            if (!GetProvider().getBool(PreferenceKeys.AskToPasteAddedUrls.ToString()))
            {
                return;
            }
            CheckedMessageBox checkedMessageBox = new CheckedMessageBox(this);
            bool check = false;
            string message = "";
            if (!string.IsNullOrEmpty(addedUrls))
            {
                // The template with the added URLs takes five arguments, and the one used when
                // addedUrls is null or empty takes four.
                message = string.Format(StringTable.StringTable.GetString(12018), GetProgramName(), addedUrls, url, GetShortSystemDownloadManagerName(), GetSystemDownloadManagerName());
            }
            else
            {
                message = string.Format(StringTable.StringTable.GetString(11980), GetProgramName(), url, GetShortSystemDownloadManagerName(), GetSystemDownloadManagerName());
            }
            RestoreWindow();
            DialogResult dialogresult = checkedMessageBox.Show(GetConfirmText(), message, Localizable.TextDoNotShowThisDialogAgain, ref check);
            GetProvider().set(PreferenceKeys.PasteAddedUrls.ToString(), dialogresult == DialogResult.Yes);
            GetProvider().set(PreferenceKeys.AskToPasteAddedUrls.ToString(), !check);
        }

        /// <summary>
        /// Works as a one-shot handler: it stops the timer that raised it and closes the wait form
        /// before it reads the URL. A null or empty Tag ends the call there without queuing
        /// anything.
        /// </summary>
        private void OnTimerTick2(object sender, EventArgs e)
        {
            (sender as System.Windows.Forms.Timer).Stop();
            this.pleaseWaitForm.CloseForm();
            string inputVideoUrl = this.refreshTimer.Tag as string;
            if (string.IsNullOrEmpty(inputVideoUrl))
            {
                return;
            }
            AddUrlsToQueue(inputVideoUrl, true, false, false, false, false);
        }

        /// <summary>
        /// A null item means every valid item in the view, and a non-null item starts only that
        /// item. Output indexes are assigned before anything is enqueued, so file names are
        /// numbered before any task exists.
        /// </summary>
        private void StartDownloads(DliItem item)
        {
            Log.Info(StringTable.StringTable.GetString(12064));

            // When authentication is required and the proxy check fails, the method returns before
            // any item is numbered or queued.
            if (this.bAuthRequired)
            {
                if (!this.CheckProxy(false))
                {
                    return;
                }
                UpdateProxySettings();
            }

            LogItemMessage(StringTable.StringTable.GetString(12102), item);
            LogCurrentPreset();

            List<DliItem> itemsToDownload = new List<DliItem>();
            AssignOutputIndexes();
            if (GetProvider().getBool(Defs.PN.TagsEditingEnabled.ToString()))
            {
                AssignTrackNumbers();
            }

            if (item != null)
            {
                // The single-item path returns on a failed validation and does not check disk
                // space here.
                if (!ValidateItemForDownload(item, true))
                {
                    return;
                }
                EnqueueItem(item);
            }
            else
            {
                bool hasItems = false;
                foreach (DliItem listItem in this.downloadView.Items)
                {
                    if (!ValidateItemForDownload(listItem, false))
                    {
                        continue;
                    }
                    EnqueueSubItems(listItem);
                    hasItems = true;
                    this.downloadItems.Add(listItem);
                    ApplyDownloadProgress(listItem);
                    itemsToDownload.Add(listItem);
                }

                if (hasItems)
                {
                    ulong requiredSpace;
                    // When space runs short, a message shows the required size and the drive root.
                    // CleanupOutputFiles(null) then undoes the tasks added by EnqueueSubItems, and
                    // the method returns before downloadsRunning is set.
                    if (!CheckOutputFolderSpace(null, out requiredSpace))
                    {
                        MessageBox.Show(string.Format(GetNotEnoughSpaceText().Replace(StringTable.StringTable.GetString(12122), StringTable.StringTable.GetString(12130)), FormatFileSize(requiredSpace, false), Path.GetPathRoot(getOutputFolder())), GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        CleanupOutputFiles(null);
                        return;
                    }

                    // Items are queued under setSystemProxyLocker, so no proxy change guarded by
                    // that lock can run partway through the batch.
                    lock (setSystemProxyLocker)
                    {
                        if (itemsToDownload.Count > 0)
                        {
                            foreach (DliItem itemToDownload in itemsToDownload)
                            {
                                QueueDownload(itemToDownload, false);
                            }
                        }
                    }
                }
            }

            // Sleep is turned off only on the change from idle to running, which pairs with
            // ActivateSystemSleep in CleanupOutputFiles.
            if (!this.downloadsRunning)
            {
                int result = SysUtils.DeactivateSystemSleep();
                Log.Debug(StringTable.StringTable.GetString(12136) + result);
            }
            this.downloadsRunning = true;
            UpdateMenuStates();
            RefreshToolbarState();
            Log.Debug(StringTable.StringTable.GetString(12204));
        }

        /// <summary>
        /// Adds the item to the video download helper as a Download task.
        /// </summary>
        private void QueueDownload(DliItem item, bool startNow = false)
        {
            GetVideoDownloadHelper().AddTask(item, VideoDownloadHelper.Mode.Download, -1);
        }

        /// <summary>
        /// Only runs when EnumerateOutputFileNames is on. The view is walked from the last row to
        /// the first, and rows that are not Ready or PreReady, or that already have an index above
        /// zero, are skipped, so calling it again keeps existing numbers. Example: with
        /// nextFileIndex 5 and three unnumbered single items in rows 0 to 2, row 2 gets 5, row 1
        /// gets 6, row 0 gets 7, and the counter becomes 8.
        /// </summary>
        private void AssignOutputIndexes()
        {
            lock (this.syncLock2)
            {
                if (!GetProvider().getBool(PreferenceKeys.EnumerateOutputFileNames.ToString()))
                {
                    return;
                }

                int index = this.nextFileIndex;
                for (int i = this.downloadView.Items.Count - 1; i >= 0; i--)
                {
                    DliItem item = this.downloadView.Items[i];
                    if (item.State != DliItem.ItemState.Ready && item.State != DliItem.ItemState.PreReady)
                    {
                        continue;
                    }

                    DliItemInfo info = item.UserData as DliItemInfo;
                    if (info.IndexToAddToFileName > 0)
                    {
                        continue;
                    }

                    // A multi item either starts its own count at 1 without moving the shared
                    // counter, or takes the current index and moves the counter forward by its
                    // checked video count.
                    if (item.IsMultiItem)
                    {
                        if (GetProvider().getBool(PreferenceKeys.SeparateEnumeration.ToString()))
                        {
                            info.IndexToAddToFileName = 1;
                        }
                        else
                        {
                            info.IndexToAddToFileName = index;
                            index += item.CheckedVideoCount;
                        }

                        // Each sub item gets its zero-based position in CheckedSubItems, or that
                        // position reversed. With three sub items, that gives 0,1,2 or 2,1,0.
                        foreach (DliItem subItem in info.CheckedSubItems)
                        {
                            (subItem.UserData as DliItemInfo).IndexToAddToFileName = GetProvider().getBool(PreferenceKeys.ReverseEnumeration.ToString())
                                ? info.CheckedSubItems.Count - info.CheckedSubItems.IndexOf(subItem) - 1
                                : info.CheckedSubItems.IndexOf(subItem);
                        }
                        continue;
                    }

                    info.IndexToAddToFileName = index++;
                }
                this.nextFileIndex = index;
            }
        }

        /// <summary>
        /// Applies the same numbering rules to one item, under the same lock as the bulk pass. It
        /// has no state check and no already-numbered check, so it overwrites any existing index
        /// and uses up new numbers.
        /// </summary>
        private void AssignOutputIndex(DliItem item)
        {
            lock (this.syncLock2)
            {
                if (!GetProvider().getBool(PreferenceKeys.EnumerateOutputFileNames.ToString()))
                {
                    return;
                }

                int index = this.nextFileIndex;
                DliItemInfo info = item.UserData as DliItemInfo;
                if (item.IsMultiItem)
                {
                    if (GetProvider().getBool(PreferenceKeys.SeparateEnumeration.ToString()))
                    {
                        info.IndexToAddToFileName = 1;
                    }
                    else
                    {
                        info.IndexToAddToFileName = index;
                        index += item.CheckedVideoCount;
                    }

                    foreach (DliItem subItem in info.CheckedSubItems)
                    {
                        (subItem.UserData as DliItemInfo).IndexToAddToFileName = GetProvider().getBool(PreferenceKeys.ReverseEnumeration.ToString())
                            ? info.CheckedSubItems.Count - info.CheckedSubItems.IndexOf(subItem) - 1
                            : info.CheckedSubItems.IndexOf(subItem);
                    }
                }
                else
                {
                    info.IndexToAddToFileName = index++;
                }
                this.nextFileIndex = index;
            }
        }

        /// <summary>
        /// A non-null item is passed to CleanUpItem. A null item clears all queued download and
        /// conversion tasks and removes the files of every checked item.
        /// </summary>
        private void CleanupOutputFiles(DliItem item)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(12242));
            }
            LogItemMessage(StringTable.StringTable.GetString(12272), item);

            if (item != null)
            {
                CleanUpItem(item, true);
            }
            else
            {
                GetVideoDownloadHelper().RemoveAllTasks();
                GetMediaConverter().removeAllTasks();
                // Waits one second after removing the tasks and before deleting any files.
                Thread.Sleep(1000);

                foreach (DliItem listItem in this.downloadView.Items)
                {
                    if (!listItem.Checked)
                    {
                        continue;
                    }

                    if (!listItem.IsMultiItem)
                    {
                        try
                        {
                            // Each delete has its own empty catch, so a missing or locked file
                            // does not stop the remaining deletions.
                            File.Delete((listItem.UserData as DliItemInfo).OutputFileNameAfterDownloading);
                        }
                        catch
                        {
                        }
                        try
                        {
                            File.Delete((listItem.UserData as DliItemInfo).OutputFileNameAfterConversion);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        DliItemInfo info = listItem.UserData as DliItemInfo;
                        // For multi items, only checked sub items lose their files, and then the
                        // item's own output folder is cleaned.
                        foreach (DliItem subItem in info.CheckedSubItems)
                        {
                            if (!subItem.Checked)
                            {
                                continue;
                            }
                            try
                            {
                                File.Delete((subItem.UserData as DliItemInfo).OutputFileNameAfterDownloading);
                            }
                            catch
                            {
                            }
                            try
                            {
                                File.Delete((subItem.UserData as DliItemInfo).OutputFileNameAfterConversion);
                            }
                            catch
                            {
                            }
                        }
                        DownloadHelper.CleanDownloadFolder(info.OutputFolder, false);
                    }
                    // Every checked item is reset with 0 after its files are handled.
                    ResetItemState(listItem, 0ul);
                }
                // The configured output folder is cleaned last, with true passed as the flag,
                // while the per-item folders above get false.
                DownloadHelper.CleanDownloadFolder(GetProvider().getString(Defs.PN.OutputFolder.ToString()), true);
            }

            UpdateMenuStates();
            RefreshToolbarState();
            // The running flag follows whether pausing is still possible; the combo box is enabled
            // only when it is not.
            this.downloadsRunning = this.pauseButton.Enabled;
            SetComboEnabled(!this.pauseButton.Enabled);

            // Sleep is allowed again only when nothing can still be paused, which mirrors the
            // DeactivateSystemSleep call in StartDownloads.
            if (!this.downloadsRunning)
            {
                int result = SysUtils.ActivateSystemSleep();
                Log.Debug(StringTable.StringTable.GetString(12284) + result);
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.GetString(12348));
            }
        }
    }
}
