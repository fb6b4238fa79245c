/*
 * Event handlers for the playlist form: checking and unchecking items, the per-row buttons,
 * sorting and search. Every check change goes through IsItemSelectable, which passes only items
 * whose info can be read and that are not running, paused, completed, failed or cancelled. For a
 * running or paused item it asks the user and sets the check itself. Bulk changes end by
 * refreshing the active list, then UpdateVideosInfo, then UpdateCheckAllBox. A single row check
 * goes through SetItemChecked and UpdateCheckState, which may start restartAction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;

using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist {

        private void OnViewActivated(object sender, EventArgs args)
        {
            this.playlistView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }

        private void OnSelectAllCheckChanged(object sender, EventArgs args)
        {
            // The checkbox's new state is applied to every item in playlistInfo.SubItems, not only
            // the selected rows.
            this.SetItemsChecked((sender as CheckBox).Checked, false);
        }

        private void InvertSelection(object sender, EventArgs args)
        {
            // Each selectable item's check is flipped. Items that IsItemSelectable rejects keep
            // whatever check it set on them.
            foreach (DliItem item in this.playlistInfo.SubItems)
            {
                if (!this.IsItemSelectable(item))
                    continue;

                item.Checked = !item.Checked;
            }

            this.RefreshControl(this.ActiveListControl);

            this.UpdateVideosInfo();

            this.UpdateCheckAllBox();
        }

        private void SelectAllItems(object sender, EventArgs args)
        {
            // This loop walks playlistView.Items, while the invert and bulk-check paths walk
            // playlistInfo.SubItems.
            foreach (DliItem item in this.playlistView.Items)
            {
                if (!this.IsItemSelectable(item))
                    continue;

                item.Checked = true;
            }

            this.RefreshControl(this.ActiveListControl);

            this.UpdateVideosInfo();

            this.UpdateCheckAllBox();
        }

        private void SetItemsChecked(bool isChecked, bool selectedOnly = false)
        {
            // ItemChecked is unhooked while items change and hooked back after the refresh, so
            // OnItemChecked does not react to this bulk change. Both steps test the same
            // IsControlShown condition, so one only happens with the other.
            if (this.IsControlShown(this.itemListView))
                this.itemListView.ItemChecked -= new ItemCheckedEventHandler(this.OnItemChecked);

            // When selectedOnly is true, only the highlighted rows from GetSelectedVideoItems are
            // changed, not the whole playlist.
            IList<DliItem> items = (!selectedOnly ?
                this.playlistInfo.SubItems :
                this.GetSelectedVideoItems());

            foreach (DliItem item in items)
            {
                if (this.IsItemSelectable(item))
                    item.Checked = isChecked;
            }

            this.RefreshControl(this.ActiveListControl);

            if (this.IsControlShown(this.itemListView))
                this.itemListView.ItemChecked += new ItemCheckedEventHandler(this.OnItemChecked);

            this.UpdateVideosInfo();
            this.UpdateCheckAllBox();
        }

        private void OnRowAction(object sender, Dl2View.RowActionEventArgs args)
        {   
            DliItemInfo info;
            string outputFilePath;

            switch (args.ActionType)
            {
                case ListItemActionType.PauseButtonClicked:
                    if (DownloadHelper.TryGetItemInfo(args.Item, out info))
                    {
                        // Pause goes through pauseAction with the item's id. Without that action
                        // the click does nothing.
                        if (this.pauseAction != null)
                            this.pauseAction(this.currentItem, info.Id);
                    }                    
                    break;

                case ListItemActionType.PlayButtonClicked:
                    if (DownloadHelper.TryGetItemInfo(args.Item, out info))
                    {
                        // The converted file is preferred. If it is not on disk, the file as
                        // downloaded is opened instead.
                        outputFilePath = info.OutputFileNameAfterConversion;
                        if (!this.FileExists(outputFilePath))
                            outputFilePath = info.OutputFileNameAfterDownloading;

                        this.OpenFile(outputFilePath);
                    }
                    break;

                case ListItemActionType.StartButtonClicked:
                    if (DownloadHelper.TryGetItemInfo(args.Item, out info))
                    {
                        this.startAction(this.currentItem, info.Id);
                    }
                    break;

                case ListItemActionType.LearnMoreButtonClicked:
                    // Learn-more passes the row item itself with 0, not the current item and an
                    // id.
                    if (this.learnMoreAction != null)
                        this.learnMoreAction(args.Item, 0);
                    break;

                case ListItemActionType.OutputFolderButtonClicked:
                    this.OpenItemFolder(args.Item);
                    break;

                case ListItemActionType.FormatButtonClicked:
                    this.ShowFormatMenu(args.Item);
                    break;

                case ListItemActionType.CheckClicked:
                    // Param carries the new check state as a boxed bool.
                    this.SetItemChecked(args.Item, (bool)args.Param);
                    this.UpdateCheckAllBox();
                    break;

                default:
                    break;
            }
        }

        private bool IsItemSelectable(DliItem item)
        {
            DliItemInfo info;
            bool isPaused;

            // An item without readable info is never selectable.
            if (!DownloadHelper.TryGetItemInfo(item, out info))
                return false;

            if (item.State == DliItem.ItemState.Downloading
            ||  item.State == DliItem.ItemState.Converting
            ||  item.State == DliItem.ItemState.Paused)
            {
                // The state is read before pauseAction runs, so the item is resumed below only if
                // it was running when asked, and a paused item stays paused.
                isPaused = item.State == DliItem.ItemState.Paused;

                if (!isPaused && this.pauseAction != null)
                    this.pauseAction(this.currentItem, info.Id);

                string question = string.Format(StringTable.StringTable.Get(39722),
                    this.GetUrlIsProcessingString(), this.GetStopProcessQuestion());

                // A yes unchecks the item and leaves it stopped. A no resumes it if it was running
                // and keeps it checked. Either way false is returned, so callers do not overwrite
                // the check just set.
                if (this.AskYesNo(this, question))
                {
                    item.Checked = false;
                    return false;
                }

                if (!isPaused && this.startAction != null)
                    this.startAction(this.currentItem, info.Id);

                item.Checked = true;
                return false;
            }

            // Finished items cannot be checked or unchecked by any path here.
            if (item.State == DliItem.ItemState.Completed
            ||  item.State == DliItem.ItemState.Failed
            ||  item.State == DliItem.ItemState.Cancelled)
                return false;

            return true;
        }

        private void SetItemChecked(DliItem item, bool _checked)
        {
            // A rejected item keeps its check, but UpdateCheckState still runs with the requested
            // value.
            if (this.IsItemSelectable(item))
            {
                item.Checked = _checked;

                // A newly checked Ready item takes on the current item's paused state while the
                // current item is busy. For example, with currentItem Paused the row becomes
                // Paused. With currentItem downloading it stays Ready.
                if (item.State == DliItem.ItemState.Ready
                &&  item.Checked
                &&  this.IsBusy(this.currentItem))
                {
                    item.State = (this.currentItem.State == DliItem.ItemState.Paused) ? 
                        DliItem.ItemState.Paused : DliItem.ItemState.Ready;
                }
            }

            // This runs on every row click, so the duration and restart check are refreshed even
            // when the item was not selectable.
            this.UpdateCheckState(_checked);
        }

        private void UpdateCheckState(bool _checked)
        {
            // The selected duration is cast to int, so any fraction is dropped.
            this.currentItem.Duration = (int)this.playlistInfo.SelectedVideosDuration;

            bool isSelected = false;
            bool isCompleted = false;

            // The loop stops once both flags are set. For example, with 100 items where the second
            // is checked and still to do and the third Completed, only three are visited.
            foreach (DliItem item in this.playlistInfo.SubItems)
            {
                // A checked item that is not Completed counts as still to do. A Completed item
                // counts as completed whether checked or not.
                if (item.Checked && item.State != DliItem.ItemState.Completed)
                    isSelected = true;
                else if (item.State == DliItem.ItemState.Completed)
                    isCompleted = true;

                if (isSelected && isCompleted)
                    break;
            }

            // Restart is offered only when no checked item is left to do, the last change was an
            // uncheck, and at least one item is Completed.
            if (!isSelected && !_checked && isCompleted)
            {
                if (this.restartAction != null)
                    this.restartAction(this.currentItem, 0);

                // The progress timer is stopped after restartAction, and also when restartAction
                // is null.
                this.EnableProgressTimer(false);
            }

            this.UpdateVideosInfo();
        }

        private void OnSelectAllMenu(object sender, EventArgs args)
        {
            this.SetItemsChecked(true, false);
        }

        private void OnDeselectAllMenu(object sender, EventArgs args)
        {
            this.SetItemsChecked(false, false);
        }

        private void OnSelectAllButton(object sender, EventArgs args)
        {
            this.SetItemsChecked(true, false);
        }

        private void OnDeselectAllButton(object sender, EventArgs args)
        {
            this.SetItemsChecked(false, false);
        }

        private void OnSearchTextChanged(object sender, EventArgs args)
        {
            // Locking on searchBox means only one UpdateSearchResults call runs at a time.
            lock (this.searchBox)
            {
                this.UpdateSearchResults();
            }
        }

        private void OnSearchKeyPress(object sender, KeyPressEventArgs args)
        {
            // Backspace typed in the list moves focus to the search box.
            if (args.KeyChar == '\b')
                this.FocusControl(this.searchBox);
        }

        private void OnSortById(object sender, EventArgs args)
        {
            // Each sort handler passes its sort key straight to SortVideos.
            this.SortVideos(MediaFormatHelper.SortType.ById);
        }

        private void OnSortByTitle(object sender, EventArgs args)
        {
            this.SortVideos(MediaFormatHelper.SortType.ByTitle);
        }
        
        private void OnSortByDuration(object sender, EventArgs args)
        {
            this.SortVideos(MediaFormatHelper.SortType.ByDuration);
        }
        
        private void OnSortBySize(object sender, EventArgs args)
        {
            this.SortVideos(MediaFormatHelper.SortType.BySize);
        }

        private void OnSortByUploadDate(object sender, EventArgs args)
        {
            this.SortVideos(MediaFormatHelper.SortType.ByUploadDate);
        }

        private void OnSelectSelectedItems(object sender, EventArgs args)
        {
            // The select/deselect-selected handlers act only on the highlighted rows. The other
            // menu and button handlers act on the whole playlist.
            this.SetItemsChecked(true, true);
        }

        private void OnDeselectSelectedItems(object sender, EventArgs args)
        {
            this.SetItemsChecked(false, true);
        }

        private bool HasFailedItems()
        {
            // Returns on the first Failed item. An empty playlist gives false.
            foreach (DliItem item in this.playlistInfo.SubItems)
                if (item.State == DliItem.ItemState.Failed)
                    return true;

            return false;
        }

    }
}
