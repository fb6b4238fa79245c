using DownloadHelpers;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using System.Windows.Forms;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Checks if there's enough room on output folder drive for the given download item,
        /// or for all pending download items when no item is given
        /// </summary>
        /// <param name="newItem">Download item to be checked, or null to check all items</param>
        /// <param name="totalSize">Total download size of the checked items</param>
        /// <returns>True if enough room or size unknown, false otherwise</returns>
        private bool CheckOutputFolderSpace(DliItem newItem, out ulong totalSize)
        {
            DliItemInfo node = null;
            ulong num;
            totalSize = 0uL;
            if (newItem != null)
            {
                // Without item info the size can't be known, so the download is allowed to go
                // ahead.
                if (!DownloadHelper.TryGetItemInfo(newItem, out node))
                {
                    return true;
                }
                totalSize = node.SelectedVideosSize;
            }
            else
            {
                foreach (DliItem item in downloadView.Items)
                {
                    // Finished, failed and cancelled items need no more space, so only pending and
                    // active items add to the total.
                    if ((item.State == DliItem.ItemState.Completed) || (item.State == DliItem.ItemState.Failed) || (item.State == DliItem.ItemState.Cancelled))
                    {
                        continue;
                    }
                    DliItemInfo info2;
                    // Items whose info can't be read add nothing, so the total may be lower than
                    // the real need.
                    if (DownloadHelper.TryGetItemInfo(item, out info2))
                    {
                        totalSize += info2.SelectedVideosSize;
                    }
                }
            }
            // node is set only when a single item was checked, so its own output folder is used;
            // when all items are checked the current output folder setting is used.
            if (node != null)
            {
                num = FileUtils.GetFreeSpaceOnDriveEx(node.OutputFolder);
            }
            else
            {
                num = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
            }
            // A result of 0 is treated as an unreadable drive rather than a full one; the output
            // folder setting is reset to the default and the space is read again from there.
            if (num == 0)
            {
                // Fall back to the default output folder
                GetProvider().set(Defs.PN.OutputFolder.ToString(), defaultOutputFolder);
                num = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
            }
            // The check is strict, so free space exactly equal to the total counts as not enough.
            // A total of 0 (size unknown) passes whenever the drive reports any free space.
            return num > totalSize;
        }

        private bool IsInfoAccepted(DliItemInfo node)
        {
            return true;
        }

        private void EnqueueItem(DliItem e)
        {
            ulong num2;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Rxx9ut6beS(17086));
            }
            // Space is checked before any state changes, so a rejected item is neither queued nor
            // added to downloadItems.
            if (!CheckOutputFolderSpace(e, out num2))
            {
                ShowMessageWithCaption(FormatWithTwoValues(ReplaceText(GetNotEnoughSpaceText(), StringTable.StringTable.Rxx9ut6beS(17120), StringTable.StringTable.Rxx9ut6beS(17128)), FormatFileSize(num2, false), GetPathRoot(getOutputFolder())),
                    GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CleanupOutputFiles(null);
                return;
            }
            // Only items that are PreReady or Ready are queued; a Paused item is resumed, and items
            // in any other state are only added to the list.
            if ((e.State == DliItem.ItemState.PreReady) || (e.State == DliItem.ItemState.Ready))
            {
                EnqueueSubItems(e);
                QueueDownload(e, false);
            }
            else if (e.State == DliItem.ItemState.Paused)
            {
                ResumeItem(e);
            }
            // Every item that passes the space check is added here, whatever its state.
            downloadItems.Add(e);
            ApplyDownloadProgress(e);
        }

        private void EnqueueSubItems(DliItem e)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Rxx9ut6beS(17134));
            }
            // The parent is marked Enqueued even when it has no sub items or its info can't be
            // read.
            e.State = DliItem.ItemState.Enqueued;
            // Change all checked sub items state to enqueued
            if (e.IsMultiItem && DownloadHelper.TryGetItemInfo(e, out node) && node.SubItems != null)
            {
                foreach (DliItem child in node.CheckedSubItems)
                {
                    // Only checked sub items that are Ready move to Enqueued; sub items in other
                    // states stay as they are.
                    if (child.State == DliItem.ItemState.Ready)
                    {
                        child.State = DliItem.ItemState.Enqueued;
                    }
                }
            }
        }

        private void PauseDownload(DliItem e)
        {
            int num2;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Rxx9ut6beS(17194));
            }
            num2 = GetVideoDownloadHelper().PauseItem(e);
            // Sub item states change only when PauseItem returns 0; any other result leaves them
            // as they were.
            if (num2 == 0)
            {
                PauseSubItems(e);
            }
        }

        private void UpdateDownloadState(DliItem e, ulong itemId)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Rxx9ut6beS(17246));
            }
            // An itemId of 0 means the whole item. A nonzero id pauses only the matching sub item
            // of a multi item, and the item itself is left alone even when no sub item matches.
            if ((itemId > 0) && DownloadHelper.TryGetItemInfo(e, out node) && e.IsMultiItem)
            {
                DliItem subItem;
                if (DownloadHelper.TryFindItemById(itemId, node.SubItems, out subItem) && (subItem.State == DliItem.ItemState.Downloading))
                {
                    subItem.State = DliItem.ItemState.Paused;
                    PauseDownload(subItem);
                }
                return;
            }
            if (e.State == DliItem.ItemState.Downloading)
            {
                e.State = DliItem.ItemState.Paused;
                PauseDownload(e);
            }
        }

        private void PauseSubItems(DliItem e)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Rxx9ut6beS(17312));
            }
            if ((e.State == DliItem.ItemState.Downloading) || (e.State == DliItem.ItemState.Processing) || (e.State == DliItem.ItemState.Enqueued))
            {
                e.State = DliItem.ItemState.Paused;
            }
            if ((e.Kind != DliItem.ItemKind.File) && DownloadHelper.TryGetItemInfo(e, out node) && (node.SubItems != null))
            {
                foreach (DliItem node2 in node.CheckedSubItems)
                {
                    if (node2.State == DliItem.ItemState.Downloading)
                    {
                        node2.State = DliItem.ItemState.Paused;
                    }
                    else if (node2.State == DliItem.ItemState.Enqueued)
                    {
                        // Set actual state to Ready if item was still queued
                        node2.State = DliItem.ItemState.Ready;
                    }
                }
            }
        }

        private void ResumeDownload(DliItem e)
        {
            int num;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Rxx9ut6beS(17366));
            }
            // RequeueItem runs whatever ResumeItem returns; a nonzero result is only logged.
            num = GetVideoDownloadHelper().ResumeItem(e);
            RequeueItem(e);
            if (num != 0)
            {
                Log.Debug((string)ConcatText(StringTable.StringTable.Rxx9ut6beS(17420), num));
            }
        }

        private void ResumeDownloadState(DliItem e, ulong itemId)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Rxx9ut6beS(17470));
            }
            // Same rule as in UpdateDownloadState: a nonzero itemId resumes only a matching Paused
            // sub item.
            if ((itemId > 0) && DownloadHelper.TryGetItemInfo(e, out node) && e.IsMultiItem)
            {
                DliItem subItem;
                if (DownloadHelper.TryFindItemById(itemId, node.SubItems, out subItem) && (subItem.State == DliItem.ItemState.Paused))
                {
                    subItem.State = DliItem.ItemState.Downloading;
                    ResumeDownload(subItem);
                }
                return;
            }
            if (e.State == DliItem.ItemState.Paused)
            {
                e.State = DliItem.ItemState.Downloading;
                ResumeDownload(e);
            }
        }

        private void RequeueItem(DliItem e)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Rxx9ut6beS(17538));
            }
            if (e.Kind == DliItem.ItemKind.File)
            {
                if (e.State == DliItem.ItemState.Paused)
                {
                    e.State = DliItem.ItemState.Downloading;
                }
                else if (e.State == DliItem.ItemState.Ready)
                {
                    e.State = DliItem.ItemState.Enqueued;
                }
                return;
            }
            // A container item is always set to Processing, whatever its previous state.
            e.State = DliItem.ItemState.Processing;
            if (DownloadHelper.TryGetItemInfo(e, out node) && (node.SubItems != null))
            {
                foreach (DliItem node2 in node.CheckedSubItems)
                {
                    // Sub items paused mid-download go back to Downloading, and those that never
                    // started go to Enqueued, matching the states PauseSubItems set.
                    if (node2.State == DliItem.ItemState.Paused)
                    {
                        node2.State = DliItem.ItemState.Downloading;
                    }
                    else if (node2.State == DliItem.ItemState.Ready)
                    {
                        node2.State = DliItem.ItemState.Enqueued;
                    }
                }
            }
        }
    }
}
