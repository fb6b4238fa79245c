using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;
using static TestSupport;

/// <summary>Adding links, detection and download through the download helper and the engine (its stand-in).</summary>
public class DownloadTests
{
	/// <summary>A Main with its settings in a folder of the test's own and its downloads going to out/ there, shown.</summary>
	static Main NewMain(string folder)
	{
		Main main = NewMainWithOutputFolder(folder);
		main.Show();
		return main;
	}

	static Dl2View View(Main main) { return Field<Dl2View>(main, "downloadView"); }

	/// <summary>A row as a link is listed: ready, not yet detected.</summary>
	static DliItem Row(Main main, string url)
	{
		DliItem item = new DliItem(url) { Title = url, State = DliItem.ItemState.Ready, UserData = new DliItemInfo() };
		View(main).Items.Add(item);
		// As AddUrlsToQueue does after adding a row: Download is enabled while a row can be downloaded.
		Call(main, "RefreshToolbarState");
		return item;
	}

	static string MediaFile(string folder, int size)
	{
		string path = Path.Combine(folder, "clip.mp4");
		byte[] data = new byte[size];
		new Random(1).NextBytes(data);
		File.WriteAllBytes(path, data);
		return path;
	}

	/// <summary>
	/// A media file's link added through AddUrlsToQueue, as a pasted or command-line link is, and its row once detected.
	/// IsSupportedUrl wants the hidden separator in a link: a path that holds its placeholder passes.
	/// </summary>
	static DliItem AddedLink(Main main, string folder, int size)
	{
		string media = MediaFile(Directory.CreateDirectory(Path.Combine(folder, StringTable.StringTable.Get(10614))).FullName, size);
		Call(main, "AddUrlsToQueue", "see " + media, false, false, true, false, false);
		DliItem item = View(main).Items.Single();
		Assert.True(WaitFor(() => item.State == DliItem.ItemState.Ready));
		return item;
	}

	static void RowAction(Main main, ListItemActionType action, DliItem item)
	{
		Call(main, "OnRowAction", View(main), new Dl2View.RowActionEventArgs(action, item));
	}

	[Fact]
	public void Download_detects_a_restored_row_and_copies_the_file_to_the_output_folder()
	{
		string folder = NewFolder();
		string media = MediaFile(folder, 300000);
		using (Main main = NewMain(folder))
		{
			DliItem item = Row(main, new Uri(media).AbsoluteUri);
			float progress = 0;
			Field<Button>(main, "actionButton").PerformClick();
			Assert.True(WaitFor(() => { progress = Math.Max(progress, item.Progress); return item.State == DliItem.ItemState.Completed; }));

			DliItemInfo info = (DliItemInfo)item.UserData;
			Assert.Equal("clip", item.Title);
			Assert.Equal(100f, progress);
			// The file name comes from a hidden format: here its placeholder.
			Assert.Equal(Path.Combine(folder, "out", StringTable.StringTable.Get(59114)), info.OutputFileNameAfterDownloading);
			Assert.Equal(File.ReadAllBytes(media), File.ReadAllBytes(info.OutputFileNameAfterDownloading));

			// The Downloads menu now offers the history and the output folder.
			Open(main, "downloadsMenu");
			Assert.True(Field<ToolStripMenuItem>(main, "menuItemHistory").Enabled);
			Assert.True(Field<ToolStripMenuItem>(main, "menuItemOpenFolder").Enabled);
			main.Close();
		}
	}

