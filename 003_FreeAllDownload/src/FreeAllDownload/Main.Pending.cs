using System;
using System.Collections.Generic;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// Stand-ins for Main members whose files are still out of the build. Each one goes when its file comes in:
	/// LayoutControls2, UpdateProgramUi and HandleFormLoad with Main.12, RebuildPresetMenu, UpdateMenuState and
	/// AddUrlToQueue with Main.10, SetComboEnabled and SyncPresetSelection with Main.14, LayoutControls and
	/// UpdateProgress with MainForm.cs, autoDownloadPending with Main.6, CloseDialog with Main.15, ReleaseResources with
	/// Main.21, AddUrlsToQueue and ApplyConverterPresets with Main.5, ExportItemList() with Main.CleanCode, RemoveItems, RemoveItem,
	/// CancelDownload and PauseItem2 with Main.9, ResumePausedItems with Main.Download, RemoveSelectedItems and
	/// StopSelectedItems with Main.22, CanStartNextItem and ProcessNextItem with the download files.
	/// Those that do something do only the download list's or the preset combo's part of their file's work.
	/// </summary>
	public partial class Main
	{
		void LayoutControls2() { }

		void UpdateProgramUi() { }

		void RebuildPresetMenu() { }

		void SetComboEnabled(bool enabled = true) { BephyQi9j9.Enabled = enabled; }

		/// <summary>The preset combo is filled as LayoutControls fills it.</summary>
		void LayoutControls()
		{
			if (appExtender is AlnoZa.AppFxApi.DummyExtender)
				LoadPresetSelection();
		}

		/// <summary>The chosen row's preset goes to the converter and the row is kept as the last preset.</summary>
		void SyncPresetSelection(object sender, EventArgs e)
		{
			ApplyConverterPresets();
			GetProvider().set(AlnoZa.AppFxApi.Defs.PN.LastPresetIndex.ToString(), BephyQi9j9.SelectedIndex > -1 ? BephyQi9j9.SelectedIndex : 0);
		}

		void ApplyConverterPresets()
		{
			AlnoZa.Presets.Preset p = GetSelectedPreset();
			if (p == null)
				return;
			AlnoZa.VideoUtils.MediaConverter.setAudioPreset(p.AudioFormat, p.AudioBitrate, p.AudioSampleRate, p.AudioChannels);
			AlnoZa.VideoUtils.MediaConverter.setVideoPreset(p.VideoCodec, p.Container, p.VideoFrameRate, p.VideoBitrate, p.VideoWidth, p.VideoHeight, true);
		}

		void UpdateProgress(bool needInvoke = false) { }

		bool autoDownloadPending;

		void UpdateMenuState() { }

		/// <summary>Start: the popular list and the saved download list are read back.</summary>
		void HandleFormLoad(object sender, EventArgs e)
		{
			downloadQueue.Load();
			if (GetProvider().getBool(PreferenceKeys.SaveHistory.ToString()))
				UpdateItemsView(true);
			UpdateEmptyState();
		}

		void CloseDialog(object sender, EventArgs e) { ReleaseResources(); }

		/// <summary>Exit: the download list and the popular list are written.</summary>
		void ReleaseResources()
		{
			downloadQueue.Stop();
			SaveDownloadList();
			downloadQueue.Save();
		}

		/// <summary>Each link of the saved list goes back into the view.</summary>
		void ExportItemList()
		{
			foreach (string url in downloadQueue.GetKnownTags())
				AddUrlsToQueue(url, true, false, true, true, false);
		}

		/// <summary>Each link of the text (one a line) not yet shown goes into the view as a ready row (no detection yet).</summary>
		void AddUrlsToQueue(string text, bool isNested, bool forceVideo = false, bool checkDuplicates = true, bool trackProcessing = false, bool appendToEnd = false)
		{
			foreach (string url in (text ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (!downloadView.Items.Exists(item => item.Url == url.Trim()))
					downloadView.Items.Add(new DliItem(url.Trim()) { Title = url.Trim(), UserData = new DliItemInfo() });
			}
			UpdateEmptyState();
		}

		/// <summary>The links of a text file go into the list.</summary>
		void AddUrlToQueue(string theUrl, bool browser = false, bool showUi = false)
		{
			AddUrlsToQueue(System.IO.File.ReadAllText(theUrl), browser, showUi, true, false, false);
		}

		/// <summary>The rows leave the view and the list; null means all rows not waiting in the queue.</summary>
		void RemoveItems(IList<DliItem> itemsToRemove)
		{
			if (itemsToRemove == null)
				itemsToRemove = downloadView.Items.FindAll(item => !downloadQueue.Items.Contains(item));
			foreach (DliItem item in new List<DliItem>(itemsToRemove))
				RemoveItem(item, true);
			downloadView.Refresh(true);
			UpdateEmptyState();
		}

		void RemoveItem(DliItem item, bool isBatch = false)
		{
			ReleaseItem(item);
			downloadView.Items.Remove(item, isBatch);
			downloadView.Refresh(true);
			downloadQueue.Items.Remove(item);
			downloadQueue.CompletedItems.Remove(item);
			downloadItems.Remove(item);
			historyItems.Remove(item);
		}

		void CancelDownload(DliItem item) { }

		void PauseItem2(DliItem item) { }

		void ResumePausedItems() { }

		void RemoveSelectedItems(object sender, EventArgs e) { }

		void StopSelectedItems(object sender, EventArgs e) { }

		bool CanStartNextItem() { return false; }

		void ProcessNextItem() { }
	}
}
