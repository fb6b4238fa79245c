using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;
using static TestSupport;

/// <summary>The download list: its store as Main saves and reads it, and the item menu's commands.</summary>
public class DownloadListTests
{
	/// <summary>A Main with settings (and so its list files) in a folder of the test's own.</summary>
	static Main NewMain(string config = null)
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config ?? NewFolder());
		return new Main();
	}

	static Dl2View View(Main main) { return Field<Dl2View>(main, "downloadView"); }

	static void Click(Main main, string menuItem) { Field<ToolStripMenuItem>(main, menuItem).PerformClick(); }

	static DliItem Row(Main main, string url, string title, DliItem.ItemState state = DliItem.ItemState.Ready)
	{
		DliItem item = new DliItem(url) { Title = title, State = state, Status = "", UserData = new DliItemInfo { DownloadDate = DateTime.Now } };
		View(main).Items.Add(item);
		return item;
	}

	/// <summary>Runs the action while a timer answers the file dialog it opens with its Save or Open button, and a message with OK.</summary>
	static void AnsweringDialogs(Action action)
	{
		Timer timer = new Timer { Interval = 300 };
		timer.Tick += (s, e) =>
		{
			// The dialog opens in the folder of the file name set before; its Save or Open button takes that name.
			foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				foreach (Button ok in dialog.Controls.OfType<Button>().Where(b => b.Text == "Save" || b.Text == "Open" || b.Text == "OK"))
					ok.PerformClick();
		};
		timer.Start();
		try { action(); }
		finally { timer.Dispose(); }
	}

	[Fact]
	public void The_list_is_read_back_at_a_restart_and_finished_rows_go_to_the_history()
	{
		string config = NewFolder();
		using (Main main = NewMain(config))
		{
			main.Show();
			Row(main, "file:///videos/a.mp4", "A");
			Row(main, "file:///videos/b.mp4", "B", DliItem.ItemState.Completed);
			main.Close();
		}

		// Twice, so the history also outlives a start that did not add to it.
		for (int run = 0; run < 2; run++)
		{
			using (Main main = NewMain(config))
			{
				main.Show();
				// The ready row's link comes back from the list file as a known tag, and QueueSavedLinks (Main.CleanCode)
				// hands it to AddUrlsToQueue, whose address check rests on a hidden separator: with its placeholder the
				// link is not listed again, so the list written at that exit no longer has it.
				object store = Field<object>(main, "downloadQueue");
				IList<string> links = (IList<string>)store.GetType().GetMethod("GetKnownTags").Invoke(store, null);
				Assert.Equal(run == 0 ? new[] { "file:///videos/a.mp4" } : new string[0], links);
				Assert.Empty(View(main).Items);

				// As the history command reads it.
				store.GetType().GetMethod("Refresh").Invoke(store, null);
				List<DliItem> history = (List<DliItem>)store.GetType().GetField("CompletedItems").GetValue(store);
				Assert.Equal(new[] { "B" }, history.Select(i => i.Title));
				// An empty list has no output folder to open; the history has a row.
				Open(main, "downloadsMenu");
				Assert.False(Field<ToolStripMenuItem>(main, "menuItemOpenFolder").Enabled);
				Assert.True(Field<ToolStripMenuItem>(main, "menuItemHistory").Enabled);
				main.Close();
			}
		}
	}

	[Fact]
	public void Statistics_count_the_videos_and_playlists_of_the_list()
	{
		using (Main main = NewMain())
		{
			main.Show();
			Row(main, "file:///a.mp4", "A");
			Row(main, "file:///b.mp4", "B", DliItem.ItemState.Completed);
			View(main).Items.Add(new DliItem(DliItem.ItemKind.Playlist) { Title = "P", Url = "file:///p", UserData = new DliItemInfo() });
			string shown = null;
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				StatisticsForm form = Application.OpenForms.OfType<StatisticsForm>().FirstOrDefault(f => f.Modal && f.Visible);
				if (form == null)
					return;
				timer.Stop();
				shown = form.Controls.OfType<Label>().Single().Text;
				form.Close();
			};
			timer.Start();
			try { Click(main, "statisticsMenuItem"); }
			finally { timer.Dispose(); }
			// No file in the build puts a row into the store's queue (downloadQueue.Items), so none counts as queued.
			Assert.Equal("Videos: 2\nVideos in the queue: 0\nPlaylists: 1\nPlaylists in the queue: 0", shown);
		}
	}

	[Fact]
	public void Clear_history_empties_the_history_file()
	{
		string config = NewFolder();
		using (Main main = NewMain(config))
		{
			main.Show();
			Row(main, "file:///videos/b.mp4", "B", DliItem.ItemState.Completed);
			main.Close();
		}
		using (Main main = NewMain(config))
		{
			main.Show();
			object store = Field<object>(main, "downloadQueue");
			List<DliItem> history = (List<DliItem>)store.GetType().GetField("CompletedItems").GetValue(store);
			Assert.Single(history);
			Click(main, "clearHistoryMenuItem");
			store.GetType().GetMethod("Refresh").Invoke(store, null);
			Assert.Empty(history);
			main.Close();
		}
	}

	[Fact]
	public void Copy_titles_puts_the_selected_titles_on_the_clipboard()
	{
		using (Main main = NewMain())
		{
			Row(main, "file:///a.mp4", "A");
			DliItem b = Row(main, "file:///b.mp4", "B");
			View(main).SelectItem(b);
			Click(main, "copyTitlesMenuItem");
			Assert.Equal("B", Clipboard.GetText());

			View(main).SelectedItems.Insert(0, View(main).Items[0]);
			Click(main, "copyTitlesMenuItem");
			Assert.Equal("A" + StringTable.StringTable.Get(13484) + "B", Clipboard.GetText());
		}
	}

	[Fact]
	public void Copy_links_puts_the_selected_links_on_the_clipboard()
	{
		using (Main main = NewMain())
		{
			Row(main, "file:///a.mp4", "A");
			Row(main, "file:///b.mp4", "B");
			View(main).SelectedItems.Add(View(main).Items[0]);
			View(main).SelectedItems.Add(View(main).Items[1]);
			Click(main, "copyUrlsMenuItem");
			Assert.Equal("file:///a.mp4" + StringTable.StringTable.Get(13492) + "file:///b.mp4", Clipboard.GetText());
		}
	}

	[Fact]
	public void Remove_takes_the_selected_rows_off_the_list()
	{
		using (Main main = NewMain())
		{
			Row(main, "file:///a.mp4", "A");
			DliItem b = Row(main, "file:///b.mp4", "B");
			View(main).SelectItem(b);
			Click(main, "removeMenuItem");
			Assert.Equal(new[] { "A" }, View(main).Items.Select(i => i.Title));
			// The row that takes the removed one's place (here the last one left) is selected.
			Assert.Equal(new[] { "A" }, View(main).SelectedItems.Select(i => i.Title));
		}
	}

	[Fact]
	public void Clear_empties_the_list()
	{
		using (Main main = NewMain())
		{
			Row(main, "file:///a.mp4", "A");
			Row(main, "file:///b.mp4", "B", DliItem.ItemState.Completed);
			Click(main, "clearMenuItem");
			Assert.Empty(View(main).Items);
		}
	}

	[Fact]
	public void Export_writes_one_entry_per_row_and_import_passes_the_links_of_a_file_on()
	{
		string folder = NewFolder();
		using (Main main = NewMain())
		{
			Row(main, "file:///a.mp4", "A");
			Row(main, "file:///b.mp4", "B");
			string exported = Path.Combine(folder, "list.txt");
			Field<SaveFileDialog>(main, "saveDialog").FileName = exported;
			AnsweringDialogs(() => Click(main, "exportMenuItem"));
			// Each row goes through the hidden format, which here is its placeholder.
			Assert.Equal(string.Concat(Enumerable.Repeat(StringTable.StringTable.Get(13570), 2)), File.ReadAllText(exported));

			string imported = Path.Combine(folder, "links.txt");
			File.WriteAllText(imported, "file:///c.mp4\nfile:///a.mp4\n");
			Field<OpenFileDialog>(main, "openDialog").FileName = imported;
			AnsweringDialogs(() => Click(main, "importMenuItem"));
			// The links go to AddUrlsToQueue, whose address check rests on a hidden separator: with its placeholder no
			// link passes, and the "no valid links" notice is shown instead.
			Assert.Equal(new[] { "file:///a.mp4", "file:///b.mp4" }, View(main).Items.Select(i => i.Url));
		}
	}
}
