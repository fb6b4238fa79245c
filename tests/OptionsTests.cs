using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;
using static TestSupport;

public class OptionsTests
{
	static readonly List<Preset> presets = new List<Preset> { new Preset { Extension = "mp4" }, new Preset { Extension = "webm" }, new Preset { Extension = "mp3" } };

	/// <summary>Settings in a file of the test's own, with the keys the dialog saves registered as the program does.</summary>
	static PropsProvider NewProvider(string path = null)
	{
		PropsProvider props = new PropsProvider(path ?? Path.Combine(Path.GetTempPath(), "OptionsTests." + Guid.NewGuid().ToString("N"), "settings.txt"));
		props.addStorableValue(Defs.PN.AutoPasteUrl.ToString(), false);
		props.addStorableValue(Defs.PN.OutputFolder.ToString(), "");
		props.addStorableValue(Main.PreferenceKeys.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS);
		props.addStorableValue(Main.PreferenceKeys.NameFormatOrder.ToString(), "");
		props.addStorableValue(Defs.PN.SeparatorIndex.ToString(), 0);
		return props;
	}

	static OptionsForm NewForm(Func<ActivationData, ActivationResult> handler = null)
	{
		return new OptionsForm(null, presets, handler, null);
	}

	/// <summary>Shows the dialog modally as Main does; the timer does the user's part and presses the button.</summary>
	static DialogResult ShowAndPress(OptionsForm form, PropsProvider props, string button, Action<OptionsForm> edit)
	{
		Timer timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) => { timer.Stop(); edit(form); Field<Button>(form, button).PerformClick(); };
		timer.Start();
		return form.ShowModal(props);
	}

	[Fact]
	public void Opens_on_the_tab_asked_for()
	{
		PropsProvider props = NewProvider();
		using (OptionsForm form = NewForm())
		{
			foreach (OptionsForm.TabType tab in Enum.GetValues(typeof(OptionsForm.TabType)))
			{
				form.SetNecessaryTab(tab);
				form.LoadValues(props);
				form.Show();
				string expected = tab == OptionsForm.TabType.Tags ? "generalTabPage" : tab.ToString().ToLowerInvariant() + "TabPage";
				Assert.Same(Field<TabPage>(form, expected), Field<TabControl>(form, "tabControl").SelectedTab);
				form.Hide();
			}
			// The tags page is there in editions that edit tags; a later plain opening shows General.
			props.set(Defs.PN.TagsEditingEnabled.ToString(), true);
			form.SetNecessaryTab(OptionsForm.TabType.Tags);
			form.LoadValues(props);
			Assert.Same(Field<TabPage>(form, "tagsTabPage"), Field<TabControl>(form, "tabControl").SelectedTab);
			form.LoadValues(props);
			Assert.Same(Field<TabPage>(form, "generalTabPage"), Field<TabControl>(form, "tabControl").SelectedTab);
		}
	}

	[Fact]
	public void The_proxy_link_opens_the_proxy_options()
	{
		using (Main main = new Main())
		{
			OptionsForm form = main.GetOptionsForm();
			Assert.Same(form, main.GetOptionsForm());
			form.SetNecessaryTab(OptionsForm.TabType.Proxy);
			form.SetFocusToProxyOptions();
			Assert.Equal(DialogResult.Cancel, ShowAndPress(form, main.GetProvider(), "cancelButton",
				f => Assert.Same(Field<TabPage>(f, "proxyTabPage"), Field<TabControl>(f, "tabControl").SelectedTab)));
		}
	}

	[Fact]
	public void OK_saves_the_changed_options_and_they_are_there_after_a_restart()
	{
		PropsProvider props = NewProvider();
		using (OptionsForm form = NewForm())
			Assert.Equal(DialogResult.OK, ShowAndPress(form, props, "okButton", f =>
			{
				Field<CheckBox>(f, "autoPasteCheckBox").Checked = true;
				Field<TextBox>(f, "outputFolderBox").Text = "/tmp/videos";
				Field<ComboBox>(f, "separatorCombo").SelectedIndex = 2;
				Field<ListView>(f, "namePartList").Items[0].Checked = false;
			}));
		Assert.True(props.getBool(Defs.PN.AutoPasteUrl.ToString()));

		PropsProvider restarted = NewProvider(props.FilePath);
		Assert.True(restarted.getBool(Defs.PN.AutoPasteUrl.ToString()));
		Assert.Equal("/tmp/videos", restarted.getString(Defs.PN.OutputFolder.ToString()));
		Assert.Equal(".", OptionsForm.GetSeparatorChar(restarted.getInt(Defs.PN.SeparatorIndex.ToString())));
		Assert.Equal("1,2,3", restarted.getString(Main.PreferenceKeys.NameFormatOrder.ToString()));
	}

	[Fact]
	public void Cancel_leaves_the_settings_as_they_were()
	{
		PropsProvider props = NewProvider();
		props.set(Defs.PN.OutputFolder.ToString(), "/tmp/before");
		using (OptionsForm form = NewForm())
			Assert.Equal(DialogResult.Cancel, ShowAndPress(form, props, "cancelButton", f =>
			{
				Field<CheckBox>(f, "autoPasteCheckBox").Checked = true;
				Field<TextBox>(f, "outputFolderBox").Text = "/tmp/after";
			}));
		Assert.False(props.getBool(Defs.PN.AutoPasteUrl.ToString()));
		Assert.Equal("/tmp/before", props.getString(Defs.PN.OutputFolder.ToString()));
		Assert.False(File.Exists(props.FilePath));
	}

	[Fact]
	public void An_activation_is_refused_and_the_key_can_be_typed_again()
	{
		// The main window's dialog sends the key through the subscription manager to the licence server.
		using (Main main = new Main())
		using (OptionsForm form = main.GetOptionsForm())
		{
			form.SetNecessaryTab(OptionsForm.TabType.Premium);
			form.LoadValues(main.GetProvider());
			form.Show();
			TextBox serial = Field<TextBox>(form, "serialTextBox");
			serial.Text = "ABCD-1234";
			// The refusal is also told in a message (Main.ActivationAndConversions), which is read and closed.
			string message = null;
			Timer closer = new Timer { Interval = 200 };
			closer.Tick += (s, e) =>
			{
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && f != form).ToList())
				{
					message = box.Text;
					box.Close();
				}
			};
			closer.Start();
			Field<Button>(form, "submitButton").PerformClick();
			Assert.False(serial.Enabled);
			for (int i = 0; i < 100 && !serial.Enabled; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
			closer.Dispose();
			Assert.Equal(AlnoZa.Resources.CommonData.PremiumMembership, message);

			Assert.True(serial.Enabled && Field<Button>(form, "submitButton").Enabled);
			Assert.Equal(StringResources.ActivationRefused, Field<Label>(form, "activationInfoLabel").Text);
			Assert.False(main.GetProvider().getBool(Defs.PN.IsActivated.ToString()));
		}
	}

	[Fact]
	public void Handlers_do_their_jobs()
	{
		using (Main main = new Main())
		using (OptionsForm form = new OptionsForm(main, presets, null, null))
		{
			form.LoadValues(NewProvider());
			form.Show();
			KeyPressEventArgs key = new KeyPressEventArgs('x');
			Call(form, "HandleKeyPress", null, key);
			Assert.Equal('X', key.KeyChar);

			Call(form, "ResetOutputFolder", null, EventArgs.Empty);
			Assert.Equal(main.GetDefaultOutputFolder(), Field<TextBox>(form, "outputFolderBox").Text);

			Field<ComboBox>(form, "presetCombo").SelectedIndex = 1;
			Assert.Equal(string.Format("Convert to {0} after downloading", "WebM"), Field<CheckBox>(form, "conversionCheckBox").Text);

			Field<CheckBox>(form, "acceleratedDownloadCheckBox").Checked = false;
			Assert.False(Field<NumericUpDown>(form, "AccelerationConnectionsUpDown").Enabled);

			Field<ComboBox>(form, "proxyModeComboBox").SelectedIndex = 1;
			Assert.True(Field<Control>(form, "proxyControl2").Enabled);
			Assert.False(Field<Control>(form, "customProxyControl1").Enabled);
			Field<ComboBox>(form, "proxyModeComboBox").SelectedIndex = 2;
			Assert.True(Field<Control>(form, "customProxyControl1").Enabled);

			CheckBox parent = Field<CheckBox>(form, "addonParentCheckBox");
			parent.Checked = false;
			Call(form, "UpdateAddonChecks", null, EventArgs.Empty);
			Assert.False(Field<CheckBox>(form, "ieContextMenuCheckBox").Checked || Field<CheckBox>(form, "firefoxContextMenuCheckBox").Checked);
			Field<CheckBox>(form, "firefoxContextMenuCheckBox").Checked = true;
			Assert.True(parent.Checked);

			Field<TabControl>(form, "tabControl").SelectedTab = Field<TabPage>(form, "filenameTabPage");
			ListView list = Field<ListView>(form, "namePartList");
			list.Items[1].Selected = true;
			Call(form, "MoveSelectedItemsUp", null, EventArgs.Empty);
			Assert.Equal("Title", list.Items[0].Text);
			Call(form, "MoveSelectedItemsDown", null, EventArgs.Empty);
			Assert.Equal("Title", list.Items[1].Text);
		}
	}

	[Fact]
	public void Load_rules_keep_the_licence_and_GPU_limits()
	{
		PropsProvider props = NewProvider();
		props.set(Main.PreferenceKeys.NumberOfConnections.ToString(), 12);
		props.set(Defs.PN.AccelerateEncoding.ToString(), true);
		using (OptionsForm form = NewForm())
		{
			// Not activated: no more than the default connections; no usable GPU: its option stays off.
			form.LoadValues(props);
			Assert.Equal(Main.DEFAULT_NR_OF_CONNECTIONS, Field<NumericUpDown>(form, "AccelerationConnectionsUpDown").Value);
			Assert.False(Field<CheckBox>(form, "AccelerateEncodingCheckBox").Checked);
			Assert.False(Field<CheckBox>(form, "AccelerateEncodingCheckBox").Enabled);

			props.set(Defs.PN.IsActivated.ToString(), true);
			props.set(Defs.PN.ExpiryDate.ToString(), DateTime.Now.AddDays(10.5));
			form.LoadValues(props);
			Assert.Equal(12, Field<NumericUpDown>(form, "AccelerationConnectionsUpDown").Value);
			Assert.Equal("Subscription: 10 days left", Field<Label>(form, "expiryLabel").Text);

			form.SaveValues();
			Assert.False(props.getBool(Defs.PN.AccelerateEncoding.ToString()));
			Assert.Equal("0,1,2,3", props.getString(Main.PreferenceKeys.NameFormatOrder.ToString()));
		}
	}
}
