using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;
using static TestSupport;
using static AlnoZa.dlhpr_extern;

/// <summary>The playlist dialog as Main opens it (ShowDialog), driven through its own handlers while it shows.</summary>
public class PlaylistFormTests
{
	/// <summary>Runs one of the dialog's handlers, as its control's event does when no arguments are given.</summary>
	static void Call(PlaylistForm form, string handler, params object[] args)
	{
		TestSupport.Call(form, handler, args.Length > 0 ? args : new object[] { form, EventArgs.Empty });
	}

	static void Row(PlaylistForm form, ListItemActionType action, DliItem video, object param = null)
	{
		Call(form, "OnRowAction", form, new Dl2View.RowActionEventArgs(action, video) { Param = param });
	}

	/// <summary>A playlist row as the main list has it: its videos checked and Ready, each with two streams.</summary>
	static DliItem Playlist(params string[] titles)
	{
		DliItemInfo info = new DliItemInfo { Id = 100, SubItems = new List<DliItem>() };
		for (int i = 0; i < titles.Length; i++)
		{
			VssHelpers.StreamDef low = new VssHelpers.StreamDef { Id = 10 * (ulong)i + 1, VideoFormat = WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP, Size = 1048576 };
			VssHelpers.StreamDef high = new VssHelpers.StreamDef { Id = 10 * (ulong)i + 2, VideoFormat = WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, FrameWidth = 1280, FrameHeight = 720, Size = 5242880 };
			info.SubItems.Add(new DliItem("file:///v" + i) { Title = titles[i], Duration = 60 * (i + 1), Checked = true,
				UserData = new DliItemInfo { Id = (ulong)(i + 1), VideoIndex = i, SelectedItemFileId = low.Id, StreamDefs = new List<VssHelpers.StreamDef> { low, high } } });
		}
		return new DliItem("file:///list") { Title = "list", Kind = DliItem.ItemKind.Playlist, UserData = info };
	}

	static List<DliItem> Videos(DliItem playlist) { return ((DliItemInfo)playlist.UserData).SubItems; }

