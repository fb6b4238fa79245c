/*
 * Cancels, pauses, resumes and removes entries in the main download list, and fills in default
 * conversion tags. An item can sit in several collections at once (downloadView, downloadQueue,
 * downloadItems, historyItems, processingItems) and in the playlist, video and converter task
 * queues, so RemoveItem clears each of them. RemoveItems hides the view and calls RemoveItem with
 * isBatch true for every item, then updates selection, toolbar, system sleep and empty state once.
 * PauseItem and ResumeItem treat a null item as every item in the matching state.
 */
namespace FreeAllDownload {
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using System.Text;

	using AlnoZa.AppFx;
	using AlnoZa.Utils;
	using DownloadHelpers;

	using BrareniaMain = AlnoZa.AppFx.DvsMain;
	using LItemInfo = AlnoZa.Utils.DliItemInfo;
	using LConversionInfo = AlnoZa.Utils.ConversionInfo;

	public partial class Main : BrareniaMain {
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelActiveItems() {
			if (Log.IsDebugEnabled) {
				Log.Debug(StringTable.StringTable.GetString(12378));
			}

			// Copied into a separate list first because CancelItem may change
			// downloadView.Items, and changing a collection while enumerating it throws.
			IList<DliItem> items = new List<DliItem>();
			// Only Downloading, Paused, Converting and Processing items are cancelled; Opening and
			// finished items are left in place.
			foreach (DliItem itm in downloadView.Items) {
				if (itm.State == DliItem.ItemState.Downloading || itm.State == DliItem.ItemState.Paused || itm.State == DliItem.ItemState.Converting || itm.State == DliItem.ItemState.Processing) {
					items.Add(itm);
				}
			}

			foreach (DliItem itm in items) {
				CancelItem(itm, true);
			}

			// The playlist helper is stopped after the per-item cancels.
			GetPlaylistDownloadHelper().Stop();

			if (Log.IsDebugEnabled) {
				Log.Debug(StringTable.StringTable.GetString(12412));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResumeItem(DliItem item) {
			if (Log.IsDebugEnabled) {
				Log.Debug(StringTable.StringTable.GetString(12446));
			}

			LogItemMessage(StringTable.StringTable.GetString(12480), item);
			// Null resumes every Paused item; a given item that is not Paused is left unchanged,
			// but the menu states are still refreshed.
			if (item == null) {
				foreach (DliItem itm in downloadView.Items) {
					if (itm.State == DliItem.ItemState.Paused) {
						ResumeDownload(itm);
					}
				}
			}
			else if (item.State == DliItem.ItemState.Paused) {
				ResumeDownload(item);
			}

			UpdateMenuStates();

			if (Log.IsDebugEnabled) {
				Log.Debug(StringTable.StringTable.GetString(12496));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PauseItem(DliItem item) {
			if (Log.IsDebugEnabled) {
				Log.Debug(StringTable.StringTable.GetString(12530));
			}

			LogItemMessage(StringTable.StringTable.GetString(12562), item);
			// Null pauses every Downloading item; unlike ResumeItem, this also refreshes the
			// toolbar afterwards.
			if (item == null) {
				foreach (DliItem itm in downloadView.Items) {
					if (itm.State == DliItem.ItemState.Downloading) {
						PauseDownload(itm);
					}
				}
			}
			else if (item.State == DliItem.ItemState.Downloading) {
				PauseDownload(item);
			}

			UpdateMenuStates();
			RefreshToolbarState();

			if (Log.IsDebugEnabled) {
				Log.Debug(StringTable.StringTable.GetString(12576));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveItem(DliItem item, bool isBatch = false) {
			LogItemMessage(StringTable.StringTable.GetString(12608), item);

			// TryGetItemInfo overwrites this cast through its out parameter; that value later
			// supplies CheckedSubItems for multi-items.
			LItemInfo dliItemInfo = item.UserData as LItemInfo;
			// Parsing is stopped only for a playlist that is still Opening.
			if (DownloadHelper.TryGetItemInfo(item, out dliItemInfo) && item.Kind == DliItem.ItemKind.Playlist && item.State == DliItem.ItemState.Opening) {
				dlhpr.stopParsingPlaylist(null);
			}

			// The cover image is kept only when the SaveCover preference is set.
			if (!GetProvider().getBool(Main.PreferenceKeys.SaveCover.ToString())) {
				DeleteCoverImage(item);
			}

			ReleaseItem(item);

			// Batch calls skip per-item task removal here; RemoveItems with a null list clears all
			// helper and converter tasks itself.
			if (!isBatch) {
				if (!GetPlaylistDownloadHelper().IsFinished) {
					GetPlaylistDownloadHelper().RemoveTask(item, false);
				}

				if (!GetVideoDownloadHelper().IsFinished) {
					GetVideoDownloadHelper().RemoveTask(item, false);
				}

				if (!GetMediaConverter().isFinished) {
					// For a multi-item, each checked sub-item's UserData is removed from the
					// converter, which is then started again.
					if (item.IsMultiItem) {
						IList<object> itemsToRemove = new List<object>();

						foreach (DliItem subItem in dliItemInfo.CheckedSubItems) {
							itemsToRemove.Add(subItem.UserData);
						}

						GetMediaConverter().removeTasks(itemsToRemove);
						GetMediaConverter().start();
					}
					else {
						GetMediaConverter().removeTask(item.UserData);
					}
				}
			}

			if (item.State == DliItem.ItemState.Opening) {
				StopPlaylistParser(item);
			}

			downloadView.Items.Remove(item, isBatch);
			downloadView.Refresh(true);

			downloadQueue.Items.Remove(item);
			downloadQueue.CompletedItems.Remove(item);
			// The queue's last item becomes its final entry, or null when the queue is empty, and
			// is cleared below if the view no longer holds it.
			SetLastItem(downloadQueue, (downloadQueue.Items.Count == 0) ? null : downloadQueue.Items[downloadQueue.Items.Count - 1]);
			if (!downloadView.Items.Contains((DliItem)GetLastItem(downloadQueue))) {
				SetLastItem(downloadQueue, null);
			}

			downloadItems.Remove(item);
			historyItems.Remove(item);
			processingItems.Remove(item);

			// The converter is restarted only if the playlist helper has finished, the feature is
			// enabled, ConversionAfterDownload is on and tasks are queued.
			if (!GetPlaylistDownloadHelper().IsFinished) {
				return;
			}

			if (!IsFeatureEnabledForProgram()) {
				return;
			}

			if (!GetProvider().getBool(Main.PreferenceKeys.ConversionAfterDownload.ToString())) {
				return;
			}

			if (GetMediaConverter().isQueuedTasks()) {
				GetMediaConverter().start();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveItems(IList<DliItem> itemsToRemove) {
			Log.Debug(StringTable.StringTable.GetString(12624));

			// Null means remove every view item not still in downloadQueue, after clearing all
			// helper and converter tasks.
			if (itemsToRemove == null) {
				LogItemMessage(StringTable.StringTable.GetString(12658), null);
				if (!GetPlaylistDownloadHelper().IsFinished) {
					GetPlaylistDownloadHelper().RemoveAllTasks();
				}

				if (!GetVideoDownloadHelper().IsFinished) {
					GetVideoDownloadHelper().RemoveAllTasks();
				}

				if (!GetMediaConverter().isFinished) {
					GetMediaConverter().removeAllTasks();
				}

				itemsToRemove = new List<DliItem>();
				foreach (DliItem itm in downloadView.Items) {
					if (!downloadQueue.Items.Contains(itm)) {
						itemsToRemove.Add(itm);
					}
				}
			}

			if (itemsToRemove.Count == 0) {
				return;
			}

			// Records the view position of the last listed item so a neighbour can be reselected.
			// For example, with 6 items and the last listed at position 5, removing two leaves 4,
			// so index 5 is clamped to 3.
			int index = -1;
			if (itemsToRemove.Count > 1 || downloadView.SelectedItems.Contains(itemsToRemove[0])) {
				index = downloadView.Items.IndexOf(itemsToRemove[itemsToRemove.Count - 1]);
			}

			// The view stays hidden during the loop, so it redraws once rather than once per item.
			downloadView.ShowItems(false);
			foreach (DliItem item in itemsToRemove) {
				this.RemoveItem(item, true);
			}

			downloadView.ShowItems(true);
			downloadView.Refresh(true);
			// If the view has focus, the focused row is selected instead of the remembered index.
			if (downloadView.Focused && downloadView.FocusedIndex >= 0) {
				downloadView.SelectItem(downloadView.Items[downloadView.FocusedIndex]);
			}
			else {
				if (downloadView.Items.Count != 0 && index >= 0) {
					if (index >= downloadView.Items.Count) {
						index = downloadView.Items.Count - 1;
					}

					downloadView.SelectItem(downloadView.Items[index]);
				}
			}

			RefreshToolbarState();

			// Whether downloads are running is read from the pause button's visibility; if none
			// are, system sleep is allowed again.
			downloadsRunning = pauseButton.Visible;
			if (!downloadsRunning) {
				int sleepResult = AlnoZa.Utils.SysUtils.ActivateSystemSleep();
				Log.Debug(StringTable.StringTable.GetString(12674) + sleepResult);
			}

			this.UpdateEmptyState();

			this.UpdateItemStatus();

			// refreshTimer2 is enabled only once the list is empty.
			if (downloadView.Items.Count == 0) {
				refreshTimer2.Enabled = true;
			}

			GC.Collect();

			Log.Debug(StringTable.StringTable.GetString(12738));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTimerTick(object sender, EventArgs e) {
			// The firing timer is disabled first, so each enabling yields a single collection.
			SetTimerEnabled(sender as Timer, false);
			CollectGarbage();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveItemById(ulong itemId) {
			if (Log.IsDebugEnabled) {
				Log.Debug(StringTable.StringTable.GetString(12772));
			}

			// Only downloadView is changed here; the queue, the item lists and the helper tasks
			// are not touched.
			if (TryGetItemById(itemId, out DliItem proj)) {
				downloadView.Items.Remove(proj, false);
				UpdateEmptyState();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AssignConversionTags(DliItem item) {
			// Defaults are built only when the item has no ConvItem yet, so existing tags are
			// kept.
			if ((item.UserData as LItemInfo).ConvItem == null) {
				LConversionInfo lConvInfo = new LConversionInfo();
				lConvInfo.Comment = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.DefaultComment.ToString());
				// Year is the current year as text when that preference is set, otherwise empty;
				// Title follows the same pattern with the item title.
				lConvInfo.Year = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString()) ? GetCurrentTime().Year.ToString() : "";
				lConvInfo.Track = 1;
				lConvInfo.Title = GetProvider().getBool(Main.PreferenceKeys.UseYTTitle.ToString()) ? item.Title : "";
				lConvInfo.AttachPicture = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString());

				TagsFormStateData lState = new TagsFormStateData();
				ConversionItem lConvItem = new ConversionItem("", "", lConvInfo, null, lState);
				(item.UserData as LItemInfo).ConvItem = lConvItem;
			}
		}
	}
}
