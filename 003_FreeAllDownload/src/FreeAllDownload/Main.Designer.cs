using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		#region Settings names

		/// <summary>Names of the program's own settings (the family's shared ones are Defs.PN).</summary>
		public enum PreferenceKeys
		{
			AddArtWork, AddToFFCtxMenu, AddToIECtxMenu, AskAboutItunesUnsupportedFiles, AskToPasteAddedUrls, AskToPastePlaylist,
			AudioOnlyOptimizedDetection, AutoDownload, AutoRedownloadFailedVideos, ClearHistoryIndex, ConversionAfterDownload,
			ConversionNeeded, ConversionPriority, CreateFolderForPlaylist, DateFormat, DontShow3rdPartyWarning, DownloadMaxSpeed,
			DownloadSubtitles, EnableAcceleratedDownload, EnableExtraDebugLogs, EnableTestLogs, EnumerateOutputFileNames,
			FIFOProcessing, FullDetection, HistoryFormHeight, HistoryFormLocation, IncludeAuthorName, IncludeResolutionStandard,
			LastClearHistoryTme, LimitDownloadTo3threads, LimitTitleSize, MaxTitleLength, MaxVideoCountForPlaylist,
			MinimizeToSystemTray, MoreYTPrograms, NameFormatOrder, NeedAccount, NicoVideoLogin, NicoVideoPasswd,
			NonVisualAccessSupport, NotifyAboutRunningAvg, NumberOfConnections, NumberOfConnectionsThroughProxy,
			OverrideExistingFiles, ParseDMPlaylists, PasteAddedUrls, PasteVideoAsPlaylist, PreferMP4, ReplaceUmlauts,
			ReverseEnumeration, SaveCover, SaveDownloadList, SaveHistory, SeparateEnumeration, Show3DFormats, ShowPopularMenu,
			SimplifiedPlaylist, SkipDownloading, SlotsForContentDownload, SlotsForConversion, SlotsForInfoDownload,
			StartViewMode, UseYTTitle
		}

		public const string DEFAULT_DATE_FORMAT = "yyyy-MM-dd";
		public const int DEFAULT_MAX_TITLE_SIZE = 100;
		public const int DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST = 200;
		public const int DEFAULT_NR_OF_CONNECTIONS = 4;
		public const int DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY = 1;
		public const int DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION = 8;

		#endregion

		#region State

		/// <summary>A link passed on the command line; it is added to the list once the window shows.</summary>
		internal string m_sUrlFromTheCommandLine;

		AlnoZa.Utils.Programs.ID appId;
		int defaultSlots, defaultConnections, slotsForInfoDownload, slotsForConversion;
		LicenseHelper.LicenseState cachedLicenseState;
		PresetCollection presets, qualityPresets;
		/// <summary>Layout numbers: 0 the normal client width, 1 the widest the window gets when maximised.</summary>
		LayoutStore layoutStore = new LayoutStore(800, 1024);
		// Static: the WM_GETMINMAXINFO routine (Main.CleanCode) is static.
		static int MaximizedModeMaxWidth, MaximizedModeLeft;
		int DefaultHeight;
		StartupControl startupControl;
		IntPtr clipboardNext;

		#endregion

		public Main()
		{
			InitializeComponent();
			appId = AlnoZa.Utils.Programs.GetProgramID(Id);
			presets = PresetCollection.Load("Conversion");
			qualityPresets = PresetCollection.Load("Quality");
			// LoadSettings sets the slot and connection counts that RegisterDefaultSettings stores as defaults.
			LoadSettings();
			RegisterDefaultSettings();
			CreateDownloadQueue();
			updateChecker = new UpdateChecker(this);
			InitializeMainView();
			SetTimerClearHistory();
			cleanupTimer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Controls

		IContainer components;
		MenuStrip mainMenu;
		ToolStripMenuItem downloadsMenu, settingsMenu, helpMenu, moreProgramsMenu, footerMenuItem;
		ToolStripSeparator popularMenuSeparator;
		ToolStripMenuItem ProgramMenuItem01, ProgramMenuItem02, ProgramMenuItem03, ProgramMenuItem04, ProgramMenuItem05,
			ProgramMenuItem07, ProgramMenuItem08, ProgramMenuItem11, ProgramMenuItem12, ProgramMenuItem13, ProgramMenuItem14,
			ProgramMenuItem15, ProgramMenuItem16, ProgramMenuItem17, ProgramMenuItem18, ProgramMenuItem19, ProgramMenuItem20,
			ProgramMenuItem21, ProgramMenuItem22, ProgramMenuItem23, ProgramMenuItem24, ProgramMenuItem25, ProgramMenuItem26,
			ProgramMenuItem27, ProgramMenuItem28, ProgramMenuItem06, ProgramMenuItem09, ProgramMenuItem10;
		ToolStripMenuItem menuItemPause, menuItemResume, stopMenuItem, menuItemResumeSelected, menuItemPauseSelected, retryMenuItem,
			openFolderMenuItem2, menuItemHistory, menuItemClearList, menuItemDelete, menuItemSelectAll, menuItemOpenFolder;
		ToolStripMenuItem menuItemAutoDownload, menuItemShutDown, menuItemDownloadSubtitles, menuItemFullDetection, menuItemSkipDownloading;
		ToolStripMenuItem menuItemActivated, menuItemBuy;
		ContextMenuStrip itemMenu, contextMenu;
		ToolStripMenuItem pasteMenuItem, resumeMenuItem, moveUpMenuItem, moveDownMenuItem, retryFailedMenuItem, clearMenuItem,
			removeMenuItem, deleteMenuItem, cancelMenuItem, redetectMenuItem, openFileMenuItem, downloadMenuItem, queueMenuItem,
			presetsMenuItem, qualityMenuItem, openFolderMenuItem, copyTitlesMenuItem, copyUrlsMenuItem, browserMenuItem;
		ToolStripMenuItem exportMenuItem, importMenuItem, clearHistoryMenuItem, exitMenuItem;
		ToolStripMenuItem optionsMenuItem, homePageMenuItem, supportMenuItem, twitterMenuItem, facebookMenuItem, googlePlusMenuItem, donateMenuItem;
		LinkLabel proxyLink;
		ToolStripMenuItem exportUrlsMenuItem, webPageMenuItem, reportLogMenuItem, sysReportMenuItem;
		ToolStripMenuItem troubleshooterMenuItem, renameMenuItem, statisticsMenuItem, getTagsMenuItem;
		PictureBox logoPictureBox;
		Button pasteButton, actionButton, pauseButton;
		ComboBox comboBoxPresets;
		ImageButton menuButton, tagsButton, helpButton, closeButton;
		LinkLabel helpLink, helpLink2, accountLink;
		Panel emptyPanel, contentPanel, statusPanel;
		Label emptyLabel, titleLabel, statusLabel;
		ProgressBar progressBar;
		/// <summary>The ad banner above the status bar; the ad service serves none, so it stays hidden.</summary>
		AdsHelper.WebBanner webBanner;
		Timer refreshTimer, refreshTimer2, refreshTimer3, cleanupTimer;
		NotifyIcon trayIcon;
		SaveFileDialog saveDialog;
		OpenFileDialog openDialog;
		Timer bannerTimer;
		ToolStripMenuItem updatesMenuItem;
		LinkLabel updateLink;

		static ToolStripMenuItem NewItem(string text, params ToolStripItem[] items)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text);
			item.DropDownItems.AddRange(items);
			return item;
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.SuspendLayout();

			this.ProgramMenuItem01 = NewItem("Program 1"); this.ProgramMenuItem02 = NewItem("Program 2");
			this.ProgramMenuItem03 = NewItem("Program 3"); this.ProgramMenuItem04 = NewItem("Program 4");
			this.ProgramMenuItem05 = NewItem("Program 5"); this.ProgramMenuItem06 = NewItem("Program 6");
			this.ProgramMenuItem07 = NewItem("Program 7"); this.ProgramMenuItem08 = NewItem("Program 8");
			this.ProgramMenuItem09 = NewItem("Program 9"); this.ProgramMenuItem10 = NewItem("Program 10");
			this.ProgramMenuItem11 = NewItem("Program 11"); this.ProgramMenuItem12 = NewItem("Program 12");
			this.ProgramMenuItem13 = NewItem("Program 13"); this.ProgramMenuItem14 = NewItem("Program 14");
			this.ProgramMenuItem15 = NewItem("Program 15"); this.ProgramMenuItem16 = NewItem("Program 16");
			this.ProgramMenuItem17 = NewItem("Program 17"); this.ProgramMenuItem18 = NewItem("Program 18");
			this.ProgramMenuItem19 = NewItem("Program 19"); this.ProgramMenuItem20 = NewItem("Program 20");
			this.ProgramMenuItem21 = NewItem("Program 21"); this.ProgramMenuItem22 = NewItem("Program 22");
			this.ProgramMenuItem23 = NewItem("Program 23"); this.ProgramMenuItem24 = NewItem("Program 24");
			this.ProgramMenuItem25 = NewItem("Program 25"); this.ProgramMenuItem26 = NewItem("Program 26");
			this.ProgramMenuItem27 = NewItem("Program 27"); this.ProgramMenuItem28 = NewItem("Program 28");
			this.moreProgramsMenu = NewItem("More programs", this.ProgramMenuItem01, this.ProgramMenuItem02, this.ProgramMenuItem03,
				this.ProgramMenuItem04, this.ProgramMenuItem05, this.ProgramMenuItem06, this.ProgramMenuItem07, this.ProgramMenuItem08,
				this.ProgramMenuItem09, this.ProgramMenuItem10, this.ProgramMenuItem11, this.ProgramMenuItem12, this.ProgramMenuItem13,
				this.ProgramMenuItem14, this.ProgramMenuItem15, this.ProgramMenuItem16, this.ProgramMenuItem17, this.ProgramMenuItem18,
				this.ProgramMenuItem19, this.ProgramMenuItem20, this.ProgramMenuItem21, this.ProgramMenuItem22, this.ProgramMenuItem23,
				this.ProgramMenuItem24, this.ProgramMenuItem25, this.ProgramMenuItem26, this.ProgramMenuItem27, this.ProgramMenuItem28);

			this.menuItemPause = NewItem("Pause"); this.menuItemResume = NewItem("Resume"); this.stopMenuItem = NewItem("Stop");
			this.menuItemResumeSelected = NewItem("Resume selected"); this.menuItemPauseSelected = NewItem("Pause selected"); this.retryMenuItem = NewItem("Retry failed");
			this.openFolderMenuItem2 = NewItem("Open folder"); this.menuItemHistory = NewItem("History");
			this.menuItemClearList = NewItem("Clear list"); this.menuItemDelete = NewItem("Delete files");
			this.menuItemSelectAll = NewItem("Select all"); this.menuItemOpenFolder = NewItem("Open output folder");
			this.clearHistoryMenuItem = NewItem("Clear history"); this.exportMenuItem = NewItem("Export list...");
			this.importMenuItem = NewItem("Import list..."); this.exitMenuItem = NewItem("Exit");
			this.downloadsMenu = NewItem("Downloads", this.menuItemPause, this.menuItemResume, this.stopMenuItem, this.menuItemResumeSelected,
				this.menuItemPauseSelected, this.retryMenuItem, new ToolStripSeparator(), this.openFolderMenuItem2, this.menuItemOpenFolder,
				this.menuItemSelectAll, this.menuItemClearList, this.menuItemDelete, this.menuItemHistory, this.clearHistoryMenuItem,
				new ToolStripSeparator(), this.exportMenuItem, this.importMenuItem, new ToolStripSeparator(), this.exitMenuItem);

			this.menuItemAutoDownload = NewItem("Download automatically"); this.menuItemShutDown = NewItem("Shut down when done");
			this.menuItemDownloadSubtitles = NewItem("Download subtitles"); this.menuItemFullDetection = NewItem("Full detection");
			this.menuItemSkipDownloading = NewItem("Skip downloading"); this.languageMenu = NewItem("Language");
			this.settingsMenu = NewItem("Settings", this.menuItemAutoDownload, this.menuItemShutDown, this.menuItemDownloadSubtitles,
				this.menuItemFullDetection, this.menuItemSkipDownloading, new ToolStripSeparator(), this.languageMenu);

			this.footerMenuItem = NewItem("Edit list");
			this.popularMenuSeparator = new ToolStripSeparator();
			this.popularMenu = NewItem("Popular", this.popularMenuSeparator, this.footerMenuItem);

			this.menuItemActivated = NewItem("Activate"); this.menuItemBuy = NewItem("Buy");
			this.helpMenu = NewItem("Help", this.menuItemActivated, this.menuItemBuy);

			this.mainMenu = new MenuStrip();
			this.mainMenu.Items.AddRange(new ToolStripItem[] { this.downloadsMenu, this.settingsMenu, this.popularMenu, this.moreProgramsMenu, this.helpMenu });
			this.MainMenuStrip = this.mainMenu;

			this.pasteMenuItem = NewItem("Paste"); this.resumeMenuItem = NewItem("Resume");
			this.moveUpMenuItem = NewItem("Move up"); this.moveDownMenuItem = NewItem("Move down");
			this.retryFailedMenuItem = NewItem("Retry failed"); this.cancelMenuItem = NewItem("Cancel");
			this.clearMenuItem = NewItem("Clear"); this.removeMenuItem = NewItem("Remove"); this.deleteMenuItem = NewItem("Delete");
			this.redetectMenuItem = NewItem("Redetect"); this.openFileMenuItem = NewItem("Format"); this.downloadMenuItem = NewItem("Download");
			this.queueMenuItem = NewItem("Download again"); this.presetsMenuItem = NewItem("Convert to");
			this.copyTitlesMenuItem = NewItem("Copy titles"); this.copyUrlsMenuItem = NewItem("Copy links");
			this.browserMenuItem = NewItem("Open in browser");
			this.itemMenu = new ContextMenuStrip(this.components);
			this.itemMenu.Items.AddRange(new ToolStripItem[] { this.pasteMenuItem, this.cancelMenuItem, this.resumeMenuItem,
				this.retryFailedMenuItem, this.redetectMenuItem, this.queueMenuItem, new ToolStripSeparator(), this.downloadMenuItem,
				this.openFileMenuItem, this.presetsMenuItem, this.browserMenuItem, this.copyTitlesMenuItem, this.copyUrlsMenuItem,
				new ToolStripSeparator(), this.moveUpMenuItem, this.moveDownMenuItem,
				new ToolStripSeparator(), this.removeMenuItem, this.deleteMenuItem, this.clearMenuItem });
			this.contextMenu = new ContextMenuStrip(this.components);

			// The download list's commands (Main.ItemCommands).
			this.itemMenu.Opening += new CancelEventHandler(this.OnItemMenuOpening);
			this.queueMenuItem.Click += new EventHandler(this.QueueSelectedUrls);
			this.downloadMenuItem.Click += new EventHandler(this.OnDownloadAllClick);
			this.openFileMenuItem.Click += new EventHandler(this.OpenSelectedFiles);
			this.browserMenuItem.Click += new EventHandler(this.OpenSelectedInBrowser);
			this.copyTitlesMenuItem.Click += new EventHandler(this.CopySelectedTitles);
			this.copyUrlsMenuItem.Click += new EventHandler(this.CopySelectedUrls);
			this.pasteMenuItem.Click += new EventHandler(this.OnPasteClick);
			this.cancelMenuItem.Click += new EventHandler(this.HandlePauseClicked);
			this.resumeMenuItem.Click += new EventHandler(this.HandleResumeClicked);
			this.removeMenuItem.Click += new EventHandler(this.HandleRemoveSelectedClicked);
			this.deleteMenuItem.Click += new EventHandler(this.HandleRemoveSelectedClicked);
			this.clearMenuItem.Click += new EventHandler(this.HandleClearAllClicked);
			this.menuItemPauseSelected.Click += new EventHandler(this.PauseSelectedItems);
			this.menuItemClearList.Click += new EventHandler(this.HandleClearAllClicked);
			this.menuItemPause.Click += new EventHandler(this.HandlePauseClicked);
			this.menuItemResume.Click += new EventHandler(this.HandleResumeClicked);
			this.menuItemResumeSelected.Click += new EventHandler(this.ResumeSelectedItems);
			this.clearHistoryMenuItem.Click += new EventHandler(this.HandleClearHistoryClicked);
			this.exportMenuItem.Click += new EventHandler(this.ExportItemList);
			this.importMenuItem.Click += new EventHandler(this.ImportFromFile);
			this.exitMenuItem.Click += new EventHandler(this.OnCloseRequested);
			this.downloadsMenu.DropDownOpening += new EventHandler(this.OnDownloadsMenuOpening);

			this.logoPictureBox = new PictureBox { Location = new Point(12, 32), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom };
			this.pasteButton = new Button { Text = "Paste", Location = new Point(70, 40), Size = new Size(90, 30) };
			this.actionButton = new Button { Text = "Download", Location = new Point(166, 40), Size = new Size(90, 30) };
			this.pauseButton = new Button { Text = "Pause", Location = new Point(166, 40), Size = new Size(90, 30), Visible = false };
			this.comboBoxPresets = new ComboBox { Location = new Point(262, 45), Size = new Size(220, 21), DropDownStyle = ComboBoxStyle.DropDownList };

			AnchorStyles topRight = AnchorStyles.Top | AnchorStyles.Right;
			this.helpLink2 = new LinkLabel { Text = "Help", Location = new Point(740, 48), AutoSize = true, Anchor = topRight };
			this.helpButton = new ImageButton { Text = "?", Location = new Point(697, 40), Size = new Size(30, 30), Anchor = topRight };
			this.tagsButton = new ImageButton { Text = "↓", Location = new Point(661, 40), Size = new Size(30, 30), Anchor = topRight };
			this.menuButton = new ImageButton { Text = "≡", Location = new Point(625, 40), Size = new Size(30, 30), Anchor = topRight };

			this.downloadView = new Dl2View { Location = new Point(12, 88), Size = new Size(776, 350),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, ContextMenuStrip = this.itemMenu };
			this.closeButton = new ImageButton { Text = "×", Location = new Point(774, 4), Size = new Size(22, 22), Anchor = topRight };
			this.emptyLabel = new Label { Text = "Copy a link to a video, then press Paste.", Location = new Point(0, 10), Size = new Size(400, 20),
				TextAlign = ContentAlignment.MiddleCenter };
			this.emptyPanel = new Panel { Location = new Point(200, 233), Size = new Size(400, 40), Anchor = AnchorStyles.None, BackColor = SystemColors.Window };
			this.emptyPanel.Controls.Add(this.emptyLabel);
			this.titleLabel = new Label { Location = new Point(4, 4), Size = new Size(500, 20) };
			this.progressBar = new ProgressBar { Location = new Point(510, 4), Size = new Size(250, 18), Visible = false };
			this.contentPanel = new Panel { Dock = DockStyle.Top, Height = 28, Visible = false };
			this.contentPanel.Controls.AddRange(new Control[] { this.titleLabel, this.progressBar });
			this.downloadView.Controls.Add(this.contentPanel);

			this.statusLabel = new Label { Location = new Point(12, 8), Size = new Size(500, 18) };
			this.helpLink = new LinkLabel { Text = "How to download", Location = new Point(600, 8), AutoSize = true, Anchor = topRight };
			this.accountLink = new LinkLabel { Text = "Account", Location = new Point(520, 8), AutoSize = true, Anchor = topRight, Visible = false };
			this.statusPanel = new Panel { Dock = DockStyle.Bottom, Size = new Size(800, 30) };
			this.statusPanel.Controls.AddRange(new Control[] { this.statusLabel, this.accountLink, this.helpLink, this.closeButton });
			this.webBanner = new AdsHelper.WebBanner { Size = new Size(800, 60), Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Visible = false };

			this.refreshTimer = new Timer(this.components);
			this.refreshTimer2 = new Timer(this.components);
			this.refreshTimer3 = new Timer(this.components);
			this.cleanupTimer = new Timer(this.components);
			this.trayIcon = new NotifyIcon(this.components) { Icon = Properties.Resources.main_icon };
			this.saveDialog = new SaveFileDialog();
			this.openDialog = new OpenFileDialog();

			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(800, 470);
			this.MinimumSize = new Size(640, 360);
			this.Icon = Properties.Resources.main_icon;
			this.StartPosition = FormStartPosition.CenterScreen;
			// The hint lies over the list, centred on it by LayoutControls2 (Main.WindowEvents).
			this.Controls.AddRange(new Control[] { this.emptyPanel, this.downloadView, this.webBanner, this.statusPanel, this.logoPictureBox, this.pasteButton,
				this.actionButton, this.pauseButton, this.comboBoxPresets, this.menuButton, this.tagsButton, this.helpButton,
				this.helpLink2, this.mainMenu });
			// Adding links, detection and download (Main.Queue, Main.ItemControl, Main.RowActions).
			this.pasteButton.Click += new EventHandler(this.OnPasteClick);
			this.actionButton.Click += new EventHandler(this.OnDownloadAllClick);
			this.stopMenuItem.Click += new EventHandler(this.OnStopClick);
			this.retryMenuItem.Click += new EventHandler(this.OnRetryClick);
			this.downloadView.RowAction += new EventHandler<Dl2View.RowActionEventArgs>(this.OnRowAction);
			this.refreshTimer.Tick += new EventHandler(this.OnTimerTick2);
			this.refreshTimer2.Tick += new EventHandler(this.OnTimerTick);
			// The selected row's folder and the help (MainForm.cs; "?" as F1, Main.Start).
			this.openFolderMenuItem2.Click += new EventHandler(this.OnOpenOutputClick);
			this.helpLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHelpLinkClicked);
			this.helpLink2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHelpLinkClicked);
			this.helpButton.Click += (sender, e) => this.OnHelpRequested();

			// The options dialog (Main.SettingsDialog, Main.MessageDialogs) and the web pages of the Help menu (Main.SettingsDialog).
			this.optionsMenuItem = NewItem("Options...");
			this.settingsMenu.DropDownItems.Insert(0, this.optionsMenuItem);
			this.settingsMenu.DropDownItems.Insert(1, new ToolStripSeparator());
			this.optionsMenuItem.Click += new EventHandler(this.OnSettingsClick);
			this.proxyLink = new LinkLabel { Text = "Proxy settings", Location = new Point(430, 8), AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			this.statusPanel.Controls.Add(this.proxyLink);
			this.proxyLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnProxySettingsLinkClicked);
			this.homePageMenuItem = NewItem("Home page"); this.supportMenuItem = NewItem("Support");
			this.twitterMenuItem = NewItem("Twitter"); this.facebookMenuItem = NewItem("Facebook");
			this.googlePlusMenuItem = NewItem("Google+"); this.donateMenuItem = NewItem("Donate");
			this.helpMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), this.homePageMenuItem, this.supportMenuItem,
				this.twitterMenuItem, this.facebookMenuItem, this.googlePlusMenuItem, this.donateMenuItem });
			this.homePageMenuItem.Click += new EventHandler(this.OnHomePageLinkClick);
			this.supportMenuItem.Click += new EventHandler(this.OnSupportLinkClick);
			this.twitterMenuItem.Click += new EventHandler(this.OnTwitterClick);
			this.facebookMenuItem.Click += new EventHandler(this.OnFacebookClick);
			this.googlePlusMenuItem.Click += new EventHandler(this.OnGooglePlusClick);
			this.donateMenuItem.Click += new EventHandler(this.OnDonateClick);
			// Export of the links, the web page and the reports (Main.LinkMenus).
			this.exportUrlsMenuItem = NewItem("Export links...");
			this.downloadsMenu.DropDownItems.Insert(this.downloadsMenu.DropDownItems.IndexOf(this.importMenuItem), this.exportUrlsMenuItem);
			this.exportUrlsMenuItem.Click += (sender, e) => this.ExportUrlList();
			this.webPageMenuItem = NewItem("Web page"); this.reportLogMenuItem = NewItem("Send log report"); this.sysReportMenuItem = NewItem("System report");
			this.helpMenu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), this.webPageMenuItem, this.reportLogMenuItem, this.sysReportMenuItem });
			this.webPageMenuItem.Click += new EventHandler(this.OpenWebPage);
			this.reportLogMenuItem.Click += new EventHandler(this.OnReportLogClick);
			this.sysReportMenuItem.Click += new EventHandler(this.OnSysReportClick);
			// History, folder, store page, troubleshooter, rename and the menus' states (Main.MenuCommands).
			this.menuItemHistory.Click += new EventHandler(this.ShowDownloadHistory);
			this.menuItemOpenFolder.Click += new EventHandler(this.OpenOutputFolder);
			this.menuItemBuy.Click += new EventHandler(this.OpenStorePage);
			this.settingsMenu.DropDownOpening += new EventHandler(this.RefreshSettingsMenu);
			// The Settings items check themselves and write the setting named by their Tag (Main.Settings).
			this.menuItemAutoDownload.Tag = PreferenceKeys.AutoDownload.ToString(); this.menuItemShutDown.Tag = AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString();
			this.menuItemDownloadSubtitles.Tag = PreferenceKeys.DownloadSubtitles.ToString(); this.menuItemFullDetection.Tag = PreferenceKeys.FullDetection.ToString();
			this.menuItemSkipDownloading.Tag = PreferenceKeys.SkipDownloading.ToString();
			foreach (ToolStripMenuItem setting in new[] { this.menuItemAutoDownload, this.menuItemShutDown, this.menuItemDownloadSubtitles, this.menuItemFullDetection, this.menuItemSkipDownloading })
			{
				setting.CheckOnClick = true;
				setting.Click += new EventHandler(this.OnSettingsMenuItemClick);
			}
			// Activate opens the options on the Premium tab, where the key is entered (Main.Settings).
			this.menuItemActivated.Click += new EventHandler(this.OnActivateClick);
			this.helpMenu.DropDownOpening += new EventHandler(this.UpdateMenuEnabled);
			this.downloadsMenu.DropDownOpening += new EventHandler(this.UpdateSelectionMenus);
			this.downloadsMenu.DropDown.Closing += new ToolStripDropDownClosingEventHandler(this.OnMenuDropDownClosing);
			this.troubleshooterMenuItem = NewItem("Troubleshooter");
			this.helpMenu.DropDownItems.Add(this.troubleshooterMenuItem);
			this.troubleshooterMenuItem.Click += new EventHandler(this.RunTroubleshooter);
			this.renameMenuItem = NewItem("Rename");
			this.itemMenu.Items.Insert(this.itemMenu.Items.IndexOf(this.copyTitlesMenuItem), this.renameMenuItem);
			this.renameMenuItem.Click += new EventHandler(this.EditSelectedTitle);
			// The list's statistics (MainForm.cs).
			this.statisticsMenuItem = NewItem("Statistics");
			this.downloadsMenu.DropDownItems.Insert(this.downloadsMenu.DropDownItems.IndexOf(this.clearHistoryMenuItem) + 1, this.statisticsMenuItem);
			this.statisticsMenuItem.Click += new EventHandler(this.OnStatisticsClick);
			// The tags of the downloaded files looked up and written (Main.LinkMenus).
			this.getTagsMenuItem = NewItem("Get tags");
			this.helpMenu.DropDownItems.Insert(this.helpMenu.DropDownItems.IndexOf(this.sysReportMenuItem) + 1, this.getTagsMenuItem);
			this.getTagsMenuItem.Click += new EventHandler(this.OnGetTagsClick);
			// The tags button: the tags dialog for the selected downloaded files, then the tags written (MainForm.cs).
			this.tagsButton.Click += new EventHandler(this.OnTagsButtonClick);

			// The popular list (Main.StartupSettings, Main.PopularAndDrop): its menu's last item edits it, each item added queues its link.
			this.footerMenuItem.Click += new EventHandler(this.ShowPopularListDialog);
			// The history clean-up, the end of the loading look, the tray icon and the start-up panel (Main.PopularAndDrop).
			this.cleanupTimer.Tick += new EventHandler(this.OnCleanupTimerTick);
			this.refreshTimer3.Tick += new EventHandler(this.ResetLoadingState);
			this.trayIcon.MouseClick += new MouseEventHandler(this.OnTrayIconMouseClick);
			this.downloadView.MouseMove += new MouseEventHandler(this.OnStartupMouseMove);
			// A link or a file dropped on the window (or its list) is added (Main.PopularAndDrop).
			this.AllowDrop = true;
			this.downloadView.AllowDrop = true;
			foreach (Control target in new Control[] { this, this.downloadView })
			{
				target.DragEnter += new DragEventHandler(this.OnDragEnter);
				target.DragOver += new DragEventHandler(this.OnDragOver);
				target.DragDrop += new DragEventHandler(this.OnDragDrop);
			}
			// The ad banner's refresh (Main.PopularAndDrop); the ad service's stand-in serves no ads, so the banner stays hidden.
			this.bannerTimer = new Timer(this.components) { Interval = 60000 };
			this.bannerTimer.Tick += new EventHandler(this.OnBannerRefresh);
			this.bannerTimer.Start();
			// The update check from the Help menu, and the notice link of a newer version (Main.PopularAndDrop).
			this.updatesMenuItem = NewItem("Check for updates");
			this.helpMenu.DropDownItems.Add(this.updatesMenuItem);
			this.updatesMenuItem.Click += new EventHandler(this.StartWorkerThread);
			this.updateLink = new LinkLabel { Text = "A new version is available", Location = new Point(300, 8), AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right, Visible = false };
			this.statusPanel.Controls.Add(this.updateLink);
			this.updateLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnLinkClicked);

			// The window's start and layout (Main.WindowEvents).
			this.retryFailedMenuItem.Click += new EventHandler(this.OnRetryClick);
			this.Load += new EventHandler(this.HandleFormLoad);
			this.Shown += new EventHandler(this.HandleFormShown);
			this.HelpRequested += new HelpEventHandler(this.HandleHelpRequested);
			this.Resize += new EventHandler(this.HandleResize);
			this.Activated += new EventHandler(this.HandleActivated);
			this.Move += new EventHandler(this.HandleWindowMove);
			this.FormClosed += new FormClosedEventHandler(this.HandleFormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
