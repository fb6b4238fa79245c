/*
 * Works out the enabled, visible and text state of the download list's menu commands from the
 * items in downloadView and the current selection, and builds the quality-preset submenu.
 * UpdateMenuState drives this by calling the selection and state checks below. When the presets
 * command comes out enabled, it calls RebuildPresetMenu, which may disable it again. Each preset
 * entry keeps its Preset in Tag. A click turns that preset into its index in
 * qualityPresets.Presets and applies it to every selected item that DownloadHelper does not report
 * as active.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.AppFx;
using AlnoZa.Presets;
using AlnoZa.VideoUtils;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class Main : AlnoZa.AppFx.DvsMain
	{
		/// <summary>
		/// A multi-item is judged only by the sub-items in its DliItemInfo, never by its own state,
		/// so a multi-item without DliItemInfo user data or with null SubItems counts as not
		/// failed. The check stops at the first failure found, and an empty list gives false.
		/// </summary>
		private bool HasFailedItems()
		{
			foreach (DliItem item in downloadView.Items)
			{
				if (item.IsMultiItem)
				{
					if (!(item.UserData is DliItemInfo))
						continue;

					DliItemInfo itemInfo = ((DliItemInfo)item.UserData);
					if (itemInfo.SubItems == null)
						continue;

					foreach (DliItem subitem in itemInfo.SubItems)
					{
						if (subitem.State == DliItem.ItemState.Failed)
						{
							return true;
						}
					}
				}
				else
				{
					if (item.State == DliItem.ItemState.Failed)
						return true;
				}
			}

			return false;
		}

		private void UpdateMenuState()
		{
			//Updating commands states
			int selectedCount = downloadView.SelectedItems.Count;

			// The menu paste command copies the toolbar paste button's state so the two always
			// agree.
			pasteMenuItem.Enabled = pasteButton.Enabled;
			resumeMenuItem.Enabled = HasActiveItems();
			moveUpMenuItem.Enabled = (selectedCount > 0);
			moveDownMenuItem.Enabled = (selectedCount > 0);
			// Retrying is offered only while no downloads are running, even when failed items
			// exist.
			retryFailedMenuItem.Enabled = HasFailedItems() && !downloadsRunning;
			clearMenuItem.Enabled = (selectedCount > 0);
			removeMenuItem.Enabled = (selectedCount > 0);
			deleteMenuItem.Enabled = (selectedCount > 0);
			cancelMenuItem.Enabled = (selectedCount > 0);
			// A hidden redetect command stays disabled even when items are selected.
			redetectMenuItem.Enabled = redetectMenuItem.Visible && selectedCount > 0;

			bool isCompleted = false;
			if (selectedCount == 1)
			{
				DliItemInfo dliItemInfo = downloadView.SelectedItems[0].UserData as DliItemInfo;
				// The open-file command is shown only for a single completed item whose output path
				// has a file name; its text depends on whether that file is a video format.
				if (dliItemInfo != null && !string.IsNullOrEmpty(Path.GetFileName(dliItemInfo.OutputFileNameAfterDownloading)))
				{
					isCompleted = downloadView.SelectedItems[0].State == DliItem.ItemState.Completed;
					if (VideoDefs.IsVideoFormat(dliItemInfo.OutputFileNameAfterDownloading))
						openFileMenuItem.Text = (string)GetPlayVideoText();
					else
						openFileMenuItem.Text = (string)GetPlayAudioText();
				}
			}

			// With zero or several items selected, isCompleted stays false and the open-file
			// command is hidden.
			openFileMenuItem.Visible = isCompleted;
			downloadMenuItem.Enabled = HasStartableSelection();
			// RebuildPresetMenu runs after this assignment and can set Enabled back to false, so
			// the order of these lines matters.
			presetsMenuItem.Enabled = SelectionNeedsPreset();
			if (presetsMenuItem.Enabled)
				RebuildPresetMenu();
			queueMenuItem.Enabled = HasReadySelection();
		}

		/// <summary>
		/// Multi-items are skipped, so a selection made only of multi-items gives false even if
		/// they are Ready.
		/// </summary>
		private bool HasReadySelection()
		{
			foreach (DliItem item in downloadView.SelectedItems)
			{
				if (item.IsMultiItem)
					continue;

				if (item.State == DliItem.ItemState.Ready)
					return true;
			}

			return false;
		}

		/// <summary>
		/// An item counts as active when it is in any state other than Completed, Cancelled or
		/// Failed, so Ready or Opening items count too. An empty list gives false.
		/// </summary>
		private bool HasActiveItems()
		{
			foreach (DliItem item in downloadView.Items)
			{
				if (item.State != DliItem.ItemState.Completed &&
					item.State != DliItem.ItemState.Cancelled &&
					item.State != DliItem.ItemState.Failed)
					return true;
			}

			return false;
		}

		/// <summary>
		/// One active selected item makes the whole selection give false. Otherwise the result is
		/// true when at least one selected item is not in downloadQueue. For example, one queued
		/// and one unqueued item, neither active, gives true.
		/// </summary>
		private bool SelectionNeedsPreset()
		{
			bool result = false;
			foreach (DliItem item in downloadView.SelectedItems)
			{
				if (DownloadHelper.IsItemActive(item))
					return false;

				if (!downloadQueue.Items.Contains(item))
					result = true;
			}

			return result;
		}

		/// <summary>
		/// Unlike HasReadySelection, multi-items are not skipped here.
		/// </summary>
		private bool HasStartableSelection()
		{
			foreach (DliItem item in downloadView.SelectedItems)
			{
				if (item.State == DliItem.ItemState.Opening ||
					item.State == DliItem.ItemState.PreReady ||
					item.State == DliItem.ItemState.Ready)
					return true;
			}

			return false;
		}

		private void RebuildPresetMenu()
		{
			presetsMenuItem.DropDownItems.Clear();
			List<Preset> addedPresets = new List<Preset>();

			foreach (Preset preset in qualityPresets.Presets)
			{
				if (!AnySelectedItemMatchesPreset(preset))
					continue;

				// IndexOf compares by Equals, so a preset equal to one already added is listed
				// only once.
				if (addedPresets.IndexOf(preset) >= 0)
					continue;

				addedPresets.Add(preset);
				string name = preset.Name;
				ToolStripMenuItem item;
				CreatePresetMenuItem(name, out item);
				item.Tag = preset;
				item.Click += new EventHandler(OnPresetMenuClick);
				presetsMenuItem.DropDownItems.Add(item);
			}

			// An empty submenu disables the presets command, which undoes the enabling done in
			// UpdateMenuState.
			if (presetsMenuItem.DropDownItems.Count == 0)
				presetsMenuItem.Enabled = false;
		}

		/// <summary>
		/// Builds the label from the preset name and description. A suffix is added to the name
		/// when the lowercased extension contains a given table string.
		/// </summary>
		private static string BuildPresetLabel(object value)
		{
			Preset preset = (Preset)value;
			string name = preset.Name;
			if (preset.Extension.ToLower().Contains(StringTable.StringTable.Get(13302)))
				name = name + StringTable.StringTable.Get(13312);

			return string.Format(StringTable.StringTable.Get(13320), name, preset.Description);
		}

		private void OnPresetMenuClick(object sender, EventArgs e)
		{
			AlnoZa.Presets.Preset preset = (sender as ToolStripMenuItem).Tag as AlnoZa.Presets.Preset;
			if (preset != null)
			{
				// The preset travels as its position in qualityPresets.Presets, so a preset no longer in
				// that list gives -1 and AssignPresetToItems does nothing.
				int presetIndex = qualityPresets.Presets.IndexOf(preset);
				AssignPresetToItems(downloadView.SelectedItems, presetIndex);
			}
		}

		/// <summary>
		/// A negative index returns at once. Multi-items also get the index as their playlist
		/// default format, and their estimated size is recalculated.
		/// </summary>
		private void AssignPresetToItems(IList<DliItem> items, int index)
		{
			if (index < 0)
				return;

			foreach (DliItem dliItem in items)
			{
				if (!DownloadHelper.IsItemActive(dliItem))
				{
					DownloadHelper.ApplyPresetFormat(qualityPresets.Presets, index, dliItem, GetProvider().getBool(PreferenceKeys.PreferMP4.ToString()));
					DliItemInfo itemInfo;
					if (dliItem.IsMultiItem && DownloadHelper.TryGetItemInfo(dliItem, out itemInfo))
					{
						itemInfo.DefaultFormatForPlaylist = index;
						DownloadHelper.UpdateEstimatedSize(dliItem, false);
					}
				}
			}
		}

		private void CreatePresetMenuItem(string name, out ToolStripMenuItem item)
		{
			item = new ToolStripMenuItem();
			// Names are numbered from the current entry count plus one, so the first entry after
			// Clear gets 1.
			item.Name = string.Format(partLabelFormat, presetsMenuItem.DropDownItems.Count + 1);
			item.Size = new Size(164, 22);
			item.Text = name;
		}

		/// <summary>
		/// Returns true when any stream matches both the format taken from the preset's extension
		/// and the DR standard derived from its video height. A null item and null or empty
		/// StreamDefs all give false.
		/// </summary>
		private bool IsPresetCompatible(AlnoZa.Presets.Preset preset, DliItemInfo item)
		{
			if (item == null)
			{
				return false;
			}

			if (item.StreamDefs == null)
			{
				return false;
			}

			if (item.StreamDefs.Count == 0)
			{
				return false;
			}

			foreach (VssHelpers.StreamDef streamDef in item.StreamDefs)
			{
				if (MediaFormatHelper.GetFormatByExt(preset.Extension) != streamDef.VideoFormat)
					continue;

				if (VssHelpers.GetDRStandard((uint)preset.VideoHeight) != streamDef.DRStandard)
					continue;

				return true;
			}

			return false;
		}

		private void AddUrlToQueue(string theUrl, bool browser = false, bool showUi = false)
		{
			DvsMain.Log.Debug(StringTable.StringTable.Get(13344) + theUrl);
			string fileText = (string)ReadFileText(theUrl);
			// The text is remembered even when it is empty, but only non-empty text is queued.
			RememberClipboardText(fileText);
			if (!string.IsNullOrEmpty(fileText))
			{
				AddUrlsToQueue(fileText, browser, showUi, true, false, false);
			}

			DvsMain.Log.Debug(StringTable.StringTable.Get(13380));
		}
	}
}
