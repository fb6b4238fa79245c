/*
 * Sets up the main download window and its menus. InitializeMainView places the form on the
 * primary screen and creates a hidden startup panel inside the download view. It also loads button
 * and menu images through string-table keys, hooks the window into the clipboard viewer chain, and
 * then builds the preset and top menus before the final layout pass. Closing the startup panel
 * swaps it for the empty panel and lays the controls out again. Program entries added from stored
 * preferences launch the executable path kept in their Tag. LoadPresetList rebuilds the preset
 * combo box from two fixed entries and restores the earlier selection or a stored index.
 */
using System;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using System.Collections.Generic;
using AlnoZa.Controls;
using AlnoZa.VideoUtils;
using AlnoZa.Presets;
using AlnoZa.AppFx;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace FreeAllDownload
{
	public partial class Main : AlnoZa.AppFx.DvsMain
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeMainView()
		{
			if (Log.IsDebugEnabled)
				Log.Debug(StringTable.StringTable.Get(1966));

			// The maximum width for maximized mode is read from entry 1 of layoutStore and cast to
			// int.
			MaximizedModeMaxWidth = (int)this.layoutStore.Get(1);
			Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
			// Centres the form horizontally using integer division. For example, a 1920-pixel work
			// area and an 800-pixel form give 960 - 400 = 560.
			MaximizedModeLeft = workArea.Width / 2 - this.Width / 2;
			// The height is captured before LayoutControls2 and LayoutControls run, so it is the
			// form's height before either layout pass.
			DefaultHeight = this.Height;

			// The startup panel is created hidden inside downloadView. Its onClose event leads to
			// OnStartupClosed, which hides it again and shows emptyPanel.
			this.startupControl = new StartupControl(StartupControl.ViewMode.OnlyPremium);
			this.startupControl.Parent = this.downloadView;
			this.startupControl.onClose += new VoidDelegate(this.OnStartupClosed);
			this.startupControl.Visible = false;

			this.LayoutControls2();

			this.ShortTitle(this.controller.PropMan[AlnoZa.AppFx.DvsMain.App_Title_PN]);

			this.helpLink.Visible = false;
			this.helpLink2.Visible = false;
			this.statusLabel.Visible = false;

			this.downloadView.SetLogger(AlnoZa.AppFx.Logger.GetLogger(typeof(AlnoZa.Controls.Dl2View).ToString()));

			// Reading this.Handle creates the window handle if it does not exist yet. The handle
			// returned by the call is kept in clipboardNext.
			this.clipboardNext = AlnoZa.Utils.WinApi.SetClipboardViewer(this.Handle);

			this.menuButton.ImageNorm = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(1992));
			this.helpButton.ImageNorm = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2012));
			this.tagsButton.ImageNorm = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2028));
			this.closeButton.ImageNorm = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2046));
			this.logoPictureBox.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2068));

			// For these three program IDs, the popular menu is removed from mainMenu before the
			// other menus are built.
			if (appId == AlnoZa.Utils.Programs.ID.FreeDailymotionDownload
				|| appId == AlnoZa.Utils.Programs.ID.FreeNicoVideoDownload
				|| appId == AlnoZa.Utils.Programs.ID.FreeInstagramDownload)
				this.mainMenu.Items.Remove(this.popularMenu);

			this.RebuildPresetMenu();
			this.BuildTopMenu();
			this.SetProgramMenuImages();
			this.LayoutControls();
			this.SetComboEnabled(true);

			if (Log.IsDebugEnabled)
				Log.Debug(StringTable.StringTable.Get(2082));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnStartupClosed()
		{
			// The panels are switched first, and then UpdateProgramUi and LayoutControls2 run, so
			// the layout pass sees the new visibility.
			this.startupControl.Visible = false;
			this.emptyPanel.Visible = true;
			this.UpdateProgramUi();
			this.LayoutControls2();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetProgramMenuImages()
		{
			// Each program menu item gets its icon through a string-table key, in a fixed order
			// that does not follow the item numbers.
			this.ProgramMenuItem23.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2108));
			this.ProgramMenuItem24.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2132));
			this.ProgramMenuItem28.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2162));
			this.ProgramMenuItem25.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2194));
			this.ProgramMenuItem26.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2226));
			this.ProgramMenuItem27.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2254));
			this.ProgramMenuItem01.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2286));
			this.ProgramMenuItem02.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2324));
			this.ProgramMenuItem03.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2364));
			this.ProgramMenuItem04.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2388));
			this.ProgramMenuItem16.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2432));
			this.ProgramMenuItem08.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2458));
			this.ProgramMenuItem06.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2486));
			this.ProgramMenuItem12.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2528));
			this.ProgramMenuItem13.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2568));
			this.ProgramMenuItem14.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2612));
			this.ProgramMenuItem20.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2654));
			this.ProgramMenuItem21.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2688));
			this.ProgramMenuItem22.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2712));
			this.ProgramMenuItem17.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2754));
			this.ProgramMenuItem15.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2794));
			this.ProgramMenuItem07.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2830));
			this.ProgramMenuItem05.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2854));
			this.ProgramMenuItem09.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2880));
			this.ProgramMenuItem10.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2916));
			this.ProgramMenuItem11.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2956));
			this.ProgramMenuItem18.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(2992));
			this.ProgramMenuItem19.Image = AlnoZa.Resources.ResourceMgr.GetImage(StringTable.StringTable.Get(3032));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void BuildTopMenu()
		{
			string s_ins, s_other_sites;
			IList<string> list_ins;
			string html;
			ToolStripMenuItem item;

			// The preference key is a string-table prefix followed by the enum name. If propman
			// lacks this key, no menu items are added.
			s_ins = StringTable.StringTable.Get(3082) + PreferenceKeys.MoreYTPrograms.ToString();
			if (this.propman.ContainsKey(s_ins))
			{
				s_other_sites = this.propman[s_ins];
				// The value is split on every character of a string-table separator string, and
				// empty pieces are dropped.
				list_ins = s_other_sites.Split(StringTable.StringTable.Get(3092).ToCharArray(),
					StringSplitOptions.RemoveEmptyEntries);
				foreach (string cur_html in list_ins)
				{
					html = cur_html;
					// Entries with an unknown program ID, or whose executable is missing on disk,
					// are skipped.
					if (Programs.GetProgramID(html) == Programs.ID.Unknown)
						continue;
					if (!File.Exists(Programs.GetAppPath(html)))
						continue;
					// IndexOf checks the position in the full list, so a separator is added only
					// when the first listed entry passes both checks. For example, with the list
					// "a,b" where a is missing on disk, b is added with no separator.
					if (list_ins.IndexOf(html) == 0)
						this.moreProgramsMenu.DropDownItems.Add(new ToolStripSeparator());

					item = new ToolStripMenuItem(Programs.GetHumanName(html));
					// The Tag keeps the executable path that OnProgramMenuItemClick reads back.
					item.Tag = Programs.GetAppPath(html);
					item.Click += new EventHandler(this.OnProgramMenuItemClick);
					this.moreProgramsMenu.DropDownItems.Add(item);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnProgramMenuItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem clicked_item = sender as ToolStripMenuItem;
			if (clicked_item == null)
				return;
			// A Tag that is not a string becomes null here. File.Exists returns false for null, so
			// nothing is started.
			string cur_item_url = clicked_item.Tag as string;
			if (File.Exists(cur_item_url))
				System.Diagnostics.Process.Start(cur_item_url);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadPresetList()
		{
			int idx;

			// The selection is saved before Clear, which resets SelectedIndex to -1.
			idx = this.comboBoxPresets.SelectedIndex;
			this.comboBoxPresets.Items.Clear();

			// The two fixed action entries carry null presets and always open the list.
			this.comboBoxPresets.Items.Add(new ComboBoxItem<Preset>(null, AlnoZa.AppFx.Strings.GetString("PresetCreateNew")));
			this.comboBoxPresets.Items.Add(new ComboBoxItem<Preset>(null, AlnoZa.AppFx.Strings.GetString("PresetManagePresets")));

			// On the first load nothing was selected, so the saved LastPresetIndex is used. Its
			// default argument is the post-Clear SelectedIndex, which is -1.
			if (idx == -1)
				idx = this.GetProvider().get<int>(AlnoZa.AppFxApi.Defs.PN.LastPresetIndex.ToString(), this.comboBoxPresets.SelectedIndex);
			if (this.comboBoxPresets.Items.Count <= 0)
			{
				idx = -1;
			}
			else if (idx == -1 || idx > this.comboBoxPresets.Items.Count - 1)
			{
				// An index that is still -1, or one past the end, falls back to the first entry.
				// For example, a stored index of 5 with two items selects entry 0.
				idx = 0;
			}

			this.comboBoxPresets.SelectedIndex = idx;
		}
	}
}
