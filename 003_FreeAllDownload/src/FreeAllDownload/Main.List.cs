using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using DownloadListStorage;

namespace FreeAllDownload
{
	/// <summary>
	/// The download list's store and the Main members around it that no partial declares: the store is kept in the
	/// settings folder, restored at start and written at exit.
	/// </summary>
	public partial class Main : DvsMain
	{
		DownloadListStore downloadQueue;
		/// <summary>Finished items shown in the history, and the items handed to the downloader.</summary>
		List<DliItem> historyItems = new List<DliItem>(), downloadItems = new List<DliItem>();

		AlnoZa.DialogForms.HistoryForm historyForm;

		/// <summary>The history window, made once and kept.</summary>
		AlnoZa.DialogForms.HistoryForm GetHistoryForm()
		{
			if (historyForm == null || historyForm.IsDisposed)
				historyForm = new AlnoZa.DialogForms.HistoryForm();
			return historyForm;
		}

		/// <summary>Closing the history by the user only hides it, so the kept window can be shown again.</summary>
		void OnHistoryFormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				historyForm.Hide();
			}
		}

		void CreateDownloadQueue()
		{
			downloadQueue = new DownloadListStore(downloadView.Items, Path.GetDirectoryName(GetProvider().FilePath));
		}

		/// <summary>
		/// Reads the saved list: its completed items go to the history file, the others' links to the known tags. The
		/// history is then read back into the store, so the next save of the list keeps it.
		/// </summary>
		void ReloadQueue(DownloadListStore queue)
		{
			queue.ImportList();
			queue.Refresh();
		}

		void ClearQueueItems(DownloadListStore queue) { queue.Items.Clear(); }

		void ClearCompletedItems(DownloadListStore queue) { queue.CompletedItems.Clear(); }

		/// <summary>Writes the list when the history or the list is to be kept.</summary>
		void SaveDownloadList()
		{
			if (GetProvider().getBool(PreferenceKeys.SaveHistory.ToString()) || GetProvider().getBool(PreferenceKeys.SaveDownloadList.ToString()))
				downloadQueue.SaveList();
		}

		/// <summary>Frees the item's thumbnail.</summary>
		void ReleaseItem(DliItem item)
		{
			if (item.Thumbnail != null)
			{
				item.Thumbnail.Dispose();
				item.Thumbnail = null;
			}
		}

		/// <summary>Deletes the item's saved cover image.</summary>
		void DeleteCoverImage(DliItem item)
		{
			if (!string.IsNullOrEmpty(item.ImagePath) && File.Exists(item.ImagePath))
			{
				try { File.Delete(item.ImagePath); }
				catch (IOException) { }
			}
			item.ImagePath = null;
		}

		/// <summary>The history command is there only while there is a history.</summary>
		void UpdateHistoryState()
		{
			menuItemHistory.Enabled = historyItems.Count > 0 || downloadQueue.HasHistory;
		}

		void RequestClose() { Close(); }

		bool IsItemSelected(DliItem item) { return downloadView.SelectedItems.Contains(item); }

		// Texts of the messages about the list.
		string GetInformationText() { return Strings.GetString("Information"); }

		string GetNoVideoSelectedMessage() { return Strings.GetString("NoVideoSelected"); }

		string GetSelectVideosMessage() { return Strings.GetString("SelectVideos"); }

		void ResetTimer(Timer timer)
		{
			timer.Stop();
			timer.Start();
		}
	}
}
