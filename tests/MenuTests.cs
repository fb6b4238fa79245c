using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using FreeAllDownload;
using Xunit;

/// <summary>The main window's menus and links, through the handlers its menu items, links and timers are joined to.</summary>
public class MenuTests
{
	static MenuTests()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "MenuTests." + Guid.NewGuid().ToString("N")));
	}

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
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
				Field<ComboBox>(f, "m3uFollowingComboBox").SelectedIndex = 2;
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

	[Fact]
	public void Proxy_link_opens_the_options_on_the_proxy_tab()
	{
		using (Main main = new Main())
		{
			TabPage selected = null;
			OptionsForm shown = WhileShowing<OptionsForm>(() =>
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<LinkLabel>(main, "proxyLink"),
					new object[] { new LinkLabelLinkClickedEventArgs(Field<LinkLabel>(main, "proxyLink").Links[0]) }), f =>
			{
				selected = Field<TabControl>(f, "tabControl").SelectedTab;
				Field<Button>(f, "cancelButton").PerformClick();
			});
			Assert.NotNull(shown);
			Assert.Same(Field<TabPage>(shown, "proxyTabPage"), selected);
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
	public void Report_log_runs_the_log_report_tool_which_is_not_installed()
	{
		using (Main main = new Main())
			Assert.Contains("BRARENIALogReport", Logged(() => Field<ToolStripMenuItem>(main, "reportLogMenuItem").PerformClick()));
	}
}
