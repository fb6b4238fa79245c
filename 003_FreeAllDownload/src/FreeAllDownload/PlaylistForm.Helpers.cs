using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using DownloadHelpers;
using ItemSortingComparers;

namespace FreeAllDownload
{
	/// <summary>The playlist dialog's helpers that its handler files call, and the handlers its designer wires that they lack.</summary>
	public partial class PlaylistForm
	{
		readonly DliItemComparer comparer = new DliItemComparer();
		/// <summary>The key the list was last sorted by; a second sort by it reverses the order.</summary>
		MediaFormatHelper.SortType? sortedBy;
		/// <summary>Set while the simple list's check boxes are made to follow the items.</summary>
		bool syncingChecks;

		void SetPlaylist(DliItem item, string outputFolder)
		{
			this.currentItem = item;
			if (!DownloadHelper.TryGetItemInfo(item, out this.playlistInfo))
				item.UserData = this.playlistInfo = new DliItemInfo();
			if (this.playlistInfo.SubItems == null)
				this.playlistInfo.SubItems = new List<DliItem>();
			if (!string.IsNullOrEmpty(item.Title))
				this.Text = item.Title;
			this.saveFileDialog.InitialDirectory = outputFolder;
			this.UpdateControls();
			this.UpdateVideosInfo();
			this.UpdateCheckAllBox();
		}

		/// <summary>The checked videos, their total length and their count.</summary>
		void UpdateVideosInfo()
		{
			List<DliItem> checkedItems = this.playlistInfo.SubItems.FindAll(item => item.Checked);
			double duration = 0;
			foreach (DliItem item in checkedItems)
				duration += item.Duration;
			this.playlistInfo.CheckedSubItems = checkedItems;
			this.playlistInfo.SelectedVideosDuration = duration;
			this.infoLabel.Text = string.Format("{0} / {1}   {2}", checkedItems.Count, this.playlistInfo.SubItems.Count, TimeSpan.FromSeconds(duration));
		}

		/// <summary>Shows the list the settings choose, with the videos the search lets through.</summary>
		void UpdateControls()
		{
			Control active = this.ActiveListControl;
			this.playlistView.Visible = active == this.playlistView;
			this.itemListView.Visible = active == this.itemListView;
			List<DliItem> shown = this.playlistInfo.SubItems.FindAll(item => this.MatchesSearch(item));
			if (active == this.playlistView)
			{
				if (!this.SameItems(this.playlistView.Items, shown))
				{
					this.playlistView.Items.Clear();
					this.playlistView.Items.AddRange(shown);
				}
			}
			else
			{
				this.itemListView.BeginUpdate();
				this.itemListView.Items.Clear();
				foreach (DliItem item in shown)
				{
					ListViewItem row = new ListViewItem(new string[] { item.Title ?? item.Url, TimeSpan.FromSeconds(item.Duration).ToString(), item.EstimatedSize ?? "", item.State.ToString() });
					row.Tag = item;
					this.itemListView.Items.Add(row);
				}
				this.itemListView.EndUpdate();
			}
			this.checkAllBox.Enabled = this.playlistInfo.SubItems.Count > 0;
			this.RefreshControl(active);
		}

		bool SameItems(IList<DliItem> items, IList<DliItem> other)
		{
			if (items.Count != other.Count)
				return false;
			for (int i = 0; i < items.Count; i++)
				if (items[i] != other[i])
					return false;
			return true;
		}

