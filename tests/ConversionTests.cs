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

/// <summary>The playlist dialog opened from a playlist row of the main list, and the tags dialog after a download.</summary>
public class ConversionTests
{
	static Main NewMain(string config)
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
		Main main = new Main();
		main.Show();
		return main;
	}

	/// <summary>A playlist row of the main list with three checked videos of 1, 2 and 3 minutes.</summary>
	static DliItem Playlist()
	{
		DliItemInfo info = new DliItemInfo { Id = 100, SubItems = new List<DliItem>() };
		for (int i = 0; i < 3; i++)
			info.SubItems.Add(new DliItem("file:///v" + i) { Title = "v" + i, Duration = 60 * (i + 1), Checked = true, State = DliItem.ItemState.Ready,
				UserData = new DliItemInfo { Id = (ulong)(i + 1), VideoIndex = i } });
		return new DliItem("file:///list") { Title = "list", Kind = DliItem.ItemKind.Playlist, State = DliItem.ItemState.Ready, UserData = info };
	}

	[Fact]
	public void A_playlist_row_opens_the_playlist_dialog_and_ok_hands_the_choice_back_to_the_row()
	{
		using (Main main = NewMain(NewFolder()))
		{
			Dl2View view = Field<Dl2View>(main, "downloadView");
			DliItem playlist = Playlist();
			view.Items.Add(playlist);
			List<DliItem> listed = null;
			Answering(dialog =>
			{
				Assert.IsType<PlaylistForm>(dialog);
				listed = Field<Dl2View>(dialog, "playlistView").Items.ToList();
				// The second video is unchecked in the dialog's list, then OK.
				Call(dialog, "OnRowAction", dialog,
					new Dl2View.RowActionEventArgs(ListItemActionType.CheckClicked, listed[1]) { Param = false });
				Field<Button>(dialog, "confirmButton").PerformClick();
			}, () => Call(main, "OnRowAction", view, new Dl2View.RowActionEventArgs(ListItemActionType.DoubleClick, playlist)));

			Assert.Equal(((DliItemInfo)playlist.UserData).SubItems, listed);
			Assert.Equal(3, playlist.VideoCount);
			Assert.Equal(2, playlist.CheckedVideoCount);
			Assert.Equal(60 + 180, playlist.Duration);
			// The dialog is made anew the next time.
			Assert.Null(Field<PlaylistForm>(main, "playlistForm"));
			main.Close();
		}
	}

	[Fact]
	public void The_convert_to_menu_offers_the_formats_a_row_has_and_choosing_one_sets_the_rows_stream()
	{
		using (Main main = NewMain(NewFolder()))
		{
			Dl2View view = Field<Dl2View>(main, "downloadView");
			VssHelpers.StreamDef low = new VssHelpers.StreamDef { Id = 1, VideoFormat = AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, FrameWidth = 640, FrameHeight = 360, Size = 1000 };
			VssHelpers.StreamDef high = new VssHelpers.StreamDef { Id = 2, VideoFormat = AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, FrameWidth = 1280, FrameHeight = 720, Size = 5000 };
			DliItemInfo info = new DliItemInfo { InfoDetectedSuccessfully = true, SelectedItemFileId = 1, StreamDefs = new List<VssHelpers.StreamDef> { low, high } };
			DliItem item = new DliItem("file:///clip.mp4") { Title = "clip", State = DliItem.ItemState.Ready, UserData = info };
			view.Items.Add(item);
			view.SelectItem(item);

			// The list's menu opens (Main.ItemCommands's handler, then Main.ItemMenu's menu state).
			Call(main, "OnItemMenuOpening", Field<ContextMenuStrip>(main, "itemMenu"), new System.ComponentModel.CancelEventArgs());
			ToolStripMenuItem presets = Field<ToolStripMenuItem>(main, "presetsMenuItem");
			Assert.True(presets.Enabled);
			Assert.Equal(new[] { "MP4 720p", "MP4 360p" }, presets.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));

			presets.DropDownItems[0].PerformClick();
			Assert.Equal(2ul, info.SelectedItemFileId);
			main.Close();
		}
	}

	/// <summary>Four silent MPEG-1 layer III frames: a file the tags can be written into.</summary>
	static string Mp3Data(string path)
	{
		File.WriteAllBytes(path, Enumerable.Range(0, 4).SelectMany(i => new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.Concat(new byte[413])).ToArray());
		return path;
	}

	[Fact]
	public void Tags_entered_for_a_converted_playlist_video_are_written_into_its_file()
	{
		using (Main main = NewMain(NewFolder()))
		{
			Dl2View view = Field<Dl2View>(main, "downloadView");
			DliItem playlist = Playlist();
			DliItemInfo rowInfo = (DliItemInfo)playlist.UserData;
			rowInfo.ConvItem = new ConversionItem("", "", new ConversionInfo(), null, new TagsFormStateData());
			// The first video is converted: its conversion item names the converted file, with the tags Main.ItemControl gave it.
			DliItem video = rowInfo.SubItems[0];
			video.State = DliItem.ItemState.Completed;
			string file = Mp3Data(Path.Combine(NewFolder(), "v0.mp3"));
			((DliItemInfo)video.UserData).ConvItem = new ConversionItem("", file, new ConversionInfo { Title = "v0", Track = 1, AttachPicture = true }, null, new TagsFormStateData());
			view.Items.Add(playlist);

			Answering(dialog =>
			{
				if (dialog is PlaylistForm)
				{
					// The video is selected and the dialog's Tags command is chosen; then OK (after the timer's turn, so
					// that it answers the tags dialog).
					dialog.BeginInvoke(new Action(() =>
					{
						Field<Dl2View>(dialog, "playlistView").SelectItem(video);
						Call(dialog, "OnTagsMenuClick", dialog, EventArgs.Empty);
						Field<Button>(dialog, "confirmButton").PerformClick();
					}));
					return;
				}
				// The tags dialog: an artist and an album are typed in, and the picture is not to be added.
				Assert.IsType<TagsForm>(dialog);
				dialog.Controls.Find("artistBox", false)[0].Text = "Band";
				dialog.Controls.Find("albumBox", false)[0].Text = "Album";
				((CheckBox)dialog.Controls.Find("pictureBox", false)[0]).Checked = false;
				((Button)dialog.Controls.Find("okButton", false)[0]).PerformClick();
			}, () => Call(main, "OnRowAction", view, new Dl2View.RowActionEventArgs(ListItemActionType.DoubleClick, playlist)));
			// The picture choice is kept in the setting the options and the next items read.
			Assert.False(main.GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString()));

			// The tags are written on a thread of their own.
			for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end; Application.DoEvents())
			{
				try
				{
					using (TagLib.File read = TagLib.File.Create(file))
						if (read.Tag.Album == "Album")
							break;
				}
				catch (IOException) { }
			}
			using (TagLib.File read = TagLib.File.Create(file))
			{
				Assert.Equal("v0", read.Tag.Title);
				Assert.Equal(new[] { "Band" }, read.Tag.Performers);
				Assert.Equal("Album", read.Tag.Album);
			}
			main.Close();
		}
	}

	[Fact]
	public void A_bare_release_year_from_the_tag_look_up_is_taken_with_the_track_number()
	{
		using (Main main = NewMain(NewFolder()))
		{
			var dict = new AlnoZa.RockIdHelper.DictHelper();
			Dictionary<string, string> entries = Field<Dictionary<string, string>>(dict, "Entries");
			entries["ReleaseDate"] = "2011";
			entries["TrackNumber"] = "7";
			TagsInfo info = new TagsInfo();
			Call(main, "FillTagsFromEntries", dict, info);
			Assert.Equal("2011", info.Year);
			Assert.Equal(7, info.Track);
			main.Close();
		}
	}
}
