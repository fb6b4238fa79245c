/*
 * Handles the playlist dialog and the item actions and menu commands of the main window. One
 * playlist form is built on demand and cached in playlistForm, with its events wired to the
 * handlers below. ShowPlaylistDialog shows that form modally and copies the user's choices back
 * into the item's duration and video counts. It then disposes the form and clears the field, so
 * the next request builds a new form. Tag editing opens only when every item has completed;
 * confirmed tags are applied on a separate thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using System.Threading;

using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.DialogForms;
using AlnoZa.VideoUtils;

using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region Menu Item processing

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IPlaylist EnsurePlaylistForm()
        {
            // Returning the cached form keeps each event handler subscribed only once per form
            // instance.
            if (playlistForm != null)
            {
                return playlistForm;
            }

            playlistForm = new PlaylistForm(GetProvider());
            // The form's Blind flag comes from the non-visual access support preference.
            playlistForm.Blind = GetProvider().getBool(PreferenceKeys.NonVisualAccessSupport.ToString());
            playlistForm.Icon = this.Icon;
            playlistForm.RedownloadActionClick += new VoidStringDelegate(OnRedownloadActionClick);
            playlistForm.CancelActionClick += new TaskActionClickDelegate(OnCancelActionClick);
            playlistForm.LearnMoreActionClick += new TaskActionClickDelegate(OnLearnMoreActionClick);
            playlistForm.TagsButtonClick += new TagsClickDelegate(OnTagsClick);
            playlistForm.showAllFormatsClick += new TaskActionClickDelegate(OnShowAllFormatsClick);
            playlistForm.setDefaultFormatClick += new VoidDelegate(OnSetDefaultFormat);

            return playlistForm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetDefaultFormat()
        {
            ApplySelectedPreset();
            CollectDownloadableItems();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowAllFormatsClick(DliItem info, ulong id)
        {
            DliItem item = null;

            // Only multi-item entries are searched, so a single item leaves item null and nothing
            // is queued.
            if (info.IsMultiItem)
            {
                foreach (var subItem in (info.UserData as DliItemInfo).SubItems)
                {
                    // The first sub-item whose info Id equals the clicked id wins; for example, id
                    // 7 picks the sub-item whose Id is 7.
                    if ((subItem.UserData as DliItemInfo).Id == id)
                    {
                        item = subItem;
                        break;
                    }
                }
            }

            if (item != null)
            {
                // Re-queues the chosen sub-item in ReDetect mode with any DVD language.
                GetVideoDownloadHelper().AddTask(item, VideoDownloadHelper.Mode.ReDetect, DvdLang.Any);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTagsClick(IList<DliItem> items)
        {
            // Check if tags can be set for items
            bool isDone = true;
            // One unfinished item is enough to block tagging, while an empty list leaves isDone
            // true and the form still opens.
            foreach (DliItem item in items){
                if (item.State != DliItem.ItemState.Completed){
                    isDone = false;
                    break;
                }
            }
            if (!isDone){
                MessageBox.Show(CommonData.BeAbleSetTagsAfterDownloadComplete, CommonData.Information, MessageBoxButtons.OK);
                return;
            }
            
            // Extract information from items and store it in conv list
            TagsFormStateData prevData;
            // prevData carries tag state gathered from the items so the form can start from it.
            var convList = CollectConversions(items, out prevData);
            // Show Tags Form
			TagsFormStateData tagForm;
            TagsForm tagsForm = GetTagsForm();
            // Conversion infos are applied and the thread is started only when ShowModal returns
            // true; otherwise the items are left unchanged.
            if (tagsForm.ShowModal(this, convList, out tagForm, prevData, true)){
            	ApplyConversionInfos(convList, tagForm);
				
				// Set Tags for items
				Thread thread = new Thread(new ParameterizedThreadStart(ProcessItemsInBackground));
				// The thread gets the same items list, and this handler returns without waiting
				// for it to finish.
				thread.Start(items);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPlaylistDialog(DliItem info)
        {
            if (EnsurePlaylistForm().ShowDialog(info, GetProvider().getString(Defs.PN.OutputFolder.ToString()), qualityPresets.Presets, GetSelectedPreset()) == DialogResult.OK)
            {
                DliItemInfo idata;
                if (!DownloadHelper.TryGetItemInfo(info, out idata)) return;

                // The selected videos' duration is cast to int before it is stored on the item.
                info.Duration = (int)idata.SelectedVideosDuration;

                if (idata.SubItems == null) return;

                // A null checked list counts as zero; with 3 of 10 sub-items checked,
                // CheckedVideoCount is 3 and VideoCount is 10.
                int checkedSubItemsCount = idata.CheckedSubItems != null ? idata.CheckedSubItems.Count : 0;
                info.CheckedVideoCount = checkedSubItemsCount;
                info.VideoCount = idata.SubItems.Count;
                RefreshToolbarState();
            }

            // Disposing and clearing the field makes EnsurePlaylistForm build and wire a new form
            // next time.
            playlistForm.Dispose();
            playlistForm = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowItemContextMenu(DliItem item)
        {
            DliItemInfo info;
            if (!DownloadHelper.TryGetItemInfo(item, out info)) return;

            // The menu opens only when the item has stream definitions and at least one stream.
            if (info.StreamDefs == null) return;

            if (GetStreamCount(info.StreamDefs) == 0) return;

            BuildStreamMenu(info);
            // The menu is placed at the row's special point in the download view.
            contextMenu.Show(downloadView.GetRowSpecialPoint(item));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLearnMoreActionClick(DliItem item, ulong id)
        {
            HandleDownloadError(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCancelActionClick(DliItem item, ulong id)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Cancel action clicked, id: " + id);
            }

            // The item's cancel is requested with false as its second argument.
            CancelItem(item, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRedownloadActionClick(string url)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Redownload action clicked");
            }

            // The URL is queued again with the flag pattern false, true, false, false, false.
            AddUrlsToQueue(url, false, true, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckForUpdates(object sender, EventArgs e)
        {
            updateChecker.checkForUpdate(true, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReloadPlaylistState()
        {
            ClearDownloadHistory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSelectedItemConversion()
        {
            // When the playlist form exists as a window, the first selected video in it is used;
            // otherwise the first selected row of the download view is used. Either list must have
            // at least one selection.
            ConversionItem convItem
                = (EnsurePlaylistForm() as PlaylistForm).Created
                ? ((EnsurePlaylistForm() as PlaylistForm).GetSelectedVideoItems()[0].UserData as DliItemInfo).ConvItem
                : (downloadView.SelectedItems[0].UserData as DliItemInfo).ConvItem;

            StartTagAnalysis(convItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPremiumMembershipClick()
        {
            LaunchPremiumMembershipOffer();
        }

        #endregion // Menu Item processing
    }
}
