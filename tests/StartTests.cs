using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;
using static TestSupport;

/// <summary>The window's start, layout and Retry (Main.WindowEvents's handlers).</summary>
public class StartTests
{

	[Fact]
	public void Load_gives_the_window_its_saved_height_and_the_history_window_its_place()
	{
		using (Main main = NewMainWithOutputFolder(NewFolder()))
		{
			main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.FormSize.ToString(), new Size(800, 600).ToString());
			main.Show();
			Assert.Equal(600, main.Height);
			Assert.Equal((main.Left + 50) + "," + (main.Top + 120), main.GetProvider().getString(Main.PreferenceKeys.HistoryFormLocation.ToString()));
			main.Close();
		}
	}

	[Fact]
	public void The_status_line_fills_its_template_with_the_edition()
	{
		using (Main main = NewMainWithOutputFolder(NewFolder()))
		{
			main.Show();
			Assert.Equal("Copy a link to a video on any video site and click Paste.", Field<Label>(main, "statusLabel").Text);
			main.Close();
		}
	}

	[Fact]
	public void Resizing_fits_the_list_above_the_status_bar_and_centres_the_hint_on_it()
	{
		using (Main main = NewMainWithOutputFolder(NewFolder()))
		{
			main.Show();
			main.Height += 120;
			Dl2View view = Field<Dl2View>(main, "downloadView");
			Panel hint = Field<Panel>(main, "emptyPanel");
			Assert.Equal(Field<Panel>(main, "statusPanel").Top, view.Bottom);
			Assert.Equal(view.Top + (view.Height - hint.Height) / 2, hint.Top);
			main.Close();
		}
	}

	[Fact]
	public void Moving_the_window_tells_the_startup_panel_where_the_list_is_on_the_screen()
	{
		using (Main main = NewMainWithOutputFolder(NewFolder()))
		{
			main.Show();
			main.Location = new Point(main.Left + 40, main.Top + 30);
			Dl2View view = Field<Dl2View>(main, "downloadView");
			Assert.Equal(new Point(main.Left + view.Left, main.Top + view.Top), Field<StartupControl>(main, "startupControl").GlobalLocation);
			main.Close();
		}
	}

	[Fact]
	public void Presets_named_on_the_command_line_are_taken_at_start()
	{
		// The test host's command line has arguments, so Main.StartupSettings takes the presets named there (counted from 1): the first
		// download quality, the second conversion preset.
		AlnoZa.AppFx.CommandLineHelper.PresetDIndex = 1;
		AlnoZa.AppFx.CommandLineHelper.PresetCIndex = 2;
		try
		{
			using (Main main = NewMainWithOutputFolder(NewFolder()))
			{
				main.Show();
				Assert.Equal(0, main.GetProvider().getInt(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString()));
				// The combo leaves its first row, which it shows when no preset is named.
				Assert.NotEqual(0, Field<ComboBox>(main, "comboBoxPresets").SelectedIndex);
				main.Close();
			}
		}
		finally
		{
			AlnoZa.AppFx.CommandLineHelper.PresetDIndex = AlnoZa.AppFx.CommandLineHelper.PresetCIndex = 0;
		}
	}

	[Fact]
	public void Retry_leaves_a_row_that_failed_on_halted_items()
	{
		string folder = NewFolder();
		using (Main main = NewMainWithOutputFolder(folder))
		{
			main.Show();
			// 4003: a row that failed because other items were halted; it comes first, so a retry of it would start first.
			string halted = new Uri(Path.Combine(folder, "halted.mp4")).AbsoluteUri, media = Path.Combine(folder, "clip.mp4");
			DliItem haltedRow = new DliItem(halted) { Title = halted, State = DliItem.ItemState.Failed, UserData = new DliItemInfo { LastError = 4003 } };
			DliItem row = new DliItem(new Uri(media).AbsoluteUri) { Title = media, State = DliItem.ItemState.Ready, UserData = new DliItemInfo() };
			Field<Dl2View>(main, "downloadView").Items.Add(row);
			typeof(Main).GetMethod("RefreshToolbarState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);
			Field<Button>(main, "actionButton").PerformClick();
			Assert.True(WaitFor(() => row.State == DliItem.ItemState.Failed));
			Field<Dl2View>(main, "downloadView").Items.Insert(haltedRow);

			File.WriteAllBytes(media, new byte[3000]);
			File.WriteAllBytes(Path.Combine(folder, "halted.mp4"), new byte[3000]);
			// The list's Retry failed.
			Field<ToolStripMenuItem>(main, "retryFailedMenuItem").PerformClick();
			Assert.True(WaitFor(() => row.State == DliItem.ItemState.Completed));
			Assert.Equal(DliItem.ItemState.Failed, haltedRow.State);
			main.Close();
		}
	}
}
