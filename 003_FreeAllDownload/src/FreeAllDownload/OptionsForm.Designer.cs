using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// The options dialog: its tabs and controls, the settings each control shows, and the rules of filling and
	/// saving them that the other three parts call.
	/// </summary>
	public partial class OptionsForm
	{
		public enum TabType { Proxy, Advanced, Accounts, Output, Tags, Filename, Premium, General }

		/// <summary>What a link of the dialog does (its LinkData).</summary>
		public enum LinkType { MoreDls, InstallToolbar, BuySubscription }

		/// <summary>The parts of an output file name, in the numbers NameFormatOrder stores ("0,1,2,3" by default).</summary>
		public enum NamePart { Numbering, Title, Author, ResolutionStandard, DownloadDate, UploadDate }

		static readonly string[] separators = { "-", "_", ".", " " };

		/// <summary>The separator between the parts of a file name for a SeparatorIndex; an unknown index gives the first.</summary>
		public static string GetSeparatorChar(int separatorIndex)
		{
			return separators[separatorIndex >= 0 && separatorIndex < separators.Length ? separatorIndex : 0];
		}

		#region State

		int subscriptionLinkTop;
		float dpiX;
		TabType necessaryTab = TabType.General;
		volatile bool activationPending;
		readonly ILogWriter logger = Logger.GetLogger(typeof(OptionsForm).Name);
		readonly Func<ActivationData, ActivationResult> registrationHandler;
		readonly Action linkClickedHandler;
		readonly Form parent;
		readonly IList<Preset> presets;

		#endregion

		/// <param name="parent">The main window (gives the default output folder).</param>
		/// <param name="presets">The formats the output tab offers.</param>
		/// <param name="registrationHandler">Sends an activation to the licence server; runs on a worker thread.</param>
		/// <param name="linkClickedHandler">Runs when the toolbar link is clicked.</param>
		public OptionsForm(Form parent, IList<Preset> presets, Func<ActivationData, ActivationResult> registrationHandler, Action linkClickedHandler)
		{
			this.parent = parent;
			this.presets = presets;
			this.registrationHandler = registrationHandler;
			this.linkClickedHandler = linkClickedHandler;
			InitializeComponent();
			dpiX = GetGraphics().DpiX;

			foreach (Preset preset in presets)
				presetCombo.Items.Add((preset.Extension ?? "").ToUpperInvariant());
			foreach (string separator in separators)
				separatorCombo.Items.Add("'" + separator + "'");

			Bind(m3uCheckBox, Defs.PN.CreateM3UPlaylist.ToString());
			Bind(iTunesCheckBox, Defs.PN.CreateITunesPlaylist.ToString());
			Bind(conversionPriorityComboBox, Main.PreferenceKeys.ConversionPriority.ToString());
			Bind(outputFolderBox, Defs.PN.OutputFolder.ToString());
			Bind(presetCombo, Defs.PN.DesiredVideoQuality.ToString());
			Bind(conversionCheckBox, Main.PreferenceKeys.ConversionAfterDownload.ToString());
			Bind(ieContextMenuCheckBox, Main.PreferenceKeys.AddToIECtxMenu.ToString());
			Bind(firefoxContextMenuCheckBox, Main.PreferenceKeys.AddToFFCtxMenu.ToString());
			Bind(autoPasteCheckBox, Defs.PN.AutoPasteUrl.ToString());
			Bind(acceleratedDownloadCheckBox, Main.PreferenceKeys.EnableAcceleratedDownload.ToString());
			Bind(AccelerationConnectionsUpDown, Main.PreferenceKeys.NumberOfConnections.ToString());
			Bind(AccelerateEncodingCheckBox, Defs.PN.AccelerateEncoding.ToString());
			Bind(proxyModeComboBox, Defs.CommonPN.UseProxy.ToString());
			Bind(proxyAddressBox, Defs.PN.ProxyAddress.ToString());
			Bind(proxyPortBox, Defs.PN.ProxyPort.ToString());
			Bind(proxyUserBox, Defs.PN.ProxyUserName.ToString());
			Bind(proxyPasswordBox, Defs.PN.ProxyPassword.ToString());
			Bind(ProxyConnectionsUpDown, Main.PreferenceKeys.NumberOfConnectionsThroughProxy.ToString());
			Bind(loginBox, Main.PreferenceKeys.NicoVideoLogin.ToString());
			Bind(passwordBox, Main.PreferenceKeys.NicoVideoPasswd.ToString());
			Bind(autoCompleteTagsCheckBox, Defs.PN.AutoCompleteTags.ToString());
			Bind(currentYearCheckBox, Defs.PN.WriteCurrentYearToTags.ToString());
			Bind(artworkCheckBox, Defs.PN.AddArtwork.ToString());
			Bind(separatorCombo, Defs.PN.SeparatorIndex.ToString());
			Bind(prefixBox, Defs.PN.NamePrefix.ToString());
			Bind(postfixBox, Defs.PN.NamePostfix.ToString());
		}

		#region Filling and saving

		protected override void OnLoadingValues()
		{
			// The tags page shows only in editions that edit tags.
			bool tagsEditing = provider.getBool(Defs.PN.TagsEditingEnabled.ToString());
			if (!tagsEditing)
				tabControl.TabPages.Remove(tagsTabPage);
			else if (!tabControl.TabPages.Contains(tagsTabPage))
				tabControl.TabPages.Insert(tabControl.TabPages.IndexOf(accountsTabPage) + 1, tagsTabPage);

			BuildOptionControlList();
			UpdateLinkTexts();
			LoadNameOrder();
		}

		protected override void OnValuesLoaded()
		{
			// LoadSettings comes after the bound controls: its connection counts and its acceleration rule win.
			LoadSettings();
			LayoutTabControls(true);
			UpdateProxyControls();
			UpdateAcceleratedDownloadControls(this, EventArgs.Empty);
			UpdateListButtons(this, EventArgs.Empty);
			addonParentCheckBox.Checked = ieContextMenuCheckBox.Checked || firefoxContextMenuCheckBox.Checked;
			activationInfoLabel.Text = "";

			// The tab asked for applies to this showing only.
			tabControl.SelectedTab = GetNecessaryTabPage();
			necessaryTab = TabType.General;
		}

		protected override void OnSavingValues()
		{
			List<string> order = new List<string>();
			foreach (ListViewItem item in namePartList.Items)
				if (item.Checked)
					order.Add(((int)(NamePart)item.Tag).ToString());
			provider.set(Main.PreferenceKeys.NameFormatOrder.ToString(), string.Join(",", order.ToArray()));
		}

		/// <summary>Lists the name parts: the stored order first (checked), then the others.</summary>
		void LoadNameOrder()
		{
			string stored = provider.getString(Main.PreferenceKeys.NameFormatOrder.ToString());
			string[] order = string.IsNullOrEmpty(stored) ? new[] { "0", "1", "2", "3" } : stored.Split(',');
			List<NamePart> parts = new List<NamePart>();
			foreach (string number in order)
			{
				int value;
				if (int.TryParse(number, out value) && Enum.IsDefined(typeof(NamePart), value) && !parts.Contains((NamePart)value))
					parts.Add((NamePart)value);
			}
			int chosen = parts.Count;
			foreach (NamePart part in Enum.GetValues(typeof(NamePart)))
				if (!parts.Contains(part))
					parts.Add(part);

			namePartList.Items.Clear();
			for (int i = 0; i < parts.Count; i++)
				namePartList.Items.Add(new ListViewItem(parts[i].ToString()) { Tag = parts[i], Checked = i < chosen });
		}

		#endregion

		#region Members the other parts call

		/// <summary>Shows the M3U option only where the edition has it, and the iTunes option where it is allowed.</summary>
		void UpdateOptionControls()
		{
			m3uCheckBox.Visible = provider.get<bool>(Defs.PN.EnableM3UOption.ToString());
			iTunesCheckBox.Enabled = !provider.getBool(Defs.PN.ForbidITunesOption.ToString());
		}

		/// <summary>The name with the program's version when asked, e.g. "Download manager 1.0".</summary>
		string MakeName(string name, bool withVersion)
		{
			return withVersion ? name + " " + typeof(OptionsForm).Assembly.GetName().Version.ToString(2) : name;
		}

		/// <summary>Centres the right-hand header control on the title's line.</summary>
		void UpdateHeaderLayout()
		{
			headerRightControl.Top = titleLabel.Top + (titleLabel.Height - headerRightControl.Height) / 2;
		}

		void SetOutputFolder(string folder)
		{
			outputFolderBox.Text = folder;
		}

		/// <summary>Up is possible unless the first selected part is at the top; down unless the last is at the bottom.</summary>
		void UpdateListButtons(object sender, EventArgs e)
		{
			int count = namePartList.SelectedIndices.Count;
			moveUpButton.Enabled = count > 0 && namePartList.SelectedIndices[0] > 0;
			moveDownButton.Enabled = count > 0 && namePartList.SelectedIndices[count - 1] < namePartList.Items.Count - 1;
		}

		/// <summary>
		/// Shows what the licence server answered (on the dialog's thread) and lets the user try again unless the
		/// key was accepted: no error code and activation state 1.
		/// </summary>
		void AfterPerformRegistration(ActivationResult result)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<ActivationResult>(AfterPerformRegistration), result);
				return;
			}

			int errorCode = result.ErrorCode == 0 ? result.ExtendedErrorCode : result.ErrorCode;
			bool activated = errorCode == 0 && result.WebServerActivationState == 1;
			logger.Debug("AfterPerformRegistration. ErrorCode: " + errorCode + " State: " + result.WebServerActivationState + " Info: " + result.WebServerActivationInfo);

			if (activated)
			{
				activationInfoLabel.Text = StringResources.ActivationCompleted;
				BuildOptionControlList();
				return;
			}

			activationInfoLabel.Text = errorCode != 0 ? SubscriptionHelper.GetRegistrationResultString(errorCode) : StringResources.ActivationRefused;
			serialTextBox.Enabled = true;
			submitButton.Enabled = true;
		}

		#endregion

		#region Controls

		NumericUpDown AccelerationConnectionsUpDown, ProxyConnectionsUpDown;
		CheckBox AccelerateEncodingCheckBox, m3uCheckBox, iTunesCheckBox, acceleratedDownloadCheckBox, conversionCheckBox, ieContextMenuCheckBox,
			firefoxContextMenuCheckBox, addonParentCheckBox, autoPasteCheckBox, autoCompleteTagsCheckBox, currentYearCheckBox, artworkCheckBox;
		LinkLabel AccelerationLinkLabel, subscriptionLinkLabel, managePaymentsLinkLabel, activationLinkLabel;
		PictureBox GpuLogoPictureBox, StatusPictureBox;
		Control headerRightControl;
		TabControl tabControl;
		TabPage premiumTabPage, proxyTabPage, advancedTabPage, accountsTabPage, outputTabPage, tagsTabPage, filenameTabPage, generalTabPage;
		Label connectionsLabel, activationInfoLabel, expiryLabel, serialLabel, titleLabel;
		TextBox serialTextBox, outputFolderBox, proxyAddressBox, proxyPortBox, proxyUserBox, proxyPasswordBox, loginBox, passwordBox,
			prefixBox, postfixBox;
		Button submitButton, browseButton, resetButton, moveUpButton, moveDownButton, okButton, cancelButton;
		ComboBox presetCombo, conversionPriorityComboBox, proxyModeComboBox, separatorCombo;
		/// <summary>Enabled only for a custom proxy: its address, port, user and password.</summary>
		Control customProxyControl1, customProxyControl2, customProxyControl3, customProxyControl4;
		/// <summary>Enabled for any proxy: the connection count through the proxy and its labels.</summary>
		Control proxyControl1, proxyControl2, proxyControl3, proxyControl4;
		ToolTip toolTip;
		FolderBrowserDialog folderBrowser;
		ListView namePartList;
		IContainer components;

		static Label NewLabel(string text, int x, int y, int width = 150)
		{
			return new Label { Text = text, Location = new Point(x, y + 3), Size = new Size(width, 18) };
		}

		static TabPage NewPage(string text, params Control[] controls)
		{
			TabPage page = new TabPage(text) { UseVisualStyleBackColor = true };
			page.Controls.AddRange(controls);
			return page;
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.SuspendLayout();
			this.toolTip = new ToolTip(this.components);
			this.folderBrowser = new FolderBrowserDialog();

			this.titleLabel = new Label { Location = new Point(12, 10), Size = new Size(440, 24), Font = new Font(SystemFonts.DialogFont.FontFamily, 11f) };
			this.headerRightControl = new PictureBox { Size = new Size(32, 32), Image = Properties.Resources.main_icon.ToBitmap(), SizeMode = PictureBoxSizeMode.Zoom };

			// General: pasting and the browser add-ons (the parent box checks or clears both).
			this.autoPasteCheckBox = new CheckBox { Text = "Paste links from the clipboard automatically", Location = new Point(16, 16), Size = new Size(440, 22) };
			this.addonParentCheckBox = new CheckBox { Text = "Browser add-ons", Location = new Point(16, 48), Size = new Size(440, 22) };
			this.ieContextMenuCheckBox = new CheckBox { Text = "Add to the Internet Explorer context menu", Location = new Point(36, 74), Size = new Size(420, 22) };
			this.firefoxContextMenuCheckBox = new CheckBox { Text = "Add to the Firefox context menu", Location = new Point(36, 100), Size = new Size(420, 22) };
			this.generalTabPage = NewPage("General", this.autoPasteCheckBox, this.addonParentCheckBox, this.ieContextMenuCheckBox, this.firefoxContextMenuCheckBox);

			// Output: folder, format and playlists.
			this.outputFolderBox = new TextBox { Location = new Point(16, 32), Size = new Size(270, 21) };
			this.browseButton = new Button { Text = "Browse...", Location = new Point(292, 30), Size = new Size(80, 24) };
			this.resetButton = new Button { Text = "Default", Location = new Point(378, 30), Size = new Size(80, 24) };
			this.presetCombo = new ComboBox { Location = new Point(170, 66), Size = new Size(120, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			this.conversionCheckBox = new CheckBox { Location = new Point(16, 96), Size = new Size(440, 22) };
			this.m3uCheckBox = new CheckBox { Text = "Create an M3U playlist", Location = new Point(16, 128), Size = new Size(440, 22) };
			this.iTunesCheckBox = new CheckBox { Text = "Add to the iTunes library", Location = new Point(16, 154), Size = new Size(250, 22) };
			this.conversionPriorityComboBox = new ComboBox { Location = new Point(290, 157), Size = new Size(120, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			this.conversionPriorityComboBox.Items.AddRange(new object[] { "Low priority", "Normal priority", "High priority" });
			this.toolTip.SetToolTip(this.conversionPriorityComboBox, "Conversion priority");
			this.outputTabPage = NewPage("Output", NewLabel("Save downloads to:", 16, 10, 300), this.outputFolderBox, this.browseButton, this.resetButton,
				NewLabel("Preferred format:", 16, 66), this.presetCombo, this.conversionCheckBox, this.m3uCheckBox, this.iTunesCheckBox, this.conversionPriorityComboBox);

			// File names: the parts in order, their separator, prefix and postfix.
			this.namePartList = new ListView { Location = new Point(16, 32), Size = new Size(250, 140), View = View.List, CheckBoxes = true, HideSelection = false };
			this.moveUpButton = new Button { Text = "Move up", Location = new Point(276, 32), Size = new Size(90, 24) };
			this.moveDownButton = new Button { Text = "Move down", Location = new Point(276, 62), Size = new Size(90, 24) };
			this.separatorCombo = new ComboBox { Location = new Point(120, 184), Size = new Size(80, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			this.prefixBox = new TextBox { Location = new Point(120, 214), Size = new Size(150, 21) };
			this.postfixBox = new TextBox { Location = new Point(120, 244), Size = new Size(150, 21) };
			this.filenameTabPage = NewPage("File names", NewLabel("Name parts, in order:", 16, 10, 300), this.namePartList, this.moveUpButton, this.moveDownButton,
				NewLabel("Separator:", 16, 184, 100), this.separatorCombo, NewLabel("Prefix:", 16, 214, 100), this.prefixBox,
				NewLabel("Postfix:", 16, 244, 100), this.postfixBox);

			// Accounts: the login of the video site that needs one.
			this.loginBox = new TextBox { Location = new Point(120, 16), Size = new Size(200, 21) };
			this.passwordBox = new TextBox { Location = new Point(120, 46), Size = new Size(200, 21), UseSystemPasswordChar = true };
			this.accountsTabPage = NewPage("Accounts", NewLabel("Login:", 16, 16, 100), this.loginBox, NewLabel("Password:", 16, 46, 100), this.passwordBox);

			// Tags.
			this.autoCompleteTagsCheckBox = new CheckBox { Text = "Complete the tags automatically", Location = new Point(16, 16), Size = new Size(440, 22) };
			this.currentYearCheckBox = new CheckBox { Text = "Write the current year to the tags", Location = new Point(16, 42), Size = new Size(440, 22) };
			this.artworkCheckBox = new CheckBox { Text = "Add the cover picture", Location = new Point(16, 68), Size = new Size(440, 22) };
			this.tagsTabPage = NewPage("Tags", this.autoCompleteTagsCheckBox, this.currentYearCheckBox, this.artworkCheckBox);

			// Advanced: accelerated download with its connection count, and GPU encoding.
			this.acceleratedDownloadCheckBox = new CheckBox { Text = "Accelerated download", Location = new Point(16, 16), Size = new Size(440, 22) };
			this.connectionsLabel = new Label { Text = "Connections per download:", Location = new Point(36, 47), AutoSize = true };
			this.AccelerationConnectionsUpDown = new NumericUpDown { Location = new Point(230, 44), Size = new Size(60, 21), Minimum = 1,
				Maximum = Main.DEFAULT_NR_OF_CONNECTIONS, Value = Main.DEFAULT_NR_OF_CONNECTIONS };
			this.AccelerateEncodingCheckBox = new CheckBox { Text = "Use the graphics card to convert", Location = new Point(16, 84), Size = new Size(300, 22) };
			this.StatusPictureBox = new PictureBox { Location = new Point(320, 87), Size = new Size(16, 16) };
			this.GpuLogoPictureBox = new PictureBox { Location = new Point(360, 84), Size = new Size(48, 16) };
			this.AccelerationLinkLabel = new LinkLabel { Text = "Why is this not available?", Location = new Point(36, 110), AutoSize = true };
			this.advancedTabPage = NewPage("Advanced", this.acceleratedDownloadCheckBox, this.connectionsLabel, this.AccelerationConnectionsUpDown, this.AccelerateEncodingCheckBox,
				this.StatusPictureBox, this.GpuLogoPictureBox, this.AccelerationLinkLabel);

			// Proxy: the mode (none, system, custom), the custom proxy's address, and the connections through any proxy.
			this.proxyModeComboBox = new ComboBox { Location = new Point(120, 16), Size = new Size(200, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			this.proxyModeComboBox.Items.AddRange(new object[] { "No proxy", "System proxy", "Custom proxy" });
			this.proxyAddressBox = new TextBox { Location = new Point(120, 50), Size = new Size(200, 21) };
			this.proxyPortBox = new TextBox { Location = new Point(380, 50), Size = new Size(60, 21) };
			this.proxyUserBox = new TextBox { Location = new Point(120, 80), Size = new Size(200, 21) };
			this.proxyPasswordBox = new TextBox { Location = new Point(120, 110), Size = new Size(200, 21), UseSystemPasswordChar = true };
			this.ProxyConnectionsUpDown = new NumericUpDown { Location = new Point(230, 150), Size = new Size(60, 21), Minimum = 1,
				Maximum = Main.DEFAULT_NR_OF_CONNECTIONS, Value = Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY };
			this.customProxyControl1 = this.proxyAddressBox;
			this.customProxyControl2 = this.proxyPortBox;
			this.customProxyControl3 = this.proxyUserBox;
			this.customProxyControl4 = this.proxyPasswordBox;
			this.proxyControl1 = NewLabel("Connections through the proxy:", 16, 150, 200);
			this.proxyControl2 = this.ProxyConnectionsUpDown;
			this.proxyControl3 = NewLabel("Address:", 16, 50, 100);
			this.proxyControl4 = NewLabel("Port:", 330, 50, 50);
			this.proxyTabPage = NewPage("Proxy", NewLabel("Proxy:", 16, 16, 100), this.proxyModeComboBox, this.proxyControl3, this.proxyAddressBox,
				this.proxyControl4, this.proxyPortBox, NewLabel("User:", 16, 80, 100), this.proxyUserBox, NewLabel("Password:", 16, 110, 100),
				this.proxyPasswordBox, this.proxyControl1, this.ProxyConnectionsUpDown);

			// Premium: the subscription, and the serial box with its button while not activated.
			this.expiryLabel = new Label { Location = new Point(16, 16), Size = new Size(440, 20) };
			this.subscriptionLinkLabel = new LinkLabel { Location = new Point(16, 40), Size = new Size(440, 36) };
			this.serialLabel = new Label { Text = "Activation key:", Location = new Point(16, 95), Size = new Size(100, 18) };
			this.serialTextBox = new TextBox { Location = new Point(120, 92), Size = new Size(220, 21) };
			this.submitButton = new Button { Text = "Activate", Location = new Point(350, 90), Size = new Size(90, 24) };
			this.activationInfoLabel = new Label { Location = new Point(16, 130), Size = new Size(440, 36) };
			this.managePaymentsLinkLabel = new LinkLabel { Text = "Manage payments", Location = new Point(16, 200), AutoSize = true };
			this.activationLinkLabel = new LinkLabel { Text = "How to activate", Location = new Point(200, 200), AutoSize = true };
			this.premiumTabPage = NewPage("Premium", this.expiryLabel, this.subscriptionLinkLabel, this.serialLabel, this.serialTextBox, this.submitButton,
				this.activationInfoLabel, this.managePaymentsLinkLabel, this.activationLinkLabel);

			this.tabControl = new TabControl { Location = new Point(12, 44), Size = new Size(496, 320) };
			this.tabControl.TabPages.AddRange(new TabPage[] { this.generalTabPage, this.outputTabPage, this.filenameTabPage, this.accountsTabPage,
				this.tagsTabPage, this.advancedTabPage, this.proxyTabPage, this.premiumTabPage });
			this.headerRightControl.Location = new Point(this.tabControl.Right - 32, 6);

			this.okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(332, 374), Size = new Size(84, 26) };
			this.cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(424, 374), Size = new Size(84, 26) };

			this.serialTextBox.KeyPress += new KeyPressEventHandler(this.HandleKeyPress);
			this.submitButton.Click += new EventHandler(this.StartActivation);
			this.browseButton.Click += new EventHandler(this.BrowseOutputFolder);
			this.resetButton.Click += new EventHandler(this.ResetOutputFolder);
			this.presetCombo.SelectedIndexChanged += new EventHandler(this.UpdateFormatInfo);
			this.acceleratedDownloadCheckBox.CheckedChanged += new EventHandler(this.UpdateAcceleratedDownloadControls);
			this.proxyModeComboBox.SelectedIndexChanged += new EventHandler(this.OnProxyModeChanged);
			this.AccelerationLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ShowGpuHelp);
			this.subscriptionLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.HandleLinkClicked);
			// Click, not CheckedChanged: a child setting the parent must not check both children.
			this.addonParentCheckBox.Click += new EventHandler(this.UpdateAddonChecks);
			this.ieContextMenuCheckBox.CheckedChanged += new EventHandler(this.UpdateParentCheck);
			this.firefoxContextMenuCheckBox.CheckedChanged += new EventHandler(this.UpdateParentCheck);
			this.moveUpButton.Click += new EventHandler(this.MoveSelectedItemsUp);
			this.moveDownButton.Click += new EventHandler(this.MoveSelectedItemsDown);
			this.namePartList.SelectedIndexChanged += new EventHandler(this.UpdateListButtons);

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(520, 410);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Options";
			this.Icon = Properties.Resources.main_icon;
			this.Controls.AddRange(new Control[] { this.titleLabel, this.headerRightControl, this.tabControl, this.okButton, this.cancelButton });
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
