/*
 * Routes row actions from the download list to the form's handlers, and implements the Download
 * all, Paste and Stop commands and the stream-format context menu. OnRowAction switches on the
 * action type. It then either returns, opens output or the browser, shows the playlist dialog or
 * format menu, or starts, pauses, stops or removes the clicked item. BuildStreamMenu stores the
 * item info in contextMenu.Tag and each stream in its menu item's Tag. OnStreamMenuItemClick reads
 * both back and hands the stream id to UpdateItemStreamInfo. OnDownloadAllClick sets
 * autoDownloadPending and OnStopClick clears it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DownloadHelpers;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using static AlnoZa.dlhpr_extern;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using Microsoft.Win32;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Actions that need no response here return at once. The rest act on e.Item, which is
		/// null-checked only for the remove button.
		/// </summary>
		private void OnRowAction(object sender, Dl2View.RowActionEventArgs e)
		{
			// The IsTraceEnabled guard skips building the concatenated message when tracing is
			// off.
			if (DvsMain.Log.IsTraceEnabled)
			{
				DvsMain.Log.Trace(string.Concat(StringTable.StringTable.GetString(13810), e.ActionType.ToString()));
			}
			switch (e.ActionType)
			{
			case ListItemActionType.Click:
			case ListItemActionType.ComboIndexChanged:
			case ListItemActionType.SelectedStateChanged:
			case ListItemActionType.MouseRightButtonClicked:
			case ListItemActionType.CheckClicked:
				return;
			case ListItemActionType.DoubleClick:
				// A failed item's double click takes the same error path as the Learn More button,
				// before any multi-item check.
				if (e.Item.State == DliItem.ItemState.Failed)
				{
					this.HandleDownloadError(e.Item);
					return;
				}
				// A multi-item that is still opening falls through so a completed state can still
				// open its output; otherwise its playlist dialog is shown.
				if (e.Item.IsMultiItem && e.Item.State != DliItem.ItemState.Opening)
				{
					this.ShowPlaylistDialog(e.Item);
					return;
				}
				if (e.Item.State == DliItem.ItemState.Completed)
				{
					this.OnOpenOutputClick(sender, null);
				}
				return;
			case ListItemActionType.DoubleClickCtrl:
				{
					string url = e.Item.Url;
					// An empty URL does nothing. A nonzero result from OpenUrlInBrowser is logged
					// as an error together with the URL.
					if (!string.IsNullOrEmpty(url) && NetUtils.OpenUrlInBrowser(url) != 0)
					{
						DvsMain.Log.Error(string.Concat(StringTable.StringTable.GetString(13856), url, StringTable.StringTable.GetString(13898)));
					}
					return;
				}
			case ListItemActionType.TitleChanged:
				if (e.Item.IsMultiItem)
				{
					// A title change on a multi-item re-runs PrepareItemFolder with the current
					// output folder; single items are left alone.
					this.PrepareItemFolder(e.Item, this.getOutputFolder());
				}
				return;
			case ListItemActionType.FormatButtonClicked:
				if (e.Item.IsMultiItem)
				{
					this.ShowPlaylistDialog(e.Item);
					return;
				}
				DliItemInfo dliItemInfo;
				// The format menu appears only when item info exists, it has more than one stream,
				// and at least one stream has a known video format. Otherwise the view is only
				// told that its parent was activated.
				if (DownloadHelper.TryGetItemInfo(e.Item, out dliItemInfo) && dliItemInfo.StreamDefs != null && dliItemInfo.StreamDefs.Count > 1)
				{
					// Seeding with the first stream and AND-ing over every stream (the first again
					// included) leaves true only if all are unknown. Example: formats [Unknown,
					// MP4] give true, then true, then false, so the menu shows.
					bool allFormatsUnknown = dliItemInfo.StreamDefs[0].VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
					foreach (VssHelpers.StreamDef streamDef in dliItemInfo.StreamDefs)
					{
						allFormatsUnknown &= (streamDef.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN);
					}
					if (!allFormatsUnknown)
					{
						this.ShowItemContextMenu(e.Item);
						return;
					}
				}
				this.downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
				return;
			case ListItemActionType.PlayButtonClicked:
				{
					if (e.Item.IsMultiItem)
					{
						return;
					}
					// The converted output is preferred. If that file does not exist, the
					// downloaded file is opened instead through Process.Start.
					string fileName = (e.Item.UserData as DliItemInfo).OutputFileNameAfterConversion;
					if (!File.Exists(fileName))
					{
						fileName = (e.Item.UserData as DliItemInfo).OutputFileNameAfterDownloading;
					}
					Process.Start(fileName);
					return;
				}
			case ListItemActionType.StartButtonClicked:
				// For this program the start button runs the whole Download command while the pause
				// button is hidden, instead of processing only the clicked item.
				if (Programs.GetProgramID(base.Id) == Programs.ID.FreeYouTubeToDVDConverter && !this.pauseButton.Visible)
				{
					this.OnDownloadAllClick(sender, null);
					return;
				}
				this.getBannerParamsAndShowBannerInThread(100);
				this.StartDownloads(e.Item);
				return;
			case ListItemActionType.StopButtonClicked:
				// Stopping one row only cleans up that item's output. Unlike OnStopClick, it
				// neither clears autoDownloadPending nor resets progress.
				this.CleanupOutputFiles(e.Item);
				return;
			case ListItemActionType.PauseButtonClicked:
				this.PauseItem(e.Item);
				return;
			case ListItemActionType.RemoveButtonClicked:
				if (e.Item != null)
				{
					// Toolbar and empty-state display are refreshed after removal so they match
					// the shorter list.
					this.RemoveItem(e.Item, false);
					this.RefreshToolbarState();
					this.UpdateEmptyState();
				}
				return;
			case ListItemActionType.OutputFolderButtonClicked:
				this.OpenOutputFolder(this, EventArgs.Empty);
				return;
			case ListItemActionType.CancelOpeningClick:
				{
					// Only a Yes answer stops the parser; No leaves the opening running.
					DialogResult dialogResult = MessageBoxEx.Show(this, StringTable.StringTable.GetString(13926), this.GetInformationText(), MessageBoxButtons.YesNo);
					if (dialogResult == DialogResult.Yes)
					{
						this.StopPlaylistParser(e.Item);
					}
					return;
				}
			case ListItemActionType.LearnMoreButtonClicked:
				this.HandleDownloadError(e.Item);
				return;
			default:
				return;
			}
		}

		private void StopPlaylistParser(DliItem dliItem)
		{
			// Only playlist items reach the shared playlistParser field, which is not looked up
			// per item. Exceptions from Stop are caught and not rethrown.
			if (dliItem.Kind == DliItem.ItemKind.Playlist && this.playlistParser != null)
			{
				try
				{
					this.playlistParser.Stop();
				}
				catch (Exception ex)
				{
					ex.ToString();
				}
			}
		}

		/// <summary>
		/// Clears and refills the shared menu: one entry per stream, then a separator, the quality
		/// item, another separator and the open-folder item. Labels use the best audio stream's
		/// size, or 0 when there is none.
		/// </summary>
		private void BuildStreamMenu(DliItemInfo itemInfo)
		{
			this.contextMenu.Items.Clear();
			// The Tag lets OnStreamMenuItemClick know which item the chosen stream belongs to.
			this.contextMenu.Tag = itemInfo;
			ulong audioSize = 0UL;
			if (itemInfo.GetBestAudioStream() != null)
			{
				audioSize = itemInfo.GetBestAudioStream().Size;
			}
			foreach (VssHelpers.StreamDef streamDef in itemInfo.StreamDefs)
			{
				// Comparing with GetSelectedFormat puts a check mark on the currently selected
				// stream.
				bool isSelected = streamDef.Equals(itemInfo.GetSelectedFormat());
				ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(VssHelpers.StreamDefToLongString(streamDef, audioSize));
				toolStripMenuItem.Click += this.OnStreamMenuItemClick;
				toolStripMenuItem.Tag = streamDef;
				toolStripMenuItem.Checked = isSelected;
				this.contextMenu.Items.Add(toolStripMenuItem);
			}
			this.contextMenu.Items.Add(new ToolStripSeparator());
			this.contextMenu.Items.Add(this.qualityMenuItem);
			this.contextMenu.Items.Add(new ToolStripSeparator());
			this.contextMenu.Items.Add(this.openFolderMenuItem);
		}

		private void OnStreamMenuItemClick(object sender, EventArgs e)
		{
			// Returns quietly if the sender is not a menu item, the menu has no item info, or the
			// entry carries no stream.
			ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
			if (toolStripMenuItem == null)
			{
				return;
			}
			DliItemInfo dliItemInfo = this.contextMenu.Tag as DliItemInfo;
			if (dliItemInfo == null)
			{
				return;
			}
			if (toolStripMenuItem.Tag == null)
			{
				return;
			}
			// Only the stream Id is passed on; UpdateItemStreamInfo resolves the format again from
			// it.
			ulong id = (toolStripMenuItem.Tag as VssHelpers.StreamDef).Id;
			this.UpdateItemStreamInfo(dliItemInfo, id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDownloadAllClick(object sender, EventArgs e)
		{
			if (DvsMain.Log.IsDebugEnabled)
			{
				DvsMain.Log.Debug(StringTable.StringTable.GetString(14062));
			}
			bool flag;
			// When QueryCancelState reports true, nothing starts and autoDownloadPending keeps its
			// previous value.
			this.QueryCancelState(out flag);
			if (flag)
			{
				return;
			}
			// Passing null queues every valid row of the list rather than a single row.
			this.autoDownloadPending = true;
			this.getBannerParamsAndShowBannerInThread(100);
			this.StartDownloads(null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnPasteClick(object sender, EventArgs e)
		{
			// Nothing happens while the paste button is disabled or the clipboard holds no text.
			if (!this.pasteButton.Enabled)
			{
				return;
			}
			if (!Clipboard.ContainsText())
			{
				return;
			}
			string clipboardText = this.GetClipboardText();
			// The text is recorded through RememberClipboardText before its URLs are queued.
			this.RememberClipboardText(clipboardText);
			this.AddUrlsToQueue(clipboardText, false, false, true, false, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnStopClick(object sender, EventArgs e)
		{
			if (DvsMain.Log.IsDebugEnabled)
			{
				DvsMain.Log.Debug(StringTable.StringTable.GetString(14118));
			}
			// Clears the pending flag set in OnDownloadAllClick and resets progress before cleaning
			// up output for all items.
			this.autoDownloadPending = false;
			this.changeProgressState(UIProgressState.NoProgress);
			this.CleanupOutputFiles(null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateItemStreamInfo(DliItemInfo itemInfo, ulong streamId)
		{
			if (DvsMain.Log.IsDebugEnabled)
			{
				DvsMain.Log.Debug(StringTable.StringTable.GetString(14166));
			}
			DliItem dliItem;
			// The item is looked up among top-level items by itemInfo.Id. An unknown id or a
			// multi-item leaves everything unchanged.
			if (!this.TryGetTopItemById(itemInfo.Id, out dliItem))
			{
				return;
			}
			VssHelpers.StreamDef bestAudioStream = itemInfo.GetBestAudioStream();
			ulong audioSize = (bestAudioStream != null) ? bestAudioStream.Size : 0L;
			if (dliItem.IsMultiItem)
			{
				return;
			}
			// Setting SelectedItemFileId changes what GetSelectedFormat returns, so the label and
			// size below describe the new stream, using the same audioSize as the menu labels.
			itemInfo.SelectedItemFileId = streamId;
			dliItem.SelectedFormat = VssHelpers.StreamDefToLongString(itemInfo.GetSelectedFormat(), audioSize);
			dliItem.EstimatedSize = VssHelpers.GetStreamSizeStr(itemInfo.GetSelectedFormat(), audioSize);
			if (DvsMain.Log.IsDebugEnabled)
			{
				DvsMain.Log.Debug(StringTable.StringTable.GetString(14244));
			}
		}

		/// <summary>
		/// Joins first and second directly, then a table string, third and a closing table string.
		/// string.Concat turns any null argument into an empty string.
		/// </summary>
		private string JoinReportFields(string first, string second, string third)
		{
			return string.Concat(new string[]
			{
				first,
				second,
				StringTable.StringTable.GetString(14322),
				third,
				StringTable.StringTable.GetString(14328)
			});
		}
	}
}