	[Fact]
	public void With_shut_down_when_done_on_the_end_of_the_downloads_asks_and_OK_ends_the_program()
	{
		string folder = NewFolder();
		string media = MediaFile(folder, 1000);
		using (Main main = NewMain(folder))
		{
			main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString(), true);
			Row(main, new Uri(media).AbsoluteUri);
			int answered = 0;
			List<string> asked = Answering(f => { answered++; f.CancelButton.PerformClick(); }, () =>
			{
				Field<Button>(main, "actionButton").PerformClick();
				Assert.True(WaitFor(() => answered == 1));
			});
			Assert.Equal(new[] { "Shut down" }, asked);
			Assert.True(main.Visible);

			Row(main, new Uri(media).AbsoluteUri);
			Answering(f => f.AcceptButton.PerformClick(), () =>
			{
				Field<Button>(main, "actionButton").PerformClick();
				Assert.True(WaitFor(() => main.IsDisposed || !main.Visible));
			});
		}
	}

	[Fact]
	public void A_pasted_link_is_listed_detected_with_its_default_tags_and_downloaded_to_the_videos_folder_when_none_is_chosen()
	{
		string folder = NewFolder();
		File.WriteAllText(Path.Combine(folder, "user-dirs.dirs"), "XDG_VIDEOS_DIR=\"" + Path.Combine(folder, "videos") + "\"\n");
		using (Main main = NewMain(folder))
		{
			main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), "");
			DliItem item = AddedLink(main, folder, 200000);
			Assert.Equal("clip", ((ConversionInfo)((DliItemInfo)item.UserData).ConvItem.Info).Title);

			Field<Button>(main, "actionButton").PerformClick();
			Assert.True(WaitFor(() => item.State == DliItem.ItemState.Completed));
			Assert.Equal(Path.Combine(folder, "videos"), Path.GetDirectoryName(((DliItemInfo)item.UserData).OutputFileNameAfterDownloading));
			main.Close();
		}
	}

	[Fact]
	public void The_engines_failure_shows_as_the_items_error()
	{
		string folder = NewFolder();
		using (Main main = NewMain(folder))
		{
			DliItem item = Row(main, "http://example.com/video.mp4");
			Field<Button>(main, "actionButton").PerformClick();
			Assert.True(WaitFor(() => item.State == DliItem.ItemState.Failed));

			DliItemInfo info = (DliItemInfo)item.UserData;
			Assert.Equal(1005u, info.LastError);
			Assert.Equal("address not supported", info.LastErrorMessage);
			Assert.Equal(AlnoZa.YouTubeResources.Strings.DownloadingError, item.Status);
			main.Close();
		}
	}

	/// <summary>Runs the test with the engine copying at most 100 KB a second, so that a download takes a while.</summary>
	static void Slowly(Action test)
	{
		dlhpr.setProperty(dlhpr.s_pszConfig_maxDownloadSpeed, "100");
		try { test(); }
		finally { dlhpr.setProperty(dlhpr.s_pszConfig_maxDownloadSpeed, "0"); }
	}

	[Fact]
	public void Pause_holds_the_download_and_resume_finishes_it()
	{
		Slowly(() =>
		{
			string folder = NewFolder();
			string media = MediaFile(folder, 400000);
			using (Main main = NewMain(folder))
			{
				DliItem item = Row(main, new Uri(media).AbsoluteUri);
				Field<Button>(main, "actionButton").PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Downloading && item.Progress > 0));

				RowAction(main, ListItemActionType.PauseButtonClicked, item);
				Assert.Equal(DliItem.ItemState.Paused, item.State);
				string output = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
				WaitFor(() => false, 1);
				long held = new FileInfo(output).Length;
				WaitFor(() => false, 1);
				Assert.Equal(held, new FileInfo(output).Length);
				Assert.Equal(DliItem.ItemState.Paused, item.State);

				// Resume acts on the selected rows: the Downloads menu enables it, as it opens, for a selected paused row.
				View(main).SelectedItems.Add(item);
				Field<ToolStripMenuItem>(main, "downloadsMenu").ShowDropDown();
				Field<ToolStripMenuItem>(main, "menuItemResumeSelected").PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Completed));
				Assert.Equal(File.ReadAllBytes(media), File.ReadAllBytes(output));
				main.Close();
			}
		});
	}

	/// <summary>The list's menu brought up to date for the selected rows, as it is when it opens.</summary>
	static void UpdateItemMenu(Main main)
	{
		typeof(Main).GetMethod("UpdateMenuState", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(main, null);
	}

	[Fact]
	public void The_lists_menu_downloads_cancels_resumes_opens_and_deletes_the_selected_row()
	{
		Slowly(() =>
		{
			string folder = NewFolder();
			using (Main main = NewMain(folder))
			{
				string media = Path.Combine(folder, "clip.mp4");
				File.WriteAllText(media, "#!/bin/sh\ntouch '" + Path.Combine(folder, "opened") + "'\nexit 0\n" + new string('#', 400000) + "\n");
				DliItem item = Row(main, new Uri(media).AbsoluteUri);
				View(main).SelectItem(item);
				UpdateItemMenu(main);
				Assert.False(Field<ToolStripMenuItem>(main, "openFileMenuItem").Available);
				Field<ToolStripMenuItem>(main, "downloadMenuItem").PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Downloading && item.Progress > 0));
				Field<ToolStripMenuItem>(main, "cancelMenuItem").PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Paused));
				// The helper takes a paused row off its queue on a thread of its own; resume comes after that.
				WaitFor(() => false, 1);
				UpdateItemMenu(main);
				Field<ToolStripMenuItem>(main, "resumeMenuItem").PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Completed));

				// The downloaded file is offered and opened with what opens it: here it is a script that the system runs.
				string output = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
				System.Diagnostics.Process.Start("chmod", "+x " + output).WaitForExit();
				UpdateItemMenu(main);
				Field<ToolStripMenuItem>(main, "openFileMenuItem").PerformClick();
				Assert.True(WaitFor(() => File.Exists(Path.Combine(folder, "opened"))));
				Field<ToolStripMenuItem>(main, "deleteMenuItem").PerformClick();
				Assert.Empty(View(main).Items);
				main.Close();
			}
		});
	}

	[Fact]
	public void The_Downloads_menu_pauses_the_active_rows_and_resumes_or_stops_the_paused_ones()
	{
		Slowly(() =>
		{
			string folder = NewFolder();
			using (Main main = NewMain(folder))
			{
				// A row detected when its link is added, as one from the command line: its download goes on from Enqueued.
				DliItem item = AddedLink(main, folder, 400000);
				Field<Button>(main, "actionButton").PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Downloading && item.Progress > 0));
				ToolStripMenuItem pause = Field<ToolStripMenuItem>(main, "menuItemPause"), resume = Field<ToolStripMenuItem>(main, "menuItemResume");
				Open(main, "downloadsMenu");
				Assert.True(pause.Enabled);
				Assert.False(resume.Enabled);
				pause.PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Paused));
				// The helper takes a paused row off its queue on a thread of its own; resume comes after that.
				WaitFor(() => false, 1);
				Open(main, "downloadsMenu");
				Assert.False(pause.Enabled);
				resume.PerformClick();
				float resumedAt = item.Progress;
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Downloading && item.Progress > resumedAt));

				// Paused again, Stop ends it: the row waits again and its output is gone.
				pause.PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Paused));
				Open(main, "downloadsMenu");
				Field<ToolStripMenuItem>(main, "stopMenuItem").PerformClick();
				Assert.Equal(DliItem.ItemState.Ready, item.State);
				Assert.False(File.Exists(((DliItemInfo)item.UserData).OutputFileNameAfterDownloading));
				main.Close();
			}
		});
	}

	[Fact]
	public void Stop_ends_the_download_and_drops_its_output()
	{
		Slowly(() =>
		{
			string folder = NewFolder();
			using (Main main = NewMain(folder))
			{
				DliItem item = Row(main, new Uri(MediaFile(folder, 400000)).AbsoluteUri);
				Field<Button>(main, "actionButton").PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Downloading && item.Progress > 0));

				RowAction(main, ListItemActionType.StopButtonClicked, item);
				string output = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
				Assert.Equal(DliItem.ItemState.Ready, item.State);
				Assert.Equal(0f, item.Progress);
				Assert.False(File.Exists(output));
				WaitFor(() => false, 1);
				Assert.Equal(DliItem.ItemState.Ready, item.State);
				main.Close();
			}
		});
	}

	[Fact]
	public void Remove_takes_a_downloading_row_off_the_list_and_out_of_the_helper()
	{
		Slowly(() =>
		{
			string folder = NewFolder();
			using (Main main = NewMain(folder))
			{
				DliItem item = Row(main, new Uri(MediaFile(folder, 400000)).AbsoluteUri);
				Field<Button>(main, "actionButton").PerformClick();
				Assert.True(WaitFor(() => item.State == DliItem.ItemState.Downloading && item.Progress > 0));

				RowAction(main, ListItemActionType.RemoveButtonClicked, item);
				Assert.Empty(View(main).Items);
				float progress = item.Progress;
				WaitFor(() => false, 1);
				Assert.Equal(progress, item.Progress);
				main.Close();
			}
		});
	}

	[Fact]
	public void Retry_downloads_a_failed_row_again()
	{
		string folder = NewFolder();
		string media = Path.Combine(folder, "later.mp4");
		using (Main main = NewMain(folder))
		{
			DliItem item = Row(main, new Uri(media).AbsoluteUri);
			Field<Button>(main, "actionButton").PerformClick();
			Assert.True(WaitFor(() => item.State == DliItem.ItemState.Failed));

			File.WriteAllBytes(media, new byte[5000]);
			Field<ToolStripMenuItem>(main, "retryMenuItem").PerformClick();
			Assert.True(WaitFor(() => item.State == DliItem.ItemState.Completed));
			Assert.Equal(5000, new FileInfo(((DliItemInfo)item.UserData).OutputFileNameAfterDownloading).Length);
			main.Close();
		}
	}

	[Fact]
	public void Paste_runs_the_link_through_AddUrlsToQueue_to_its_hidden_address_check()
	{
		string folder = NewFolder();
		using (Main main = NewMain(folder))
		{
			Clipboard.SetText("https://example.com/watch?v=1");
			string message = null;
			Timer answer = new Timer { Interval = 200 };
			answer.Tick += (s, e) =>
			{
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					message = box.Text + "|" + string.Join("", MessageText(box));
					box.Close();
				}
			};
			answer.Start();
			try { Field<Button>(main, "pasteButton").PerformClick(); }
			finally { answer.Dispose(); }

			// The separator an address must hold is a hidden string; with its placeholder no link passes, and the
			// "no valid links" notice (captioned Confirm) is shown.
			Assert.Equal("Confirm|No link that can be downloaded was found.", message);
			Assert.Empty(View(main).Items);
			// The list redraws again as rows are added or removed.
			Assert.True(View(main).RefreshUpdateOnItemCountChanged);
			main.Close();
		}
	}

	static VideoDownloadHelper NewHelper(string folder)
	{
		PropsProvider props = new PropsProvider(Path.Combine(folder, "settings.txt"));
		props.set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), folder);
		props.set(Main.PreferenceKeys.NameFormatOrder.ToString(), "");
		return new VideoDownloadHelper(props, "mp4", AlnoZa.AppFx.DvsMain.Log);
	}

	[Fact]
	public void Helper_in_detect_mode_reads_the_media_info_and_downloads_nothing()
	{
		string folder = NewFolder();
		string media = MediaFile(folder, 2000);
		VideoDownloadHelper helper = NewHelper(Path.Combine(folder, "out"));
		DliItem detected = null;
		bool downloaded = false;
		helper.detectCompletedEventHandler = (id, sub, data) => detected = (DliItem)data;
		helper.downloadCompletedEventHandler = (id, sub) => downloaded = true;
		DliItem item = new DliItem(media) { UserData = new DliItemInfo() };

		helper.AddTask(item, VideoDownloadHelper.Mode.Detect, 0);
		Assert.True(WaitFor(() => detected != null && helper.IsFinished));
		DliItemInfo info = (DliItemInfo)item.UserData;
		Assert.Equal("clip", detected.Title);
		Assert.True(info.ItemsReadyToDownload);
		Assert.Equal(2000ul, info.StreamDefs.Single().Size);
		Assert.Equal(AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, info.StreamDefs[0].VideoFormat);
		Assert.False(downloaded);
		Assert.False(Directory.Exists(Path.Combine(folder, "out")));
	}

	[Fact]
	public void Helper_reports_the_engines_failure_with_its_code_and_message()
	{
		VideoDownloadHelper helper = NewHelper(NewFolder());
		int error = 0;
		bool detected = false;
		helper.errorEventHandler = (id, sub, code) => error = code;
		helper.detectCompletedEventHandler = (id, sub, data) => detected = true;
		DliItem item = new DliItem("http://example.com/v.mp4") { UserData = new DliItemInfo() };

		helper.AddTask(item, VideoDownloadHelper.Mode.Download, -1);
		Assert.True(WaitFor(() => error != 0 && helper.IsFinished));
		Assert.Equal(1005, error);
		Assert.Equal("address not supported", ((DliItemInfo)item.UserData).LastErrorMessage);
		Assert.False(detected);
	}

	[Fact]
	public void Helper_stops_a_running_download_when_all_tasks_go()
	{
		Slowly(() =>
		{
			string folder = NewFolder();
			VideoDownloadHelper helper = NewHelper(Path.Combine(folder, "out"));
			double progress = 0;
			bool completed = false;
			helper.progressEventHandler = (id, sub, data) => progress = data is DownloadProgressData ? ((DownloadProgressData)data).dProgress : (double)data;
			helper.downloadCompletedEventHandler = (id, sub) => completed = true;
			DliItem item = new DliItem(MediaFile(folder, 400000)) { Title = "clip", UserData = new DliItemInfo() };

			helper.AddTask(item, VideoDownloadHelper.Mode.Download, -1);
			Assert.True(WaitFor(() => progress > 0));
			helper.RemoveAllTasks();
			Assert.True(WaitFor(() => helper.IsFinished, 5));
			double stoppedAt = progress;
			WaitFor(() => false, 1);
			Assert.Equal(stoppedAt, progress);
			Assert.False(completed);
		});
	}

	[Fact]
	public void Helper_ends_its_loop_when_the_last_queued_item_is_removed_before_it_takes_it()
	{
		VideoDownloadHelper helper = NewHelper(NewFolder());
		DliItem item = new DliItem("file:///a.mp4") { UserData = new DliItemInfo() };
		Exception error = null;
		System.Threading.Thread loop = new System.Threading.Thread(() =>
		{
			try { Call(helper, "downloadItemsThread"); }
			catch (Exception e) { error = e; }
		});
		lock (Field<object>(helper, "m_Lock"))
		{
			Field<List<DliItem>>(helper, "items").Add(item);
			loop.Start();
			// The loop has seen the item and waits for the queue's lock to take it; the item is removed meanwhile.
			Assert.True(WaitFor(() => !helper.IsFinished && loop.ThreadState == System.Threading.ThreadState.WaitSleepJoin));
			helper.RemoveTask(item);
		}
		Assert.True(loop.Join(5000));
		Assert.Null(error);
		Assert.True(WaitFor(() => helper.IsFinished));
	}

	[Fact]
	public void A_renamed_playlist_row_gets_a_folder_of_its_title_under_the_output_folder()
	{
		string folder = NewFolder();
		using (Main main = NewMain(folder))
		{
			DliItem detected = new DliItem("file:///a.mp4") { UserData = new DliItemInfo { InfoDetectedSuccessfully = true, OutputFolder = "old" } };
			DliItem undetected = new DliItem("file:///b.mp4") { UserData = new DliItemInfo { OutputFolder = "old" } };
			DliItemInfo info = new DliItemInfo { SubItems = new List<DliItem> { detected, undetected } };
			DliItem playlist = new DliItem(DliItem.ItemKind.Playlist) { Title = "My: List", State = DliItem.ItemState.Ready, UserData = info };
			View(main).Items.Add(playlist);
			// CreateFolderForPlaylist is on by default; the title is made a safe folder name.
			RowAction(main, ListItemActionType.TitleChanged, playlist);
			string expected = Path.Combine(Path.Combine(folder, "out"), "My_ List");
			Assert.Equal(expected, info.OutputFolder);
			// Only the detected videos follow the playlist's folder.
			Assert.Equal(expected, ((DliItemInfo)detected.UserData).OutputFolder);
			Assert.Equal("old", ((DliItemInfo)undetected.UserData).OutputFolder);
		}
	}

	[Fact]
	public void The_next_item_check_reads_no_row_of_an_empty_list()
	{
		using (Main main = NewMain(NewFolder()))
		{
			Assert.Empty(View(main).Items);
			Call(main, "RequeueFirstItem", null, EventArgs.Empty);
			main.Close();
		}
	}

	[Fact]
	public void The_iTunes_playlist_takes_the_checked_videos_that_have_a_file_and_passes_over_one_without_info()
	{
		using (Main main = NewMain(NewFolder()))
		{
			DliItem bare = new DliItem("file:///a.mp3") { Kind = DliItem.ItemKind.OneLinkOneVideo, State = DliItem.ItemState.Completed };
			DliItem song = new DliItem("file:///b.mp3") { Kind = DliItem.ItemKind.OneLinkOneVideo, State = DliItem.ItemState.Completed,
				UserData = new DliItemInfo { OutputFileNameAfterDownloading = "/music/b.mp3" } };
			DliItemInfo info = new DliItemInfo { SubItems = new List<DliItem> { bare, song }, CheckedSubItems = new List<DliItem> { bare, song } };
			View(main).Items.Add(new DliItem(DliItem.ItemKind.Playlist) { Title = "list", State = DliItem.ItemState.Completed, UserData = info });
			List<string> files = new List<string>();
			Assert.False((bool)Call(main, "CollectCompletedFiles", files));
			Assert.Equal(new[] { "/music/b.mp3" }, files);
			main.Close();
		}
	}

	[Fact]
	public void A_playlists_detection_told_from_a_worker_thread_only_marks_it_ready()
	{
		using (Main main = NewMain(NewFolder()))
		{
			DliItem video = new DliItem("file:///v.mp4") { State = DliItem.ItemState.Completed, UserData = new DliItemInfo() };
			DliItemInfo info = new DliItemInfo { Id = 7, SubItems = new List<DliItem> { video }, CheckedSubItems = new List<DliItem> { video } };
			DliItem playlist = new DliItem(DliItem.ItemKind.Playlist) { Title = "list", State = DliItem.ItemState.Ready, UserData = info };
			View(main).Items.Add(playlist);
			new System.Threading.Thread(() => Call(main, "ProcessPlaylistCompleted", 7UL)).Start();
			Assert.True(WaitFor(() => info.ItemsReadyToDownload));
			// The playlist is not processed: it stays ready and out of the history.
			Assert.Equal(DliItem.ItemState.Ready, playlist.State);
			Assert.DoesNotContain(playlist, Field<List<DliItem>>(main, "historyItems"));
			main.Close();
		}
	}

	[Fact]
	public void A_caption_is_saved_beside_the_download_with_the_language_its_address_names()
	{
		string folder = NewFolder();
		using (Main main = NewMain(folder))
		{
			// The address holds the language between its body markers: .../cc<body>en</body>.
			string caption = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "cc<body>en<")).FullName, "body>");
			File.WriteAllText(caption, "<transcript><text start=\"1\" dur=\"2\">Hello</text></transcript>");
			DliItemInfo info = new DliItemInfo { OutputFileNameAfterDownloading = Path.Combine(folder, "clip.mp4"), CcUrls = new[] { "file://" + caption } };
			Call(main, "DownloadSubtitles", new DliItem("file:///clip.mp4") { UserData = info });
			Assert.Contains("Hello", File.ReadAllText(Path.Combine(folder, "clip.en.srt")));
			main.Close();
		}
	}
}
