/*
 * Builds the playlist window: one shared context menu on both lists, resource-driven layout, event
 * wiring.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using AlnoZa.AppFx;
using AlnoZa.VideoUtils;
using AlnoZa.Controls;
using System.Threading;
using System.Drawing;

namespace FreeAllDownload 
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
    /// <summary>
    /// The confirm button is both Accept and Cancel button, so Enter and Escape close the dialog
    /// with Cancel.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaylistForm));
      this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.copyTitlesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.openUrlsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator1 = new System.Windows.Forms.ToolStripSeparator();
      this.sortMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sortByIdMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sortByTitleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sortByDurationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sortBySizeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sortByUploadDateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator2 = new System.Windows.Forms.ToolStripSeparator();
      this.retryFailedMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator3 = new System.Windows.Forms.ToolStripSeparator();
      this.notifyUrlMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.moveDownMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.removeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.reloadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator4 = new System.Windows.Forms.ToolStripSeparator();
      this.openFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator5 = new System.Windows.Forms.ToolStripSeparator();
      this.exportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator6 = new System.Windows.Forms.ToolStripSeparator();
      this.tagsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator7 = new System.Windows.Forms.ToolStripSeparator();
      this.selectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.selectAllItemsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.checkAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deselectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator8 = new System.Windows.Forms.ToolStripSeparator();
      this.selectSelectedMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deselectSelectedMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.separator9 = new System.Windows.Forms.ToolStripSeparator();
      this.invertSelectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.timer = new System.Windows.Forms.Timer(this.components);
      this.listViewMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
      this.checkAllBox = new System.Windows.Forms.CheckBox();
      this.infoLabel = new System.Windows.Forms.Label();
      this.lineLabel = new System.Windows.Forms.Label();
      this.confirmButton = new System.Windows.Forms.Button();
      this.playlistView = new AlnoZa.Controls.Dl2View();
      this.searchBox = new AlnoZa.Controls.SearchTextBox();
      this.itemListView = new AlnoZa.Controls.SkinListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
      this.contextMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // contextMenu
      // 
      this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyTitlesMenuItem,
            this.openMenuItem,
            this.openUrlsMenuItem,
            this.separator1,
            this.sortMenuItem,
            this.separator2,
            this.retryFailedMenuItem,
            this.separator3,
            this.notifyUrlMenuItem,
            this.moveDownMenuItem,
            this.removeMenuItem,
            this.reloadMenuItem,
            this.separator4,
            this.openFolderMenuItem,
            this.separator5,
            this.exportMenuItem,
            this.separator6,
            this.tagsMenuItem,
            this.separator7,
            this.selectAllMenuItem,
            this.selectAllItemsMenuItem,
            this.checkAllMenuItem,
            this.deselectAllMenuItem,
            this.separator8,
            this.selectSelectedMenuItem,
            this.deselectSelectedMenuItem,
            this.separator9,
            this.invertSelectionMenuItem});
      this.contextMenu.Name = "contextMenu";
      resources.ApplyResources(this.contextMenu, "contextMenu");
      this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuOpening);
      // 
      // copyTitlesMenuItem
      // 
      this.copyTitlesMenuItem.Name = "copyTitlesMenuItem";
      resources.ApplyResources(this.copyTitlesMenuItem, "copyTitlesMenuItem");
      this.copyTitlesMenuItem.Click += new System.EventHandler(this.CopySelectedTitles);
      // 
      // openMenuItem
      // 
      this.openMenuItem.Name = "openMenuItem";
      resources.ApplyResources(this.openMenuItem, "openMenuItem");
      this.openMenuItem.Click += new System.EventHandler(this.OnOpenMenuClick);
      // 
      // openUrlsMenuItem
      // 
      this.openUrlsMenuItem.Name = "openUrlsMenuItem";
      resources.ApplyResources(this.openUrlsMenuItem, "openUrlsMenuItem");
      this.openUrlsMenuItem.Click += new System.EventHandler(this.OpenSelectedUrls);
      // 
      // separator1
      // 
      this.separator1.Name = "separator1";
      resources.ApplyResources(this.separator1, "separator1");
      // 
      // sortMenuItem
      // 
      this.sortMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortByIdMenuItem,
            this.sortByTitleMenuItem,
            this.sortByDurationMenuItem,
            this.sortBySizeMenuItem,
            this.sortByUploadDateMenuItem});
      this.sortMenuItem.Name = "sortMenuItem";
      resources.ApplyResources(this.sortMenuItem, "sortMenuItem");
      this.sortMenuItem.DropDownOpening += new System.EventHandler(this.OnSortMenuOpening);
      // 
      // sortByIdMenuItem
      // 
      this.sortByIdMenuItem.Name = "sortByIdMenuItem";
      resources.ApplyResources(this.sortByIdMenuItem, "sortByIdMenuItem");
      this.sortByIdMenuItem.Click += new System.EventHandler(this.OnSortById);
      // 
      // sortByTitleMenuItem
      // 
      this.sortByTitleMenuItem.Name = "sortByTitleMenuItem";
      resources.ApplyResources(this.sortByTitleMenuItem, "sortByTitleMenuItem");
      this.sortByTitleMenuItem.Click += new System.EventHandler(this.OnSortByTitle);
      // 
      // sortByDurationMenuItem
      // 
      this.sortByDurationMenuItem.Name = "sortByDurationMenuItem";
      resources.ApplyResources(this.sortByDurationMenuItem, "sortByDurationMenuItem");
      this.sortByDurationMenuItem.Click += new System.EventHandler(this.OnSortByDuration);
      // 
      // sortBySizeMenuItem
      // 
      this.sortBySizeMenuItem.Name = "sortBySizeMenuItem";
      resources.ApplyResources(this.sortBySizeMenuItem, "sortBySizeMenuItem");
      this.sortBySizeMenuItem.Click += new System.EventHandler(this.OnSortBySize);
      // 
      // sortByUploadDateMenuItem
      // 
      this.sortByUploadDateMenuItem.Name = "sortByUploadDateMenuItem";
      resources.ApplyResources(this.sortByUploadDateMenuItem, "sortByUploadDateMenuItem");
      this.sortByUploadDateMenuItem.Click += new System.EventHandler(this.OnSortByUploadDate);
      // 
      // separator2
      // 
      this.separator2.Name = "separator2";
      resources.ApplyResources(this.separator2, "separator2");
      // 
      // retryFailedMenuItem
      // 
      this.retryFailedMenuItem.Name = "retryFailedMenuItem";
      resources.ApplyResources(this.retryFailedMenuItem, "retryFailedMenuItem");
      this.retryFailedMenuItem.Click += new System.EventHandler(this.OnRetryFailedMenuClick);
      // 
      // separator3
      // 
      this.separator3.Name = "separator3";
      resources.ApplyResources(this.separator3, "separator3");
      // 
      // notifyUrlMenuItem
      // 
      this.notifyUrlMenuItem.Name = "notifyUrlMenuItem";
      resources.ApplyResources(this.notifyUrlMenuItem, "notifyUrlMenuItem");
      this.notifyUrlMenuItem.Click += new System.EventHandler(this.NotifySelectedUrl);
      // 
      // moveDownMenuItem
      // 
      this.moveDownMenuItem.Name = "moveDownMenuItem";
      resources.ApplyResources(this.moveDownMenuItem, "moveDownMenuItem");
      this.moveDownMenuItem.Click += new System.EventHandler(this.OnMoveDownMenuClick);
      // 
      // removeMenuItem
      // 
      resources.ApplyResources(this.removeMenuItem, "removeMenuItem");
      this.removeMenuItem.Name = "removeMenuItem";
      this.removeMenuItem.Click += new System.EventHandler(this.RemoveSelectedVideos);
      // 
      // reloadMenuItem
      // 
      resources.ApplyResources(this.reloadMenuItem, "reloadMenuItem");
      this.reloadMenuItem.Name = "reloadMenuItem";
      this.reloadMenuItem.Click += new System.EventHandler(this.ReloadVideoItems);
      // 
      // separator4
      // 
      this.separator4.Name = "separator4";
      resources.ApplyResources(this.separator4, "separator4");
      // 
      // openFolderMenuItem
      // 
      this.openFolderMenuItem.Name = "openFolderMenuItem";
      resources.ApplyResources(this.openFolderMenuItem, "openFolderMenuItem");
      this.openFolderMenuItem.Click += new System.EventHandler(this.OpenSelectedFolder);
      // 
      // separator5
      // 
      this.separator5.Name = "separator5";
      resources.ApplyResources(this.separator5, "separator5");
      // 
      // exportMenuItem
      // 
      this.exportMenuItem.Name = "exportMenuItem";
      resources.ApplyResources(this.exportMenuItem, "exportMenuItem");
      this.exportMenuItem.Click += new System.EventHandler(this.ExportPlaylist);
      // 
      // separator6
      // 
      this.separator6.Name = "separator6";
      resources.ApplyResources(this.separator6, "separator6");
      // 
      // tagsMenuItem
      // 
      this.tagsMenuItem.Name = "tagsMenuItem";
      resources.ApplyResources(this.tagsMenuItem, "tagsMenuItem");
      this.tagsMenuItem.Click += new System.EventHandler(this.OnTagsMenuClick);
      // 
      // separator7
      // 
      this.separator7.Name = "separator7";
      resources.ApplyResources(this.separator7, "separator7");
      // 
      // selectAllMenuItem
      // 
      this.selectAllMenuItem.Name = "selectAllMenuItem";
      resources.ApplyResources(this.selectAllMenuItem, "selectAllMenuItem");
      this.selectAllMenuItem.Click += new System.EventHandler(this.OnSelectAllMenu);
      // 
      // selectAllItemsMenuItem
      // 
      this.selectAllItemsMenuItem.Name = "selectAllItemsMenuItem";
      resources.ApplyResources(this.selectAllItemsMenuItem, "selectAllItemsMenuItem");
      this.selectAllItemsMenuItem.Click += new System.EventHandler(this.SelectAllItems);
      // 
      // checkAllMenuItem
      // 
      this.checkAllMenuItem.Name = "checkAllMenuItem";
      resources.ApplyResources(this.checkAllMenuItem, "checkAllMenuItem");
      this.checkAllMenuItem.Click += new System.EventHandler(this.OnCheckAllMenuClick);
      // 
      // deselectAllMenuItem
      // 
      this.deselectAllMenuItem.Name = "deselectAllMenuItem";
      resources.ApplyResources(this.deselectAllMenuItem, "deselectAllMenuItem");
      this.deselectAllMenuItem.Click += new System.EventHandler(this.OnDeselectAllMenu);
      // 
      // separator8
      // 
      this.separator8.Name = "separator8";
      resources.ApplyResources(this.separator8, "separator8");
      // 
      // selectSelectedMenuItem
      // 
      this.selectSelectedMenuItem.Name = "selectSelectedMenuItem";
      resources.ApplyResources(this.selectSelectedMenuItem, "selectSelectedMenuItem");
      this.selectSelectedMenuItem.Click += new System.EventHandler(this.OnSelectSelectedItems);
      // 
      // deselectSelectedMenuItem
      // 
      this.deselectSelectedMenuItem.Name = "deselectSelectedMenuItem";
      resources.ApplyResources(this.deselectSelectedMenuItem, "deselectSelectedMenuItem");
      this.deselectSelectedMenuItem.Click += new System.EventHandler(this.OnDeselectSelectedItems);
      // 
      // separator9
      // 
      this.separator9.Name = "separator9";
      resources.ApplyResources(this.separator9, "separator9");
      // 
      // invertSelectionMenuItem
      // 
      this.invertSelectionMenuItem.Name = "invertSelectionMenuItem";
      resources.ApplyResources(this.invertSelectionMenuItem, "invertSelectionMenuItem");
      this.invertSelectionMenuItem.Click += new System.EventHandler(this.InvertSelection);
      // 
      // timer
      // 
      this.timer.Tick += new System.EventHandler(this.OnTimerTick);
      // 
      // listViewMenu
      // 
      this.listViewMenu.Name = "listViewMenu";
      resources.ApplyResources(this.listViewMenu, "listViewMenu");
      this.listViewMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.OnMenuClosing);
      // 
      // saveFileDialog
      // 
      this.saveFileDialog.DefaultExt = "";
      // 
      // checkAllBox
      // 
      resources.ApplyResources(this.checkAllBox, "checkAllBox");
      this.checkAllBox.Name = "checkAllBox";
      this.checkAllBox.UseVisualStyleBackColor = true;
      this.checkAllBox.Click += new System.EventHandler(this.OnCheckAllBoxClick);
      // 
      // infoLabel
      // 
      resources.ApplyResources(this.infoLabel, "infoLabel");
      this.infoLabel.Name = "infoLabel";
      // 
      // lineLabel
      // 
      resources.ApplyResources(this.lineLabel, "lineLabel");
      this.lineLabel.BackColor = System.Drawing.Color.FromArgb(211, 211, 212);
      this.lineLabel.Name = "lineLabel";
      // 
      // confirmButton
      // 
      resources.ApplyResources(this.confirmButton, "confirmButton");
      this.confirmButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.confirmButton.Name = "confirmButton";
      this.confirmButton.UseVisualStyleBackColor = true;
      this.confirmButton.Click += new System.EventHandler(this.OnConfirmClick);
      // 
      // playlistView
      // 
      resources.ApplyResources(this.playlistView, "playlistView");
      this.playlistView.BackColor = System.Drawing.Color.White;
      this.playlistView.Blind = false;
      this.playlistView.CheckingMode = true;
      this.playlistView.ContextMenuStrip = this.contextMenu;
      this.playlistView.DisplayProgressInStatus = true;
      this.playlistView.ForeColor = System.Drawing.Color.Black;
      this.playlistView.HistoryMode = false;
      this.playlistView.ItemBackgroundImage = ((System.Drawing.Image)(resources.GetObject("itemListView.ItemBackgroundImage")));
      this.playlistView.Name = "playlistView";
      this.playlistView.Position = 0F;
      this.playlistView.RefreshUpdateOnItemCountChanged = true;
      this.playlistView.TabStop = false;
      this.playlistView.RowAction += new System.EventHandler<AlnoZa.Controls.Dl2View.RowActionEventArgs>(this.OnRowAction);
      // 
      // searchBox
      // 
      resources.ApplyResources(this.searchBox, "searchBox");
      this.searchBox.BackColor = System.Drawing.Color.White;
      this.searchBox.Name = "searchBox";
      // 
      // itemListView
      // 
      resources.ApplyResources(this.itemListView, "itemListView");
      this.itemListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.itemListView.CheckBoxes = true;
      this.itemListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
      this.itemListView.ContextMenuStrip = this.contextMenu;
      this.itemListView.DrawBackgroundImage = true;
      this.itemListView.FullRowSelect = true;
      this.itemListView.Name = "itemListView";
      this.itemListView.UseCompatibleStateImageBehavior = false;
      this.itemListView.View = System.Windows.Forms.View.Details;
      this.itemListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
      this.itemListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // columnHeader2
      // 
      resources.ApplyResources(this.columnHeader2, "columnHeader2");
      // 
      // columnHeader3
      // 
      resources.ApplyResources(this.columnHeader3, "columnHeader3");
      // 
      // columnHeader4
      // 
      resources.ApplyResources(this.columnHeader4, "columnHeader4");
      // 
      // PlaylistForm
      // 
      this.AcceptButton = this.confirmButton;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this.confirmButton;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.itemListView);
      this.Controls.Add(this.searchBox);
      this.Controls.Add(this.checkAllBox);
      this.Controls.Add(this.infoLabel);
      this.Controls.Add(this.lineLabel);
      this.Controls.Add(this.confirmButton);
      this.Controls.Add(this.playlistView);
      this.Name = "PlaylistForm";
      this.ShowInTaskbar = false;
      this.Activated += new System.EventHandler(this.OnViewActivated);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
      this.Shown += new System.EventHandler(this.OnFormShown);
      this.Resize += new System.EventHandler(this.OnFormResize);
      this.contextMenu.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
	}
}
