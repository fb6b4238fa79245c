/*
 * Implements the commands behind the download list's context menu and Downloads menu in the Main
 * form: refreshing the view, clearing history, copying or opening the selected items, removing,
 * pausing, resuming, exporting and importing URLs. Most handlers read downloadView.SelectedItems
 * and pass the result to queue methods such as AddUrlsToQueue, RemoveItems, PauseItem and
 * ResumeItem. All of them share the form's downloadView and downloadQueue, and history clearing
 * also edits historyItems and downloadItems. ClearDownloadHistory updates the view and the
 * in-memory lists before it writes the emptied queue to file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace FreeAllDownload {
    public partial class Main : DvsMain {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateItemsView(bool updateList = true) {
            if (Log.IsInfoEnabled) {
                Log.Info(StringTable.StringTable.Get(13408));
            }

            // The queue is reloaded first. Saved links are added only when updateList is true, so
            // passing false redraws the reloaded queue alone.
            ReloadQueue(downloadQueue);

            // Item-count refreshes are switched off while the saved links are queued and switched back
            // on before the single forced Refresh, so the view redraws once rather than on every
            // change.
            downloadView.RefreshUpdateOnItemCountChanged = false;

            if (updateList) {
                QueueSavedLinks();
            }

            downloadView.RefreshUpdateOnItemCountChanged = true;
            downloadView.Refresh(true);

            if (Log.IsInfoEnabled) {
                Log.Info(StringTable.StringTable.Get(13442));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleClearHistoryClicked(object sender, EventArgs e) {
            ClearDownloadHistory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearDownloadHistory() {
            foreach (DliItem item in downloadQueue.Items) {
                ReleaseItem(item);

                // Items that are not in the view are still released, but they keep their cover
                // image and their entries in historyItems and downloadItems.
                if (downloadView.Items.IndexOf(item) < 0) {
                    continue;
                }

                DeleteCoverImage(item);
                downloadView.Items.Remove(item, false);
                historyItems.Remove(item);
                downloadItems.Remove(item);
            }

            // Clearing runs after the loop, not inside it, so downloadQueue.Items is not emptied
            // while it is being enumerated.
            ClearQueueItems(downloadQueue);

            // Completed items are released here but stay in the queue until ClearCompletedItems
            // runs, which happens after the view refresh.
            foreach (DliItem item in downloadQueue.CompletedItems) {
                ReleaseItem(item);
            }

            // Records the time of this clear as DateTime ticks under the LastClearHistoryTme
            // preference key.
            GetProvider().set(PreferenceKeys.LastClearHistoryTme.ToString(), DateTime.Now.Ticks);

            UpdateHistoryState();
            downloadView.Refresh();
            ClearCompletedItems(downloadQueue);
            // Persists the queue only after both the queued and the completed items have been
            // cleared.
            downloadQueue.WriteToFile(true);
            UpdateEmptyState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnItemMenuOpening(object sender, CancelEventArgs e) {
            // Selects the row under the mouse before the menu shows, so the menu state reflects
            // the row that was right-clicked.
            downloadView.SelectItemAtPoint(WinApi.GetCursorPos());

            UpdateMenuState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDownloadsMenuOpening(object sender, EventArgs e) {
            UpdateMenuStates();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueueSelectedUrls(object sender, EventArgs e) {
            if (downloadView.SelectedItems.Count == 0) {
                return;
            }

            string url = String.Empty;

            foreach (DliItem item in downloadView.SelectedItems) {
                // A separator goes only before the second and later URLs: items A, B, C give
                // A+sep+B+sep+C. If the first URL is empty, url stays empty, so the next URL gets
                // no leading separator.
                if (!String.IsNullOrEmpty(url)) {
                    url = String.Concat(url, StringTable.StringTable.Get(13476));
                }

                url = String.Concat(url, item.Url);
            }

            // The joined string is passed as one argument, with all five flags false.
            AddUrlsToQueue(url, false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopySelectedTitles(object sender, EventArgs e) {
            if (downloadView.SelectedItems.Count == 0) {
                return;
            }

            // Any clipboard failure is swallowed, so nothing is copied and no message is shown.
            try {
                string titles = "";

                foreach (DliItem item in downloadView.SelectedItems) {
                    // Titles are joined the same way as the URLs, with a separator only between
                    // non-empty accumulated text and the next title.
                    if (!String.IsNullOrEmpty(titles)) {
                        titles = String.Concat(titles, StringTable.StringTable.Get(13484));
                    }

                    titles = String.Concat(titles, item.Title);
                }

                Clipboard.SetText(titles);
            }
            catch (Exception) {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopySelectedUrls(object sender, EventArgs e) {
            if (downloadView.SelectedItems.Count == 0) {
                return;
            }

            try {
                string urls = "";

                foreach (DliItem item in downloadView.SelectedItems) {
                    // Same joining rule as for titles, with its own separator string.
                    if (!String.IsNullOrEmpty(urls)) {
                        urls = String.Concat(urls, StringTable.StringTable.Get(13492));
                    }

                    urls = String.Concat(urls, item.Url);
                }

                Clipboard.SetText(urls);
            }
            catch (Exception) {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSelectedInBrowser(object sender, EventArgs e) {
            if (downloadView.SelectedItems.Count == 0) {
                return;
            }

            foreach (DliItem item in downloadView.SelectedItems) {
                string url = item.Url;

                // An item without a URL is skipped; the selected items after it are still opened.
                if (String.IsNullOrEmpty(url)) {
                    continue;
                }

                // A nonzero return is treated as failure and logged with the URL, and the loop
                // moves on to the next item.
                if (NetUtils.OpenUrlInBrowser(url) != 0) {
                    Log.Error(String.Concat(StringTable.StringTable.Get(13500), url, StringTable.StringTable.Get(13542)));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSelectedFiles(object sender, EventArgs e) {
            if (downloadView.SelectedItems.Count == 0) {
                return;
            }

            foreach (DliItem item in downloadView.SelectedItems) {
                // The path comes from the item's DliItemInfo and is set once the download has
                // finished.
                string filePath = (item.UserData as DliItemInfo).OutputFileNameAfterDownloading;

                // An item with no output path is skipped; later selected files are still opened.
                if (String.IsNullOrEmpty(filePath)) {
                    continue;
                }

                ProcessStartInfo psi = new ProcessStartInfo(filePath);
                // The started file asks for a maximized window.
                psi.WindowStyle = ProcessWindowStyle.Maximized;

                Process.Start(psi);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleRemoveSelectedClicked(object sender, EventArgs e) {
            // Removal is ignored while a row is being edited in the view.
            if (downloadView.IsEditing) {
                return;
            }

            // A selection takes priority over the focused row. This path returns before
            // UpdateEmptyState, which runs only on the focused-row path.
            if (downloadView.SelectedItems.Count != 0) {
                RemoveItems(downloadView.SelectedItems);

                return;
            }

            int focusedIndex = downloadView.FocusedIndex;

            // A FocusedIndex of -1 means no row has focus, so nothing is removed.
            if (focusedIndex != -1) {
                RemoveItem(downloadView.Items[focusedIndex], false);
            }

            UpdateEmptyState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleClearAllClicked(object sender, EventArgs e) {
            // Passing null asks RemoveItems to remove every item.
            RemoveItems(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePauseClicked(object sender, EventArgs e) {
            if (downloadView.SelectedItems.Count == 0) {
                // With nothing selected, the command acts on all items by passing null.
                PauseItem(null);
                // After pausing everything, NotifyIfNoActiveItems runs. The resume-all path has no
                // such check.
                NotifyIfNoActiveItems();

                return;
            }

            PauseSelectedItems(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleResumeClicked(object sender, EventArgs e) {
            if (downloadView.SelectedItems.Count == 0) {
                // Passing null resumes all items.
                ResumeItem(null);

                return;
            }

            ResumeSelectedItems(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportItemList(object sender, EventArgs eventArgs) {
            if (saveDialog.ShowDialog(this) != DialogResult.OK) {
                return;
            }

            int nItemCount = downloadView.Items.Count;

            StringBuilder sbUrls = new StringBuilder();

            // Rows are walked from last to first, so rows A, B, C are written as C, B, A. Each URL
            // is formatted through the same format string.
            for (int i = nItemCount - 1; i >= 0; i--) {
                sbUrls.AppendFormat(StringTable.StringTable.Get(13570), downloadView.Items[i].Url);
            }

            StreamWriter swOutput = new StreamWriter(saveDialog.FileName);

            swOutput.Write(sbUrls.ToString());
            swOutput.Close();

            // The builder is emptied and released once its text has been written.
            sbUrls.Length = 0;
            sbUrls.Capacity = 0;
            sbUrls = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportFromFile(object sender, EventArgs eventArgs) {
            if (openDialog.ShowDialog(this) == DialogResult.OK) {
                // The chosen file's path is passed to AddUrlToQueue in the URL argument, so
                // importing goes through the same entry point as adding a single URL.
                AddUrlToQueue(openDialog.FileName, false, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRefreshRequested(object sender, EventArgs e) {
            // A menu refresh always re-queues the saved links as well.
            UpdateItemsView(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCloseRequested(object sender, EventArgs e) {
            RequestClose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequeueFirstItem(object sender, EventArgs e) {
            // Nothing is requeued unless another item may start now.
            if (!CanStartNextItem()) {
                return;
            }

            // Row 0 is read only once an item can be started.
            DliItem item = downloadView.Items[0];

            // The URL is stored in the timer's Tag before the item is removed, so it is still
            // available after RemoveItems drops the row. ProcessNextItem then starts the next
            // item.
            refreshTimer.Tag = item.Url;
            ResetTimer(refreshTimer);

            RemoveItems(new List<DliItem>() { item });

            ProcessNextItem();
        }
    }
}