	/// <summary>A dialog with settings of its own; simpleList turns on the simplified playlist.</summary>
	static PlaylistForm NewForm(bool simpleList = false)
	{
		PropsProvider settings = new PropsProvider(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "settings.txt"));
		if (simpleList)
			settings.set(Main.PreferenceKeys.SimplifiedPlaylist.ToString(), true);
		return new PlaylistForm(settings);
	}

	/// <summary>Shows the dialog as Main does, runs the actions once it shows, then presses its button (or closes it by the window).</summary>
	static DialogResult Show(PlaylistForm form, DliItem playlist, Action<PlaylistForm> actions, bool pressOk = true)
	{
		Exception error = null;
		Timer guard = new Timer { Interval = 20000 };
		guard.Tick += (s, e) => { guard.Stop(); form.Close(); };
		form.Shown += (s, e) =>
		{
			try { actions(form); }
			catch (Exception ex) { error = ex; }
			if (pressOk && error == null)
				Field<Button>(form, "confirmButton").PerformClick();
			else
				form.Close();
		};
		guard.Start();
		DialogResult result = form.ShowDialog(playlist, Path.GetTempPath(), new List<Preset>(), null);
		guard.Dispose();
		if (error != null)
			ExceptionDispatchInfo.Capture(error).Throw();
		return result;
	}

	[Fact]
	public void Ok_hands_the_checked_videos_and_their_length_back_to_the_item()
	{
		DliItem playlist = Playlist("a", "b", "c");
		using (PlaylistForm form = NewForm())
		{
			DialogResult result = Show(form, playlist, f =>
			{
				Assert.Equal(Videos(playlist), Field<Dl2View>(f, "playlistView").Items);
				Row(f, ListItemActionType.CheckClicked, Videos(playlist)[1], false);
				Assert.False(Field<CheckBox>(f, "checkAllBox").Checked);
			});
			Assert.Equal(DialogResult.OK, result);
		}
		DliItemInfo info = (DliItemInfo)playlist.UserData;
		Assert.Equal(new[] { "a", "c" }, info.CheckedSubItems.Select(v => v.Title));
		Assert.Equal(60 + 180, info.SelectedVideosDuration);
	}

	[Fact]
	public void Sorting_orders_the_videos_and_the_same_key_again_reverses_them()
	{
		DliItem playlist = Playlist("b", "c", "a");
		using (PlaylistForm form = NewForm())
			Show(form, playlist, f =>
			{
				Call(f, "OnSortByTitle");
				Assert.Equal(new[] { "a", "b", "c" }, Videos(playlist).Select(v => v.Title));
				Assert.Equal(Videos(playlist), Field<Dl2View>(f, "playlistView").Items);
				Call(f, "OnSortByTitle");
				Assert.Equal(new[] { "c", "b", "a" }, Videos(playlist).Select(v => v.Title));
				Call(f, "OnSortById");
				Assert.Equal(new[] { "b", "c", "a" }, Videos(playlist).Select(v => v.Title));
			});
	}

	[Fact]
	public void Bulk_checks_leave_finished_videos_as_they_are()
	{
		DliItem playlist = Playlist("a", "b", "c");
		Videos(playlist)[2].State = DliItem.ItemState.Completed;
		using (PlaylistForm form = NewForm())
			Show(form, playlist, f =>
			{
				Call(f, "OnDeselectAllMenu");
				Assert.Equal(new[] { false, false, true }, Videos(playlist).Select(v => v.Checked));
				Call(f, "InvertSelection");
				Assert.Equal(new[] { true, true, true }, Videos(playlist).Select(v => v.Checked));
				Assert.True(Field<CheckBox>(f, "checkAllBox").Checked);
			});
	}

	[Fact]
	public void A_video_checked_while_the_playlist_is_paused_waits_paused()
	{
		DliItem playlist = Playlist("a", "b");
		playlist.State = DliItem.ItemState.Paused;
		using (PlaylistForm form = NewForm())
			Show(form, playlist, f => Row(f, ListItemActionType.CheckClicked, Videos(playlist)[0], true));
		Assert.Equal(DliItem.ItemState.Paused, Videos(playlist)[0].State);
		Assert.Equal(DliItem.ItemState.Ready, Videos(playlist)[1].State);
	}

	[Fact]
	public void Unchecking_the_last_video_to_do_when_others_are_done_tells_main()
	{
		DliItem playlist = Playlist("a", "b");
		Videos(playlist)[1].State = DliItem.ItemState.Completed;
		DliItem told = null;
		using (PlaylistForm form = NewForm())
		{
			form.CancelActionClick += (item, id) => told = item;
			Show(form, playlist, f => Row(f, ListItemActionType.CheckClicked, Videos(playlist)[0], false));
		}
		Assert.Same(playlist, told);
	}

	[Fact]
	public void Unchecking_one_of_several_videos_to_do_does_not_tell_main()
	{
		DliItem playlist = Playlist("a", "b", "c");
		Videos(playlist)[2].State = DliItem.ItemState.Completed;
		DliItem told = null;
		using (PlaylistForm form = NewForm())
		{
			form.CancelActionClick += (item, id) => told = item;
			Show(form, playlist, f => Row(f, ListItemActionType.CheckClicked, Videos(playlist)[0], false));
		}
		Assert.Null(told);
	}

	[Fact]
	public void Removing_selected_videos_takes_them_out_of_the_playlist()
	{
		DliItem playlist = Playlist("a", "b", "c", "d");
		using (PlaylistForm form = NewForm())
			Show(form, playlist, f =>
			{
				Dl2View view = Field<Dl2View>(f, "playlistView");
				view.SelectedItems.Add(Videos(playlist)[1]);
				view.SelectedItems.Add(Videos(playlist)[2]);
				Call(f, "RemoveSelectedVideos");
				Assert.Equal(new[] { "a", "d" }, view.Items.Select(v => v.Title));
			});
		Assert.Equal(new[] { "a", "d" }, Videos(playlist).Select(v => v.Title));
		Assert.Equal(2, ((DliItemInfo)playlist.UserData).CheckedSubItems.Count);
	}

	[Fact]
	public void In_the_simple_list_checks_and_removals_follow_the_rows()
	{
		DliItem playlist = Playlist("a", "b", "c", "d");
		using (PlaylistForm form = NewForm(true))
			Show(form, playlist, f =>
			{
				ListView list = Field<ListView>(f, "itemListView");
				Assert.True(list.Visible);
				list.Items[0].Checked = false;
				list.Items[1].Selected = list.Items[3].Selected = true;
				Call(f, "RemoveSelectedVideos");
				Assert.Equal(new[] { "a", "c" }, list.Items.Cast<ListViewItem>().Select(r => r.Text));
			});
		Assert.Equal(new[] { "a", "c" }, Videos(playlist).Select(v => v.Title));
		Assert.Equal(new[] { "c" }, ((DliItemInfo)playlist.UserData).CheckedSubItems.Select(v => v.Title));
	}

	[Fact]
	public void In_the_simple_list_removing_rows_found_by_a_search_or_none_left_takes_the_right_videos()
	{
		DliItem playlist = Playlist("a", "ab", "b", "bb");
		using (PlaylistForm form = NewForm(true))
			Show(form, playlist, f =>
			{
				ListView list = Field<ListView>(f, "itemListView");
				Field<Control>(f, "searchBox").Text = "b";
				Assert.Equal(new[] { "ab", "b", "bb" }, list.Items.Cast<ListViewItem>().Select(r => r.Text));
				list.Items[0].Selected = list.Items[2].Selected = true;
				Call(f, "RemoveSelectedVideos");
				Assert.Equal(new[] { "b" }, list.Items.Cast<ListViewItem>().Select(r => r.Text));
				list.Items[0].Selected = true;
				Call(f, "RemoveSelectedVideos");
				Call(f, "RemoveSelectedVideos");
			});
		Assert.Equal(new[] { "a" }, Videos(playlist).Select(v => v.Title));
	}

	[Fact]
	public void The_format_button_lists_the_streams_and_the_chosen_one_becomes_the_videos_format()
	{
		DliItem playlist = Playlist("a");
		DliItem video = Videos(playlist)[0];
		ulong redetected = 0;
		using (PlaylistForm form = NewForm())
		{
			form.showAllFormatsClick += (item, id) => redetected = id;
			Show(form, playlist, f =>
			{
				Row(f, ListItemActionType.FormatButtonClicked, video);
				ContextMenuStrip menu = Field<ContextMenuStrip>(f, "listViewMenu");
				Assert.True(((ToolStripMenuItem)menu.Items[0]).Checked);
				menu.Items[1].PerformClick();
				menu.Items[3].PerformClick();
				menu.Close();
			});
		}
		Assert.Equal(2UL, ((DliItemInfo)video.UserData).SelectedItemFileId);
		Assert.Equal("5.0 MB", video.EstimatedSize);
		Assert.Equal(1UL, redetected);
	}

	[Fact]
	public void The_menu_offers_removing_and_checking_only_unfinished_selected_videos()
	{
		DliItem playlist = Playlist("a", "b");
		Videos(playlist)[1].State = DliItem.ItemState.Completed;
		using (PlaylistForm form = NewForm())
			Show(form, playlist, f =>
			{
				Dl2View view = Field<Dl2View>(f, "playlistView");
				view.SelectedItems.Add(Videos(playlist)[0]);
				Call(f, "ContextMenuOpening", f, new System.ComponentModel.CancelEventArgs());
				Assert.True(Field<ToolStripMenuItem>(f, "removeMenuItem").Enabled);
				Assert.False(Field<ToolStripMenuItem>(f, "openMenuItem").Enabled);
				view.SelectedItems.Add(Videos(playlist)[1]);
				Call(f, "ContextMenuOpening", f, new System.ComponentModel.CancelEventArgs());
				Assert.False(Field<ToolStripMenuItem>(f, "removeMenuItem").Enabled);
				Assert.False(Field<ToolStripMenuItem>(f, "selectSelectedMenuItem").Enabled);
			});
	}

	[Fact]
	public void Download_again_hands_each_selected_link_to_main()
	{
		DliItem playlist = Playlist("a", "b", "c");
		List<string> urls = new List<string>();
		using (PlaylistForm form = NewForm())
		{
			form.RedownloadActionClick += url => urls.Add(url);
			Show(form, playlist, f =>
			{
				Field<Dl2View>(f, "playlistView").SelectedItems.Add(Videos(playlist)[2]);
				Field<Dl2View>(f, "playlistView").SelectedItems.Add(Videos(playlist)[0]);
				Call(f, "NotifySelectedUrl");
			});
		}
		Assert.Equal(new[] { "file:///v2", "file:///v0" }, urls);
	}

	[Fact]
	public void Closing_by_the_window_is_not_ok()
	{
		using (PlaylistForm form = NewForm())
			Assert.Equal(DialogResult.Cancel, Show(form, Playlist("a"), f => { }, false));
	}
}
