using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Controls;
using FreeAllDownload;
using Xunit;

public class MainStartTests
{
	static MainStartTests()
	{
		// The settings go to a folder of the test's own, so the user's settings stay untouched.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "MainStartTests." + Guid.NewGuid().ToString("N")));
	}

	[Fact]
	public void Launcher_opens_the_main_window_with_its_controls()
	{
		Main opened = null;
		bool visible = false;
		int menus = 0, buttons = 0, combos = 0, lists = 0;
		Timer timer = new Timer { Interval = 1000 };
		timer.Tick += (s, e) =>
		{
			timer.Stop();
			opened = Application.OpenForms.OfType<Main>().FirstOrDefault();
			if (opened == null) { Application.ExitThread(); return; }
			visible = opened.Visible;
			menus = opened.Controls.OfType<MenuStrip>().Sum(m => m.Items.Count);
			buttons = opened.Controls.OfType<Button>().Count(b => b.Visible && !(b is ImageButton));
			combos = opened.Controls.OfType<ComboBox>().Count(c => c.Visible);
			lists = opened.Controls.OfType<Dl2View>().Count(v => v.Visible);
			opened.Close();
		};
		timer.Start();

		typeof(Main).Assembly.GetType("Launcher.StartupHelper").GetMethod("RunLauncher", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

		Assert.NotNull(opened);
		Assert.True(visible);
		Assert.True(menus >= 4);
		Assert.Equal(2, buttons);
		Assert.Equal(1, combos);
		Assert.Equal(1, lists);
		Assert.True(opened.IsDisposed);
	}

	[Fact]
	public void Main_registers_its_defaults_and_reads_back_what_was_stored()
	{
		string settings;
		using (Main main = new Main())
		{
			AlnoZa.Utils.PropsProvider props = main.GetProvider();
			settings = props.FilePath;
			Assert.True(props.getBool(Main.PreferenceKeys.PreferMP4.ToString()));
			Assert.Equal(Main.DEFAULT_MAX_TITLE_SIZE, props.getInt(Main.PreferenceKeys.MaxTitleLength.ToString()));
			Assert.Equal(Main.DEFAULT_DATE_FORMAT, props.getString(Main.PreferenceKeys.DateFormat.ToString()));
			// Not activated: one download at a time and the default connection count.
			Assert.Equal(1, props.getInt(Main.PreferenceKeys.SlotsForContentDownload.ToString()));
			Assert.Equal(Main.DEFAULT_NR_OF_CONNECTIONS, props.getInt(Main.PreferenceKeys.NumberOfConnections.ToString()));

			props.set(Main.PreferenceKeys.PreferMP4.ToString(), false);
			props.set(Main.PreferenceKeys.MaxTitleLength.ToString(), 42);
			main.Close();
		}
		Assert.True(File.Exists(settings));

		using (Main main = new Main())
		{
			AlnoZa.Utils.PropsProvider props = main.GetProvider();
			Assert.False(props.getBool(Main.PreferenceKeys.PreferMP4.ToString()));
			Assert.Equal(42, props.get<int>(Main.PreferenceKeys.MaxTitleLength.ToString()));
			Assert.True(props.getBool(Main.PreferenceKeys.SaveHistory.ToString()));
		}
	}
}