		bool MatchesSearch(DliItem item)
		{
			string searchText = this.searchBox.Text.Trim();
			return searchText.Length == 0 || (item.Title ?? item.Url ?? "").IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		void UpdateSearchResults() { this.UpdateControls(); }

		/// <summary>Redraws the list; the simple list's check boxes and texts follow the items.</summary>
		void RefreshControl(Control control)
		{
			if (control == this.playlistView)
			{
				this.playlistView.Refresh(true);
				return;
			}
			if (control == this.itemListView)
			{
				this.syncingChecks = true;
				foreach (ListViewItem row in this.itemListView.Items)
				{
					DliItem item = (DliItem)row.Tag;
					row.Checked = item.Checked;
					row.SubItems[2].Text = item.EstimatedSize ?? "";
					row.SubItems[3].Text = item.State.ToString();
				}
				this.syncingChecks = false;
			}
			control.Refresh();
		}

		bool IsControlShown(Control control) { return control.Visible; }

		void FocusControl(Control control) { control.Focus(); }

		void SetClipboardData(string text) { Clipboard.SetText(text); }

		void WriteTextLine(StreamWriter writer, string text) { writer.WriteLine(text); }

		string GetUrlIsProcessingString() { return AlnoZa.AppFx.Strings.GetString("UrlIsProcessing"); }

		string GetStopProcessQuestion() { return AlnoZa.AppFx.Strings.GetString("StopProcessQuestion"); }

		/// <summary>The item is being detected, queued, downloaded, converted or is paused.</summary>
		bool IsBusy(DliItem item)
		{
			return item.State == DliItem.ItemState.Converting || item.State == DliItem.ItemState.Enqueued || item.State == DliItem.ItemState.Downloading
				|| item.State == DliItem.ItemState.Processing || item.State == DliItem.ItemState.Paused;
		}

		/// <summary>Asks a yes/no question; true for yes.</summary>
		bool AskYesNo(IWin32Window owner, string question)
		{
			return MessageBoxEx.Show(owner, question, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
		}

		bool FileExists(string path) { return File.Exists(path); }

		/// <summary>Opens the file with its program.</summary>
		void OpenFile(string path)
		{
			if (File.Exists(path))
				Process.Start(new ProcessStartInfo(path) { WindowStyle = ProcessWindowStyle.Maximized, ErrorDialog = true });
		}

		bool IsSimplifiedPlaylist() { return ConfigReader.getBool(Main.PreferenceKeys.SimplifiedPlaylist.ToString()); }

		/// <summary>After a check changed: the select-all box shows whether every video is checked.</summary>
		void UpdateCheckAllBox()
		{
			this.checkAllBox.Checked = this.playlistInfo.SubItems.Count > 0 && this.playlistInfo.SubItems.TrueForAll(item => item.Checked);
		}

		void OnItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (!this.syncingChecks)
				this.UpdateCheckAllBox();
		}

		/// <summary>While nothing runs, the rows' progress need not be polled.</summary>
		void EnableProgressTimer(bool running) { this.timer.Enabled = running; }

		/// <summary>Sorts the videos (the playlist's order) by the key; by the same key again, the other way round.</summary>
		void SortVideos(MediaFormatHelper.SortType sortType)
		{
			if (this.sortedBy == sortType)
				this.comparer.SetSortDirection(this.comparer.GetSortDirection() == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending);
			else
				this.comparer.SetSortDirection(SortOrder.Ascending);
			this.comparer.SetSortType(sortType);
			this.sortedBy = sortType;
			this.playlistInfo.SubItems.Sort(this.comparer);
			this.UpdateControls();
		}

		/// <summary>The format button of a video: a menu of its streams, the chosen one checked.</summary>
		void ShowFormatMenu(DliItem item)
		{
			DliItemInfo info;
			if (!DownloadHelper.TryGetItemInfo(item, out info))
				return;
			this.listViewMenu.Items.Clear();
			this.listViewMenu.Tag = item;
			if (info.StreamDefs != null && info.StreamDefs.Count > 0)
			{
				foreach (VssHelpers.StreamDef stream in info.StreamDefs)
				{
					ToolStripMenuItem menuItem = new ToolStripMenuItem(VssHelpers.StreamDefToLongString(stream, AudioSize(info)));
					menuItem.Tag = stream;
					menuItem.Checked = stream == info.GetSelectedFormat();
					menuItem.Click += new EventHandler(this.OnFormatMenuItemClick);
					this.listViewMenu.Items.Add(menuItem);
				}
				this.listViewMenu.Items.Add(new ToolStripSeparator());
			}
			this.listViewMenu.Items.Add("Detect all formats", null, (s, e) => { if (this.showAllFormatsClick != null) this.showAllFormatsClick(this.currentItem, info.Id); });
			this.listViewMenu.Items.Add("Format of the main window", null, (s, e) => { if (this.setDefaultFormatClick != null) this.setDefaultFormatClick(); });
			if (this.IsSimplifiedPlaylist())
				this.listViewMenu.Show(WinApi.GetCursorPos());
			else
				this.listViewMenu.Show(this.playlistView.GetRowSpecialPoint(item));
		}

		static ulong AudioSize(DliItemInfo info)
		{
			VssHelpers.StreamDef audio = info.GetBestAudioStream();
			return audio != null ? audio.Size : 0;
		}

		/// <summary>The stream chosen in the format menu becomes the video's format.</summary>
		void OnFormatMenuItemClick(object sender, EventArgs e)
		{
			DliItem item = this.listViewMenu.Tag as DliItem;
			VssHelpers.StreamDef stream = ((ToolStripMenuItem)sender).Tag as VssHelpers.StreamDef;
			DliItemInfo info;
			if (stream == null || !DownloadHelper.TryGetItemInfo(item, out info))
				return;
			info.SelectedItemFileId = stream.Id;
			item.SelectedFormat = VssHelpers.StreamDefToLongString(info.GetSelectedFormat(), AudioSize(info));
			item.EstimatedSize = VssHelpers.GetStreamSizeStr(info.GetSelectedFormat(), AudioSize(info));
			this.RefreshControl(this.ActiveListControl);
		}

		#region Handlers the designer wires

		/// <summary>Play: the selected finished video's file, the converted one when it is there.</summary>
		void OnOpenMenuClick(object sender, EventArgs e)
		{
			DliItemInfo info;
			if (!this.IsSingleItemCompleted() || !DownloadHelper.TryGetItemInfo(this.GetSelectedVideoItems()[0], out info))
				return;
			this.OpenFile(this.FileExists(info.OutputFileNameAfterConversion) ? info.OutputFileNameAfterConversion : info.OutputFileNameAfterDownloading);
		}

		void OnSortMenuOpening(object sender, EventArgs e)
		{
			this.sortByIdMenuItem.Checked = this.sortedBy == MediaFormatHelper.SortType.ById;
			this.sortByTitleMenuItem.Checked = this.sortedBy == MediaFormatHelper.SortType.ByTitle;
			this.sortByDurationMenuItem.Checked = this.sortedBy == MediaFormatHelper.SortType.ByDuration;
			this.sortBySizeMenuItem.Checked = this.sortedBy == MediaFormatHelper.SortType.BySize;
			this.sortByUploadDateMenuItem.Checked = this.sortedBy == MediaFormatHelper.SortType.ByUploadDate;
		}

		/// <summary>Retry: each failed video is detected again.</summary>
		void OnRetryFailedMenuClick(object sender, EventArgs e)
		{
			foreach (DliItem item in this.playlistInfo.SubItems)
			{
				DliItemInfo info;
				if (item.State == DliItem.ItemState.Failed && DownloadHelper.TryGetItemInfo(item, out info) && this.showAllFormatsClick != null)
					this.showAllFormatsClick(this.currentItem, info.Id);
			}
		}

		// These two items are never enabled (ContextMenuOpening), so their clicks do nothing.
		void OnMoveDownMenuClick(object sender, EventArgs e) { }

		void OnCheckAllMenuClick(object sender, EventArgs e) { }

		/// <summary>Tags: the selected videos go to the tags editor.</summary>
		void OnTagsMenuClick(object sender, EventArgs e)
		{
			if (this.TagsButtonClick != null)
				this.TagsButtonClick(this.GetSelectedVideoItems());
		}

		void OnTimerTick(object sender, EventArgs e) { this.RefreshControl(this.ActiveListControl); }

		/// <summary>A column of the simple list sorts by its key.</summary>
		void OnColumnClick(object sender, ColumnClickEventArgs e)
		{
			MediaFormatHelper.SortType[] keys = { MediaFormatHelper.SortType.ByTitle, MediaFormatHelper.SortType.ByDuration, MediaFormatHelper.SortType.BySize, MediaFormatHelper.SortType.ByUploadDate };
			this.SortVideos(keys[e.Column]);
		}

		/// <summary>A check box of the simple list: the video is checked by the same rules as in the other list.</summary>
		void OnItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (this.syncingChecks)
				return;
			DliItem item = (DliItem)this.itemListView.Items[e.Index].Tag;
			this.SetItemChecked(item, e.NewValue == CheckState.Checked);
			e.NewValue = item.Checked ? CheckState.Checked : CheckState.Unchecked;
			this.UpdateCheckAllBox();
		}

		void OnFormShown(object sender, EventArgs e)
		{
			this.timer.Start();
			this.FocusControl(this.ActiveListControl);
		}

		void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			this.timer.Stop();
			this.UpdateVideosInfo();
		}

		void OnFormResize(object sender, EventArgs e)
		{
			if (this.playlistInfo != null)
				this.RefreshControl(this.ActiveListControl);
		}

		#endregion
	}
}
