using System;
using System.Collections.Generic;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// Stand-ins for Main members whose files are still out of the build. Each one goes when its file comes in:
	/// LayoutControls2, UpdateProgramUi, HandleFormLoad and OnRetryClick with Main.12,
	/// CanStartNextItem and ProcessNextItem with the download files.
	/// Those that do something do only the download list's, the download's or the preset combo's part of their file's work.
	/// </summary>
	public partial class Main
	{
		void LayoutControls2() { }

		void UpdateProgramUi() { }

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

		bool CanStartNextItem() { return false; }

		// Main.12: Retry queues each failed item again, to download what failed.
		void OnRetryClick(object sender, EventArgs e)
		{
			foreach (DliItem dlItem in downloadView.Items)
				if (!dlItem.IsMultiItem && dlItem.State == DliItem.ItemState.Failed)
					GetVideoDownloadHelper().AddTask(dlItem, VideoDownloadHelper.Mode.ReDownloadOnlyFailed, -1);
		}

		void ProcessNextItem() { }
	}
}
