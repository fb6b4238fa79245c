using System;
using System.Collections.Generic;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// Stand-ins for Main members whose files are still out of the build. Each one goes when its file comes in:
	/// ExportItemList(), GetStatistics and PrepareItemFolder with Main.CleanCode, ApplyStartupSettings and ApplyActivationResult with Main.20,
	/// RemoveSelectedItems, StopSelectedItems and OpenOutputFolder with Main.22,
	/// CanStartNextItem and ProcessNextItem with the download files.
	/// Those that do something do only the download list's, the download's or the preset combo's part of their file's work.
	/// </summary>
	public partial class Main
	{
		/// <summary>Main.12's call when the window shows: the saved download list is read back and its rows shown.</summary>
		void ApplyStartupSettings()
		{
			downloadQueue.Load();
			if (GetProvider().getBool(PreferenceKeys.SaveHistory.ToString()))
				UpdateItemsView(true);
			UpdateEmptyState();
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

		void RemoveSelectedItems(object sender, EventArgs e) { }

		/// <summary>Resume of the selected rows (the Resume menu item, enabled for a selected paused row): each is resumed.</summary>
		void StopSelectedItems(object sender, EventArgs e)
		{
			foreach (DliItem item in downloadView.SelectedItems)
				PauseItem2(item);
		}

		bool CanStartNextItem() { return false; }

		// Main.13's calls into Main.22 and Main.CleanCode.
		void PrepareItemFolder(DliItem item, string folder) { }

		void OpenOutputFolder() { }

		// MainForm.cs's statistics (Main.CleanCode): the single and playlist items in the list and in the queue.
		AlnoZa.DialogForms.DownloadStatistics GetStatistics()
		{
			return new AlnoZa.DialogForms.DownloadStatistics(downloadView.Items.FindAll(i => !i.IsMultiItem).Count, downloadQueue.Items.FindAll(i => !i.IsMultiItem).Count,
				downloadView.Items.FindAll(i => i.IsMultiItem).Count, downloadQueue.Items.FindAll(i => i.IsMultiItem).Count);
		}

		// Main.21's call after a successful activation (Main.20); the licence server stand-in never answers so.
		void ApplyActivationResult(AlnoZa.SubscriptionMgr2.ActivationResult result) { }

		// Main.23's thread body from Main.24.
		void ScanDownloadedItems(object items) { }

		void ProcessNextItem() { }
	}
}
