using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// The playlist dialog's constructor, controls, state and the members Main calls. InitializeComponent
	/// (PlaylistForm.InitializeComponent.cs) takes the texts from PlaylistForm.resx; the layout is set here.
	/// </summary>
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		#region Controls

		IContainer components;
		ContextMenuStrip contextMenu, listViewMenu;
		ToolStripMenuItem copyTitlesMenuItem, openMenuItem, openUrlsMenuItem, sortMenuItem, sortByIdMenuItem, sortByTitleMenuItem,
			sortByDurationMenuItem, sortBySizeMenuItem, sortByUploadDateMenuItem, retryFailedMenuItem, notifyUrlMenuItem, moveDownMenuItem,
			removeMenuItem, reloadMenuItem, openFolderMenuItem, exportMenuItem, tagsMenuItem, selectAllMenuItem,
			selectAllItemsMenuItem, checkAllMenuItem, deselectAllMenuItem, selectSelectedMenuItem, deselectSelectedMenuItem,
			invertSelectionMenuItem;
		ToolStripSeparator separator1, separator2, separator3, separator4, separator5, separator6, separator7, separator8, separator9;
		Timer timer;
		SaveFileDialog saveFileDialog;
		CheckBox checkAllBox;
		Label infoLabel, lineLabel;
		Button confirmButton;
		Dl2View playlistView;
		SearchTextBox searchBox;
		SkinListView itemListView;
		ColumnHeader columnHeader1, columnHeader2, columnHeader3, columnHeader4;

		#endregion

		#region State

		/// <summary>The playlist's own item (the row of the main list) and its info with the videos (SubItems).</summary>
		DliItem currentItem;
		DliItemInfo playlistInfo;
		/// <summary>Pause and resume of a video; Main gives none.</summary>
		TaskActionClickDelegate pauseAction, startAction;
		TaskActionClickDelegate learnMoreAction, restartAction;
		event VoidStringDelegate UrlSelected;
		PropsProvider ConfigReader;
		ILogWriter ErrorLogger { get { return DvsMain.Log; } }

		#endregion

		public PlaylistForm(PropsProvider provider)
		{
			ConfigReader = provider;
			InitializeComponent();
			LayoutControls();
			this.searchBox.TextChanged += new EventHandler(this.OnSearchTextChanged);
			this.playlistView.KeyPress += new KeyPressEventHandler(this.OnSearchKeyPress);
			this.itemListView.KeyPress += new KeyPressEventHandler(this.OnSearchKeyPress);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		void LayoutControls()
		{
			AnchorStyles all = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			AnchorStyles bottomLeft = AnchorStyles.Bottom | AnchorStyles.Left;
			this.ClientSize = new Size(640, 480);
			this.MinimumSize = new Size(480, 320);
			this.StartPosition = FormStartPosition.CenterParent;
			this.searchBox.SetBounds(10, 10, 300, 22);
			this.checkAllBox.SetBounds(10, 40, 300, 20);
			this.playlistView.SetBounds(10, 64, 620, 350);
			this.itemListView.SetBounds(10, 64, 620, 350);
			this.playlistView.Anchor = this.itemListView.Anchor = all;
			this.lineLabel.SetBounds(10, 424, 620, 1);
			this.lineLabel.Anchor = bottomLeft | AnchorStyles.Right;
			this.infoLabel.SetBounds(10, 440, 400, 20);
			this.infoLabel.Anchor = bottomLeft;
			this.confirmButton.SetBounds(540, 436, 90, 28);
			this.confirmButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.columnHeader1.Width = 330;
			this.columnHeader2.Width = this.columnHeader3.Width = this.columnHeader4.Width = 90;
			this.timer.Interval = 1000;
		}

		#region What Main calls

		public bool Blind
		{
			get { return this.playlistView.Blind; }
			set { this.playlistView.Blind = value; }
		}

		/// <summary>A video's link to be downloaded again (the Download again command).</summary>
		public event VoidStringDelegate RedownloadActionClick { add { UrlSelected += value; } remove { UrlSelected -= value; } }

		/// <summary>Told with the playlist's item when no video is left to download and some are done.</summary>
		public event TaskActionClickDelegate CancelActionClick { add { restartAction += value; } remove { restartAction -= value; } }

		/// <summary>A failed video's Learn more button.</summary>
		public event TaskActionClickDelegate LearnMoreActionClick { add { learnMoreAction += value; } remove { learnMoreAction -= value; } }

		/// <summary>A video to be detected again, with all its formats.</summary>
		public event TaskActionClickDelegate showAllFormatsClick;

		public event TagsClickDelegate TagsButtonClick;

		/// <summary>The format chosen in the main window is to be applied to the videos.</summary>
		public event VoidDelegate setDefaultFormatClick;

		/// <summary>Lists the playlist item's videos; OK leaves the checked ones and their formats in the item's info.</summary>
		public DialogResult ShowDialog(DliItem item, string outputFolder, IList<Preset> presets, Preset selected)
		{
			SetPlaylist(item, outputFolder);
			return ShowDialog();
		}

		/// <summary>The videos highlighted in the list shown.</summary>
		public IList<DliItem> GetSelectedVideoItems()
		{
			List<DliItem> items = new List<DliItem>();
			if (this.IsSimplifiedPlaylist())
			{
				foreach (ListViewItem row in this.itemListView.SelectedItems)
					items.Add((DliItem)row.Tag);
			}
			else
				items.AddRange(this.playlistView.SelectedItems);
			return items;
		}

		/// <summary>A video with this engine id has reached its end: its row shows the new state.</summary>
		public void DisableControls(ulong id)
		{
			if (this.playlistInfo == null || this.playlistInfo.SubItems == null)
				return;
			if (this.playlistInfo.SubItems.Exists(item => item.UserData is DliItemInfo && ((DliItemInfo)item.UserData).Id == id))
			{
				this.RefreshControl(this.ActiveListControl);
				this.UpdateVideosInfo();
			}
		}

		#endregion
	}
}
