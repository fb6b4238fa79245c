/*
 * Drives the state of download list items through enqueueing, pausing, resuming and requeueing,
 * for whole items and for single sub-items of multi-items. Enqueueing first checks free space on
 * the output drive. On success, EnqueueSubItems marks the item and its ready checked children
 * Enqueued before QueueDownload runs. Pausing and resuming set the target's State first, then call
 * the video download helper. Pausing updates child states only when the helper returns 0, while
 * resuming always requeues. All these methods change the State fields of the shared items, and
 * enqueueing also appends to downloadItems.
 */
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
            // node stays null unless a specific item was given and its info was found, which later
            // picks whose output folder is measured.
            DliItemInfo node = null;
            ulong freeSpace;
            totalSize = 0uL;
            if (newItem != null)
            {
                if (!DownloadHelper.TryGetItemInfo(newItem, out node))
                {
                    // An item without info counts as fitting, and totalSize is reported as 0.
                    return true;
                }
                totalSize = node.SelectedVideosSize;
            }
            else
            {
                foreach (DliItem item in downloadView.Items)
                {
                    // Finished, failed and cancelled items need no more room, so only the rest are
                    // summed. For example, pending items of 2 GB and 3 GB give 5 GB.
                    if ((item.State == DliItem.ItemState.Completed) || (item.State == DliItem.ItemState.Failed) || (item.State == DliItem.ItemState.Cancelled))
                    {
                        continue;
                    }
                    DliItemInfo itemInfo;
                    if (DownloadHelper.TryGetItemInfo(item, out itemInfo))
                    {
                        totalSize += itemInfo.SelectedVideosSize;
                    }
                }
            }
            // A single item is measured on its own output folder; the all-items case uses the
            // configured folder.
            if (node != null)
            {
                freeSpace = FileUtils.GetFreeSpaceOnDriveEx(node.OutputFolder);
            }
            else
            {
                freeSpace = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
            }
            if (freeSpace == 0)
            {
                // Fall back to the default output folder
                GetProvider().set(Defs.PN.OutputFolder.ToString(), defaultOutputFolder);
                // This call also overwrites the provider's OutputFolder value, so later calls see
                // the default folder as well.
                freeSpace = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
            }
            // The comparison is strict: 500 bytes free against 500 bytes needed returns false.
            return freeSpace > totalSize;
        }

        /// <summary>
        /// Returns true for every node; the node is not inspected.
        /// </summary>
        private bool IsInfoAccepted(DliItemInfo node)
        {
            return true;
        }

        private void EnqueueItem(DliItem item)
        {
            ulong totalSize;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(17086));
            }
            // On failure the message shows the needed size and the root of the output path. Output
            // files are then cleaned up, and the item is never added to downloadItems.
            if (!CheckOutputFolderSpace(item, out totalSize))
            {
                ShowMessageWithCaption(FormatWithTwoValues(ReplaceText(GetNotEnoughSpaceText(), StringTable.StringTable.Get(17120), StringTable.StringTable.Get(17128)), FormatFileSize(totalSize, false), GetPathRoot(getOutputFolder())),
                    GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CleanupOutputFiles(null);
                return;
            }
            // Only items that are PreReady or Ready are queued; a Paused item is resumed, and items
            // in any other state are only added to the list.
            if ((item.State == DliItem.ItemState.PreReady) || (item.State == DliItem.ItemState.Ready))
            {
                EnqueueSubItems(item);
                QueueDownload(item, false);
            }
            else if (item.State == DliItem.ItemState.Paused)
            {
                ResumeItem(item);
            }
            // Every item that passes the space check is added here, whatever its state.
            downloadItems.Add(item);
            ApplyDownloadProgress(item);
        }

        private void EnqueueSubItems(DliItem item)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(17134));
            }
            // The parent is set to Enqueued unconditionally. Only checked children that are Ready
            // follow, so paused or finished children keep their state.
            item.State = DliItem.ItemState.Enqueued;
            // Change all checked sub items state to enqueued
            if (item.IsMultiItem && DownloadHelper.TryGetItemInfo(item, out node) && node.SubItems != null)
            {
                foreach (DliItem child in node.CheckedSubItems)
                {
                    if (child.State == DliItem.ItemState.Ready)
                    {
                        child.State = DliItem.ItemState.Enqueued;
                    }
                }
            }
        }

        /// <summary>
        /// The helper's result decides whether sub-items are touched. With a nonzero result, no
        /// state is changed here.
        /// </summary>
        private void PauseDownload(DliItem item)
        {
            int result;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(17194));
            }
            result = GetVideoDownloadHelper().PauseItem(item);
            if (result == 0)
            {
                PauseSubItems(item);
            }
        }

        private void UpdateDownloadState(DliItem item, ulong itemId)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(17246));
            }
            // A nonzero itemId on a multi-item targets one sub-item only. The method returns even
            // when that sub-item is not found or is not Downloading, so the parent is then left
            // unchanged.
            if ((itemId > 0) && DownloadHelper.TryGetItemInfo(item, out node) && item.IsMultiItem)
            {
                DliItem subItem;
                if (DownloadHelper.TryFindItemById(itemId, node.SubItems, out subItem) && (subItem.State == DliItem.ItemState.Downloading))
                {
                    subItem.State = DliItem.ItemState.Paused;
                    PauseDownload(subItem);
                }
                return;
            }
            if (item.State == DliItem.ItemState.Downloading)
            {
                // State is set to Paused before the helper call. PauseSubItems therefore keeps the
                // parent's Paused state and only adjusts its children.
                item.State = DliItem.ItemState.Paused;
                PauseDownload(item);
            }
        }

        private void PauseSubItems(DliItem item)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(17312));
            }
            // Only active states become Paused, so a Ready or Completed item is not turned into a
            // paused one.
            if ((item.State == DliItem.ItemState.Downloading) || (item.State == DliItem.ItemState.Processing) || (item.State == DliItem.ItemState.Enqueued))
            {
                item.State = DliItem.ItemState.Paused;
            }
            // Any kind other than File is treated as having sub-items, which is a different test
            // from IsMultiItem.
            if ((item.Kind != DliItem.ItemKind.File) && DownloadHelper.TryGetItemInfo(item, out node) && (node.SubItems != null))
            {
                foreach (DliItem child in node.CheckedSubItems)
                {
                    if (child.State == DliItem.ItemState.Downloading)
                    {
                        child.State = DliItem.ItemState.Paused;
                    }
                    else if (child.State == DliItem.ItemState.Enqueued)
                    {
                        // Set actual state to Ready if item was still queued
                        child.State = DliItem.ItemState.Ready;
                    }
                }
            }
        }

        private void ResumeDownload(DliItem item)
        {
            int result;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(17366));
            }
            // RequeueItem runs whatever the helper returned. A nonzero result is only logged, with
            // the code appended.
            result = GetVideoDownloadHelper().ResumeItem(item);
            RequeueItem(item);
            if (result != 0)
            {
                Log.Debug((string)ConcatText(StringTable.StringTable.Get(17420), result));
            }
        }

        private void ResumeDownloadState(DliItem item, ulong itemId)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(17470));
            }
            // This mirrors UpdateDownloadState: a nonzero itemId on a multi-item resumes only that
            // sub-item, and only if it is Paused.
            if ((itemId > 0) && DownloadHelper.TryGetItemInfo(item, out node) && item.IsMultiItem)
            {
                DliItem subItem;
                if (DownloadHelper.TryFindItemById(itemId, node.SubItems, out subItem) && (subItem.State == DliItem.ItemState.Paused))
                {
                    subItem.State = DliItem.ItemState.Downloading;
                    ResumeDownload(subItem);
                }
                return;
            }
            if (item.State == DliItem.ItemState.Paused)
            {
                // Because State is already Downloading here, RequeueItem leaves a File item as it
                // is and moves a container to Processing.
                item.State = DliItem.ItemState.Downloading;
                ResumeDownload(item);
            }
        }

        private void RequeueItem(DliItem item)
        {
            DliItemInfo node;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(17538));
            }
            // For a File, a Paused item goes to Downloading and a Ready item goes to Enqueued. Any
            // other state is left unchanged.
            if (item.Kind == DliItem.ItemKind.File)
            {
                if (item.State == DliItem.ItemState.Paused)
                {
                    item.State = DliItem.ItemState.Downloading;
                }
                else if (item.State == DliItem.ItemState.Ready)
                {
                    item.State = DliItem.ItemState.Enqueued;
                }
                return;
            }
            // A container is marked Processing regardless of its prior state. Its checked children
            // then follow the same rules as a single file.
            item.State = DliItem.ItemState.Processing;
            if (DownloadHelper.TryGetItemInfo(item, out node) && (node.SubItems != null))
            {
                foreach (DliItem child in node.CheckedSubItems)
                {
                    if (child.State == DliItem.ItemState.Paused)
                    {
                        child.State = DliItem.ItemState.Downloading;
                    }
                    else if (child.State == DliItem.ItemState.Ready)
                    {
                        child.State = DliItem.ItemState.Enqueued;
                    }
                }
            }
        }
    }
}
