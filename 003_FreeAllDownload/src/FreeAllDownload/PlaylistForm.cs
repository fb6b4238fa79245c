/*
 * Drives the playlist window's context menu and buttons. When the menu opens, it selects the row
 * under the cursor and enables each command from the selection count, the current item's state,
 * the playlist's sub-items and the search text. The commands act on the items returned by
 * GetSelectedVideoItems: they copy titles or URLs as CRLF-joined text, open URLs in the browser,
 * raise UrlSelected for each item, remove items from both playlistInfo.SubItems and the shown list
 * view, and open output folders. Removal refreshes the video info and controls afterwards.
 * ActiveListControl chooses between the simplified item list and the full playlist view from a
 * config preference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        #region Context Menu

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Selecting the row under the cursor first means a right-click on an unselected row
            // becomes the selection that the enable checks below read.
            this.playlistView.SelectItemAtPoint(WinApi.GetCursorPos());
            int selectedCount = this.GetSelectedVideoItems().Count;

            this.moveDownMenuItem.Enabled = false;
            this.checkAllMenuItem.Enabled = false;
            this.copyTitlesMenuItem.Enabled = selectedCount > 0;
            // Retry is offered only while the current item is not busy and at least one failed
            // item exists.
            this.retryFailedMenuItem.Enabled = !this.IsBusy(this.currentItem) && this.HasFailedItems();
            // Reload is allowed only while the current item is still in the Processing state.
            this.reloadMenuItem.Enabled = this.currentItem.State == DliItem.ItemState.Processing;
            this.openUrlsMenuItem.Enabled = selectedCount > 0;
            this.notifyUrlMenuItem.Enabled = selectedCount > 0;
            this.openFolderMenuItem.Enabled = selectedCount > 0;
            this.exportMenuItem.Enabled = this.playlistInfo.SubItems.Count > 0;
            // Selecting all matching items needs both some items and a non-empty search box.
            this.selectAllItemsMenuItem.Enabled = this.playlistInfo.SubItems.Count > 0 && !string.IsNullOrEmpty(this.searchBox.Text);
            // Open applies only when exactly one item is selected and that item has completed.
            this.openMenuItem.Enabled = this.IsSingleItemCompleted();

            // The three whole-list selection commands follow the current item's Ready state.
            bool ready = this.currentItem.State == DliItem.ItemState.Ready && this.playlistInfo.SubItems.Count >= 0;
            this.invertSelectionMenuItem.Enabled = ready;
            this.deselectAllMenuItem.Enabled = ready;
            this.selectAllMenuItem.Enabled = ready;

            this.sortMenuItem.Enabled = !this.IsBusy(this.currentItem);

            // This reads deselectAllMenuItem.Enabled, which was just set from ready, so it must
            // stay after that assignment. It also needs every selected item to still be pending.
            bool pending = this.deselectAllMenuItem.Enabled && this.SelectedItemsArePending();
            this.removeMenuItem.Enabled = pending;
            this.deselectSelectedMenuItem.Enabled = pending;
            this.selectSelectedMenuItem.Enabled = pending;

            this.tagsMenuItem.Enabled = selectedCount > 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SelectedItemsArePending()
        {
            foreach (DliItem item in this.GetSelectedVideoItems())
            {
                if (item.State == DliItem.ItemState.Completed ||
                    item.State == DliItem.ItemState.Failed ||
                    item.State == DliItem.ItemState.Cancelled)
                {
                    return false;
                }
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsSingleItemCompleted()
        {
            if (this.GetSelectedVideoItems().Count != 1)
            {
                return false;
            }

            return this.GetSelectedVideoItems()[0].State == DliItem.ItemState.Completed;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CopySelectedTitles(object sender, EventArgs e)
        {
            if (this.GetSelectedVideoItems().Count == 0)
            {
                return;
            }

            try
            {
                string titles = "";

                foreach (DliItem item in this.GetSelectedVideoItems())
                {
                    if (!string.IsNullOrEmpty(titles))
                    {
                        titles += "\r\n";
                    }

                    titles += item.Title;
                }

                this.SetClipboardData(titles);
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CopySelectedUrls(object sender, EventArgs e)
        {
            if (this.GetSelectedVideoItems().Count == 0)
            {
                return;
            }

            try
            {
                string urllist = "";

                foreach (DliItem item in this.GetSelectedVideoItems())
                {
                    if (!string.IsNullOrEmpty(urllist))
                    {
                        urllist += "\r\n";
                    }

                    urllist += item.Url;
                }

                this.SetClipboardData(urllist);
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenSelectedUrls(object sender, EventArgs e)
        {
            if (this.GetSelectedVideoItems().Count == 0)
            {
                return;
            }

            foreach (DliItem item in this.GetSelectedVideoItems())
            {
                string url = item.Url;

                // An item without a URL is skipped; later selected items are still opened.
                if (string.IsNullOrEmpty(url))
                {
                    continue;
                }

                if (NetUtils.OpenUrlInBrowser(url) != 0)
                {
                    ErrorLogger.Error("Could not open URL " + url + " in browser.");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExportPlaylist(object sender, EventArgs e)
        {
            if (this.saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            StringBuilder urls = new StringBuilder();

            for (int i = 0; i < this.playlistInfo.SubItems.Count; i++)
            {
                urls.AppendFormat("{0}\r\n", this.playlistInfo.SubItems[i].Url);
            }

            // The writer is closed even when writing throws.
            using (StreamWriter writer = new StreamWriter(this.saveFileDialog.FileName))
                this.WriteTextLine(writer, urls.ToString());

            urls.Length = 0;
            urls.Capacity = 0;
            urls = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void NotifySelectedUrl(object sender, EventArgs e)
        {
            foreach (DliItem item in this.GetSelectedVideoItems())
            {
                if (this.UrlSelected == null)
                {
                    continue;
                }

                this.UrlSelected.Invoke(item.Url);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveSelectedVideos(object sender, EventArgs e)
        {
            if (this.GetSelectedVideoItems().Count != 0)
            {
                foreach (DliItem selected in this.GetSelectedVideoItems())
                {
                    for (int i = 0; i < this.GetSelectedVideoItems().Count; i++)
                    {
                        if (this.IsSimplifiedPlaylist())
                        {
                            // In the simplified list, the row is the i-th selected one; a search
                            // can hide rows, so the item's position in SubItems can differ from it.
                            int index = this.playlistInfo.SubItems.IndexOf(this.GetSelectedVideoItems()[i]);
                            this.itemListView.Items.Remove(this.itemListView.SelectedItems[i]);
                            this.playlistInfo.SubItems.RemoveAt(index);
                        }
                        else
                        {
                            this.playlistInfo.SubItems.Remove(this.GetSelectedVideoItems()[i]);
                            this.playlistView.Items.Remove(this.GetSelectedVideoItems()[i], false);
                        }
                    }
                }
            }
            else
            {
                // FocusedItem is null when nothing in the simplified list has focus, which counts
                // as no focused row.
                int focused = this.IsSimplifiedPlaylist()
                    ? (this.itemListView.FocusedItem != null ? this.itemListView.FocusedItem.Index : -1)
                    : this.playlistView.FocusedIndex;

                if (focused != -1)
                {
                    if (this.IsSimplifiedPlaylist())
                    {
                        // The row's Tag holds its DliItem, so the model item is removed before the
                        // row. Reversing the order would read the Tag of the row that moved into
                        // this index.
                        this.playlistInfo.SubItems.Remove((DliItem)this.itemListView.Items[focused].Tag);
                        this.itemListView.Items.RemoveAt(focused);
                    }
                    else
                    {
                        // The item at the focused index is read and removed from SubItems before
                        // the view drops it, for the same reason as in the simplified branch.
                        this.playlistInfo.SubItems.Remove(this.playlistView.Items[focused]);
                        this.playlistView.Items.Remove(this.playlistView.Items[focused], false);
                    }
                }
            }

            this.UpdateVideosInfo();
            this.UpdateControls();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReloadVideoItems(object sender, EventArgs e)
        {
            if (this.playlistInfo.SubItems.Count == 0)
            {
                return;
            }

            this.playlistView.Items.Clear();
            this.itemListView.Items.Clear();
            this.UpdateControls();
            this.UpdateVideosInfo();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenSelectedFolder(object sender, EventArgs e)
        {
            if (this.GetSelectedVideoItems().Count == 0)
            {
                return;
            }

            this.OpenItemFolder(this.GetSelectedVideoItems()[0]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenItemFolder(DliItem item)
        {
            DliItemInfo itemInfo;
            if (!DownloadHelpers.DownloadHelper.TryGetItemInfo(item, out itemInfo))
            {
                return;
            }

            string file = itemInfo.OutputFileNameAfterConversion;

            if (!File.Exists(file))
            {
                file = itemInfo.OutputFileNameAfterDownloading;
            }

            if (File.Exists(file))
            {
                FileUtils.OpenContainingFolder(file);
                return;
            }

            string folder;

            if (Directory.Exists(itemInfo.OutputFolder))
            {
                folder = itemInfo.OutputFolder;
            }
            else if (Directory.Exists(file))
            {
                folder = file;
            }
            else
            {
                folder = ConfigReader.getString(Defs.PN.OutputFolder.ToString());
            }

            FileUtils.OpenDirectory(folder);
        }

        #endregion

        #region btn events

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnMenuClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Closing the menu sends the playlist view an Activated parent event.
            playlistView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnCheckAllBoxClick(object sender, EventArgs e)
        {
            // Sets every item's check state to match the check-all box.
            this.SetItemsChecked(this.checkAllBox.Checked, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnConfirmClick(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it with the OK result.
            this.DialogResult = DialogResult.OK;
        }

        #endregion

        #region ActiveListControl

        /// <summary>
        /// The preference is read on each access, so changing SimplifiedPlaylist switches the
        /// returned control without rebuilding the form.
        /// </summary>
        private Control ActiveListControl
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (ConfigReader.getBool(Main.PreferenceKeys.SimplifiedPlaylist.ToString()))
                {
                    return this.itemListView;
                }

                return this.playlistView;
            }
        }

        #endregion

        #region CanRetryCurrentItem

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CanRetryCurrentItem()
        {
            if (this.currentItem.State == DliItem.ItemState.Completed ||
                this.currentItem.State == DliItem.ItemState.Cancelled ||
                this.currentItem.State == DliItem.ItemState.Failed)
            {
                return false;
            }

            return !this.IsBusy(this.currentItem);
        }

        #endregion
    }
}
