using System;
using System.Collections.Generic;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// Stand-ins for Main members whose files are still out of the build. Each one goes when its file comes in:
	/// LayoutControls2, UpdateProgramUi, HandleFormLoad and OnRetryClick with Main.12, RebuildPresetMenu, UpdateMenuState
	/// and AddUrlToQueue with Main.10 (HasActiveItems too), SetComboEnabled and SyncPresetSelection with Main.14,
	/// LayoutControls, UpdateProgress and OnOpenOutputClick with MainForm.cs, CloseDialog with Main.15, ReleaseResources,
	/// AssignTrackNumbers and QueryCancelState with Main.21, ExportItemList() and PrepareItemFolder with Main.CleanCode,
	/// ResumePausedItems, UpdateItemState, ApplyDownloadProgress and ProcessPlaylistUrls with Main.Download,
	/// RemoveSelectedItems, StopSelectedItems and OpenOutputFolder with Main.22, UpdateItemCounts and ShowItemContextMenu
	/// with main.16, AreAllItemsFinished with Main.3, CanStartNextItem and ProcessNextItem with the download files.
	/// Those that do something do only the download list's, the download's or the preset combo's part of their file's work.
	/// </summary>
	public partial class Main
	{
		void LayoutControls2() { }

		void UpdateProgramUi() { }

		void RebuildPresetMenu() { }

		/// <summary>The preset combo is filled as LayoutControls fills it.</summary>
		void LayoutControls()
		{
			if (appExtender is AlnoZa.AppFxApi.DummyExtender)
				LoadPresetSelection();
		}

		void UpdateMenuState() { }

		/// <summary>Start: the popular list and the saved download list are read back, then a link from the command line is added.</summary>
		void HandleFormLoad(object sender, EventArgs e)
		{
			downloadQueue.Load();
			if (GetProvider().getBool(PreferenceKeys.SaveHistory.ToString()))
				UpdateItemsView(true);
			UpdateEmptyState();
			if (!String.IsNullOrEmpty(m_sUrlFromTheCommandLine))
				AddUrlsToQueue(m_sUrlFromTheCommandLine, true, false, true, false, false);
		}

		/// <summary>Exit: the download helper stops, the download list and the popular list are written.</summary>
		void ReleaseResources()
		{
			if (secondaryHelper != null)
				secondaryHelper.Close();
			downloadQueue.Stop();
			SaveDownloadList();
			downloadQueue.Save();
		}

		/// <summary>
		/// Each link of the saved list goes back into the view as a ready row (detected again when it is downloaded).
		/// Main.CleanCode's own version hands the list to AddUrlsToQueue, where the hidden address checks stop it.
		/// </summary>
		void ExportItemList()
		{
			foreach (string url in downloadQueue.GetKnownTags())
			{
				if (!downloadView.Items.Exists(item => item.Url == url))
					downloadView.Items.Add(new DliItem(url) { Title = url, State = DliItem.ItemState.Ready, Checked = true, UserData = new DliItemInfo() });
			}
			UpdateEmptyState();
		}

		/// <summary>The links of a text file go into the list.</summary>
		void AddUrlToQueue(string theUrl, bool browser = false, bool showUi = false)
		{
			AddUrlsToQueue(System.IO.File.ReadAllText(theUrl), browser, showUi, true, false, false);
		}

		void ResumePausedItems() { }

		void RemoveSelectedItems(object sender, EventArgs e) { }

		/// <summary>Resume of the selected rows (the Resume menu item, enabled for a selected paused row): each is resumed.</summary>
		void StopSelectedItems(object sender, EventArgs e)
		{
			foreach (DliItem item in downloadView.SelectedItems)
				PauseItem2(item);
		}

		bool CanStartNextItem() { return false; }

		// Main.12: Retry queues each failed item again, to download what failed.
		void OnRetryClick(object sender, EventArgs e)
		{
			foreach (DliItem dlItem in downloadView.Items)
				if (!dlItem.IsMultiItem && dlItem.State == DliItem.ItemState.Failed)
					GetVideoDownloadHelper().AddTask(dlItem, VideoDownloadHelper.Mode.ReDownloadOnlyFailed, -1);
		}

		// Main.13's calls into main.16, Main.21, Main.22, Main.CleanCode and MainForm.cs.
		void UpdateItemCounts(DliItem item) { }

		void ShowItemContextMenu(DliItem item) { }

		void QueryCancelState(out bool cancel) { cancel = false; }

		void PrepareItemFolder(DliItem item, string folder) { }

		void OpenOutputFolder() { }

		void OnOpenOutputClick(object sender, EventArgs e) { }

		// Main.Download, MainForm.cs, MainForm_Behavior.cs, Main.3, Main.10, Main.13, Main.21.
		void UpdateItemState(DliItem e) { }

		void ApplyDownloadProgress(DliItem e) { }

		void ProcessPlaylistUrls(DliItem e, IList<string> urls, System.Drawing.Image m) { }

		void UpdateProgress(bool needInvoke = false) { downloadView.Refresh(true); }

		bool AreAllItemsFinished() { return downloadView.Items.TrueForAll(i => DownloadHelpers.DownloadHelper.IsItemFinished(i) || i.State == DliItem.ItemState.Ready); }

		bool HasActiveItems() { return downloadView.Items.Exists(i => DownloadHelpers.DownloadHelper.IsItemActive(i)); }

		void AssignTrackNumbers() { }

		// Main.14's calls into MainForm.cs (SetOutputFolder), Main.Download (CollectDownloadableItems) and Main.21 (ApplyTagsToItems).
		void SetOutputFolder(IList<DliItem> items, string folder) { }

		void CollectDownloadableItems() { }

		void ApplyTagsToItems() { }

		// Main.23's thread body from Main.24.
		void ScanDownloadedItems(object items) { }

		void ProcessNextItem() { }
	}
}
