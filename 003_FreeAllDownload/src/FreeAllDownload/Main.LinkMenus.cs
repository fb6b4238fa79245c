/*
 * Handles the main form's menu commands. Twenty link handlers queue an address read from the
 * string table. A quality menu is built from qualityPresets, re-checked each time it opens against
 * the stored DesiredVideoQuality index, and saves a new index when the user picks another entry.
 * The remaining handlers export tags and queued URLs to a file, open a web page, run reports, and
 * start a background tag scan of completed downloads behind a modal progress form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.AppFxApi;
using System.Threading;

namespace FreeAllDownload
{
	public partial class Main : AlnoZa.AppFx.DvsMain
	{
		/// <summary>
		/// All twenty OpenLinkNN handlers are identical except for the string-table entry they
		/// pass, and each passes false for all five flags.
		/// </summary>
		private void OpenLink01(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(23520), false, false, false, false, false);
		}

		private void OpenLink02(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(23618), false, false, false, false, false);
		}

		private void OpenLink03(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(23712), false, false, false, false, false);
		}

		private void OpenLink04(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(23810), false, false, false, false, false);
		}

		private void OpenLink05(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(23898), false, false, false, false, false);
		}

		private void OpenLink06(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(23996), false, false, false, false, false);
		}

		private void OpenLink07(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24104), false, false, false, false, false);
		}

		private void OpenLink08(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24194), false, false, false, false, false);
		}

		private void OpenLink09(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24276), false, false, false, false, false);
		}

		private void OpenLink10(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24368), false, false, false, false, false);
		}

		private void OpenLink11(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24458), false, false, false, false, false);
		}

		private void OpenLink12(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24552), false, false, false, false, false);
		}

		private void OpenLink13(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24656), false, false, false, false, false);
		}

		private void OpenLink14(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24802), false, false, false, false, false);
		}

		private void OpenLink15(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24850), false, false, false, false, false);
		}

		private void OpenLink16(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24910), false, false, false, false, false);
		}

		private void OpenLink17(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(24972), false, false, false, false, false);
		}

		private void OpenLink18(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(25030), false, false, false, false, false);
		}

		private void OpenLink19(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(25092), false, false, false, false, false);
		}

		private void OpenLink20(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.StringTable.GetString(25154), false, false, false, false, false);
		}

		#region ToolStripMenu

		/// <summary>
		/// Does nothing unless the save dialog returns OK. Known tags are written first and item
		/// URLs after them, each through a one-argument format string from the string table, so a
		/// queue with no tags yields a file of URLs only.
		/// </summary>
		private void ExportUrlList()
		{
			StringBuilder sb = null;

			if (DialogResult.OK == saveDialog.ShowDialog(this))
			{
				sb = new StringBuilder();
				foreach (string s in downloadQueue.GetKnownTags())
				{
					sb.AppendFormat(StringTable.StringTable.GetString(25242), s);
				}
				foreach (DliItem item in downloadQueue.Items)
				{
					sb.AppendFormat(StringTable.StringTable.GetString(25256), item.Url);
				}

				StreamWriter sw = new StreamWriter(saveDialog.FileName);
				sw.Write(sb.ToString());
				sw.Close();
				// Setting Length and then Capacity to zero empties the builder's buffer before the
				// reference is dropped.
				sb.Length = 0;
				sb.Capacity = 0;
				sb = null;
			}
		}

		private void UpdateMenuState(object sender, EventArgs e)
		{
			// Each item's Enabled value is AND-ed with its current value, so this handler can keep
			// an item enabled or disable it but never turns one back on.
			redetectMenuItem.Enabled = redetectMenuItem.Enabled && downloadView.SelectedItems.Count > 0;
			retryMenuItem.Enabled = retryMenuItem.Enabled && downloadQueue.Items.Count > 0 && downloadQueue.HasFailedItems;
		}

		private void OnLanguageMenuItemClick(object sender, EventArgs e)
		{
			// The language key is the clicked menu item's Tag string.
			string key = (sender as ToolStripMenuItem).Tag as string;
			ApplyLanguage(key);
		}

		/// <summary>
		/// Adds one entry per preset, in the order qualityPresets.Presets gives them. The label is
		/// the localized resource string for the preset name, or the raw preset.Name if the lookup
		/// comes back null or empty. Each entry's Tag holds its Preset so that RefreshPresetMenu
		/// can read VideoHeight.
		/// </summary>
		private ToolStripMenuItem BuildPresetMenu()
		{
			qualityMenuItem = new ToolStripMenuItem(subItemPriority());
			qualityMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(OnPresetMenuItemClicked);
			qualityMenuItem.DropDownOpening += new EventHandler(RefreshPresetMenu);
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager(StringTable.StringTable.GetString(25270), typeof(AlnoZa.Resources.CommonData).Assembly);
			foreach (Preset preset in qualityPresets.Presets)
			{
				string key = rm.GetString(preset.Name);
				ToolStripItem menuItem = null;

				menuItem = qualityMenuItem.DropDownItems.Add(string.IsNullOrEmpty(key) ? preset.Name : key);
				menuItem.Tag = preset;
			}
			return qualityMenuItem;
		}

		private ToolStripMenuItem BuildOptionsMenu()
		{
			// The menu has a single item, and clicking it goes to miJustBefore_Click.
			openFolderMenuItem = new ToolStripMenuItem(subItemJustBefore());
			openFolderMenuItem.Click += new EventHandler(miJustBefore_Click);
			return openFolderMenuItem;
		}

		private void RefreshPresetMenu(object sender, EventArgs e)
		{
			// The stored setting is an index into the drop-down entries. For example, 2 checks the
			// third entry.
			int videoQuality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
			foreach (ToolStripItem item in qualityMenuItem.DropDownItems)
			{
				(item as ToolStripMenuItem).Checked = false;
				AlnoZa.Presets.Preset preset = item.Tag as AlnoZa.Presets.Preset;
				// For the FreeYTVDownloaderClassic program ID, a preset with zero video height is
				// disabled while comboBoxPresets holds any items; every other program keeps all presets
				// enabled.
				item.Enabled = Programs.GetProgramID(Id) != Programs.ID.FreeYTVDownloaderClassic || preset.VideoHeight != 0 || comboBoxPresets.Items.Count == 0;
			}
			// An index beyond the last entry leaves every entry unchecked. For example, a stored
			// value of 5 with four presets checks nothing.
			if (qualityMenuItem.DropDownItems.Count > videoQuality)
			{
				(qualityMenuItem.DropDownItems[videoQuality] as ToolStripMenuItem).Checked = true;
			}
		}

		private void OnPresetMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Clicking the entry that is already checked returns early, so the setting is not
			// rewritten and items are not collected again.
			if ((e.ClickedItem as ToolStripMenuItem).Checked)
			{
				return;
			}
			// Stores the clicked entry's position, not the preset itself, so the menu order built
			// from qualityPresets.Presets must stay stable for the saved setting to keep meaning the
			// same preset.
			GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), qualityMenuItem.DropDownItems.IndexOf(e.ClickedItem));
			// The index is saved first, then the preset is applied, and the downloadable items are
			// then collected again.
			ApplySelectedPreset();
			CollectDownloadableItems();
		}

		private void OpenWebPage(object sender, EventArgs e)
		{
			string url = StringTable.StringTable.GetString(25340);

			// Any nonzero return from OpenUrlInBrowser counts as failure, and the URL is logged
			// between two string-table fragments.
			if (AlnoZa.Utils.NetUtils.OpenUrlInBrowser(url) != 0)
			{
				Log.Error(StringTable.StringTable.GetString(25416) + url + StringTable.StringTable.GetString(25458));
			}
		}

		private void OnReportLogClick(object sender, EventArgs e)
		{
			Functions.RunLogReport();
		}

		private void OnSysReportClick(object sender, EventArgs e)
		{
			// Application.Exit returns to the caller, so the report tool is still launched after
			// the form closes.
			Close();
			Application.Exit();
			AlnoZa.Utils.Functions.LaunchTool(Programs.ToolID.BRARENIASysReport, StringTable.StringTable.GetString(25486), false);
		}

		private void OnGetTagsClick(object sender, EventArgs e)
		{
			// For a multi-item that has info with sub-items, only its completed sub-items are
			// gathered and the parent itself is skipped. A multi-item with null UserData or no
			// sub-items goes to the else branch and is judged by its own state.
			List<DliItem> items = new List<DliItem>();

			foreach (DliItem item in downloadView.Items)
			{
				if (item.IsMultiItem && item.UserData != null
					&& (item.UserData as DliItemInfo).SubItems.Count > 0)
				{
					foreach (DliItem subItem in (item.UserData as DliItemInfo).SubItems)
					{
						if (subItem.State == DliItem.ItemState.Completed)
						{
							items.Add(subItem);
						}
					}
				}
				else
				{
					if (item.State == DliItem.ItemState.Completed)
					{
						items.Add(item);
					}
				}
			}

			// Nothing happens when no completed item is found.
			if (items.Count > 0)
			{
				tagsForm = new GettingTagsForm(this);
				tagsForm.IsAutoClosing = true;
				// The worker thread receives the same list object, and it is started before the
				// modal form appears. The form is set to close by itself, and its caption uses the
				// first collected item's Title.
				Thread t = new Thread(ScanDownloadedItems);
				t.Start(items);
				tagsForm.ShowModal(items[0].Title);
			}
		}

		#endregion ToolStripMenu
	}
}
