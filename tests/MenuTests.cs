using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using FreeAllDownload;
using Xunit;
using static TestSupport;

/// <summary>The main window's menus and links, through the handlers its menu items, links and timers are joined to.</summary>
public class MenuTests
{
	static MenuTests()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "MenuTests." + Guid.NewGuid().ToString("N")));
	}

	/// <summary>While the action runs, the timer hands the first modal dialog of type T to the user's part.</summary>
	static T WhileShowing<T>(Action action, Action<T> user) where T : Form
	{
		T shown = null;
		Timer timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) =>
		{
			shown = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal && f.Visible);
			if (shown == null)
				return;
			timer.Stop();
			user(shown);
		};
		timer.Start();
		action();
		timer.Stop();
		return shown;
	}

	[Fact]
	public void Settings_menu_opens_the_options_and_OK_keeps_a_change_across_a_restart()
	{
		string settings;
		using (Main main = new Main())
		{
			settings = main.GetProvider().FilePath;
			OptionsForm shown = WhileShowing<OptionsForm>(() => Field<ToolStripMenuItem>(main, "optionsMenuItem").PerformClick(), f =>
			{
				Field<ComboBox>(f, "conversionPriorityComboBox").SelectedIndex = 2;
				Field<Button>(f, "okButton").PerformClick();
			});
			Assert.NotNull(shown);
			Assert.Equal(2, main.GetProvider().getInt(Main.PreferenceKeys.ConversionPriority.ToString()));
			Assert.Equal(2, MediaConverter.convPriority);
		}
		Assert.True(File.Exists(settings));
		using (Main restarted = new Main())
			Assert.Equal(2, restarted.GetProvider().getInt(Main.PreferenceKeys.ConversionPriority.ToString()));
	}

	/// <summary>The tab the options dialog shows first when the action opens it (the dialog is then cancelled).</summary>
	static string OpensOptionsOn(Action action)
	{
		TabPage selected = null;
		OptionsForm shown = WhileShowing<OptionsForm>(action, f =>
		{
			selected = Field<TabControl>(f, "tabControl").SelectedTab;
			Field<Button>(f, "cancelButton").PerformClick();
		});
		Assert.NotNull(shown);
		return selected.Text;
	}

	[Fact]
	public void Proxy_link_and_Activate_open_the_options_on_the_proxy_and_premium_tabs()
	{
		using (Main main = new Main())
		{
			Assert.Equal("Proxy", OpensOptionsOn(() =>
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<LinkLabel>(main, "proxyLink"),
					new object[] { new LinkLabelLinkClickedEventArgs(Field<LinkLabel>(main, "proxyLink").Links[0]) })));
			Assert.Equal("Premium", OpensOptionsOn(() => Field<ToolStripMenuItem>(main, "menuItemActivated").PerformClick()));
		}
	}


	/// <summary>What the program's log gains while the action runs.</summary>
	static string Logged(Action action)
	{
		string log = Directory.GetFiles(Path.GetTempPath(), "*.log").Select(f => new FileInfo(f)).OrderByDescending(f => f.LastWriteTime).First().FullName;
		long start = new FileInfo(log).Length;
		action();
		using (FileStream stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			stream.Seek(start, SeekOrigin.Begin);
			return new StreamReader(stream).ReadToEnd();
		}
	}

	[Fact]
	public void Web_page_link_hands_its_hidden_address_to_the_browser_call()
	{
		using (Main main = new Main())
		{
			// The address is a hidden string: its placeholder reaches the browser call, which can't open it.
			string logged = Logged(() => Field<ToolStripMenuItem>(main, "webPageMenuItem").PerformClick());
			Assert.Contains("s25340", logged);
		}
	}

	[Fact]
	public void The_question_mark_button_opens_the_help_which_can_not_open_its_hidden_address()
	{
		using (Main main = new Main())
		{
			main.Show();
			Assert.Contains("Could not open the help", Logged(() => Field<AlnoZa.Controls.ImageButton>(main, "helpButton").PerformClick()));
			main.Close();
		}
	}

	[Fact]
	public void Report_log_runs_the_log_report_tool_which_is_not_installed()
	{
		using (Main main = new Main())
			Assert.Contains("BRARENIALogReport", Logged(() => Field<ToolStripMenuItem>(main, "reportLogMenuItem").PerformClick()));
	}

	[Fact]
	public void Opening_the_menus_shows_the_saved_settings_and_what_the_list_allows()
	{
		using (Main main = new Main())
		{
			main.GetProvider().set(Main.PreferenceKeys.AutoDownload.ToString(), true);
			main.GetProvider().set(Main.PreferenceKeys.FullDetection.ToString(), false);
			Open(main, "settingsMenu");
			Assert.True(Field<ToolStripMenuItem>(main, "menuItemAutoDownload").Checked);
			Assert.False(Field<ToolStripMenuItem>(main, "menuItemFullDetection").Checked);

			// Not activated: Activate can be chosen and Buy shows; Clear list needs rows.
			Open(main, "helpMenu");
			Assert.True(Field<ToolStripMenuItem>(main, "menuItemActivated").Enabled);
			Assert.False(Field<ToolStripMenuItem>(main, "menuItemClearList").Enabled);
			Field<AlnoZa.Controls.Dl2View>(main, "downloadView").Items.Add(new DliItem("http://localhost/a") { Title = "a", UserData = new DliItemInfo() });
			Open(main, "helpMenu");
			Assert.True(Field<ToolStripMenuItem>(main, "menuItemClearList").Enabled);

			// Nothing selected, nothing downloaded: the selection and history items are off.
			Open(main, "downloadsMenu");
			Assert.False(Field<ToolStripMenuItem>(main, "menuItemSelectAll").Enabled);
			Assert.False(Field<ToolStripMenuItem>(main, "menuItemHistory").Enabled);
		}
	}

	[Fact]
	public void A_settings_item_clicked_turns_its_setting_over_and_shows_it_at_the_next_opening()
	{
		using (Main main = new Main())
		{
			ToolStripMenuItem shutDown = Field<ToolStripMenuItem>(main, "menuItemShutDown");
			Open(main, "settingsMenu");
			Assert.False(shutDown.Checked);
			shutDown.PerformClick();
			Assert.True(main.GetProvider().getBool(Defs.PN.ShutDown.ToString()));
			Open(main, "settingsMenu");
			Assert.True(shutDown.Checked);
			shutDown.PerformClick();
			Assert.False(main.GetProvider().getBool(Defs.PN.ShutDown.ToString()));
		}
	}

	[Fact]
	public void History_shows_the_finished_downloads_and_closing_it_only_hides_it()
	{
		using (Main main = new Main())
		{
			main.Show();
			DliItem done = new DliItem("http://localhost/done") { Title = "Done", State = DliItem.ItemState.Completed, UserData = new DliItemInfo() };
			Field<List<DliItem>>(main, "historyItems").Add(done);
			Field<ToolStripMenuItem>(main, "menuItemHistory").PerformClick();
			using (HistoryForm history = Application.OpenForms.OfType<HistoryForm>().Single())
			{
				Assert.True(history.Visible);
				Assert.Contains(done, history.HistoryView.Items);
				history.Close();
				Assert.False(history.Visible || history.IsDisposed);
			}
			main.Close();
		}
	}

	[Fact]
	public void Rename_sets_the_title_typed_for_the_selected_row()
	{
		using (Main main = new Main())
		{
			main.Show();
			AlnoZa.Controls.Dl2View view = Field<AlnoZa.Controls.Dl2View>(main, "downloadView");
			DliItem item = new DliItem("http://localhost/a") { Title = "Old", UserData = new DliItemInfo() };
			view.Items.Add(item);
			view.SelectItem(item);
			Form shown = WhileShowing<Form>(() => Field<ToolStripMenuItem>(main, "renameMenuItem").PerformClick(), f =>
			{
				f.Controls.OfType<TextBox>().Single().Text = " New title ";
				f.AcceptButton.PerformClick();
			});
			Assert.Equal("Old", shown.Text);
			Assert.Equal("New title", item.Title);
			main.Close();
		}
	}

	[Fact]
	public void Troubleshooter_opens_its_dialog_from_the_help_menu()
	{
		using (Main main = new Main())
		{
			Form shown = WhileShowing<Form>(() => Field<ToolStripMenuItem>(main, "troubleshooterMenuItem").PerformClick(), f =>
			{
				f.Controls.OfType<CheckBox>().Single().Checked = true;
				f.AcceptButton.PerformClick();
			});
			Assert.NotNull(shown);
			Assert.False(shown.Visible);
		}
	}
}
