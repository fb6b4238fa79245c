using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;
using static TestSupport;
using WebMediaFormatType = AlnoZa.dlhpr_extern.WebMediaFormatType;

/// <summary>The download helper's streams, thumbnails and playlists, and the order of a video's streams.</summary>
public class HelperFindsTests
{
	static object CallHelper(string method, params object[] args)
	{
		try { return typeof(Main).Assembly.GetType("DownloadHelpers.DownloadHelper").GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args); }
		catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
	}

	static VssHelpers.StreamDef Stream(ulong id, WebMediaFormatType format, ulong size, int height = 0)
	{
		return new VssHelpers.StreamDef { Id = id, VideoFormat = format, Size = size, FrameWidth = height * 16 / 9, FrameHeight = height };
	}

	[Fact]
	public void Streams_ranked_by_format_compare_the_same_either_way_round_when_a_format_is_negative()
	{
		object comparer = Activator.CreateInstance(typeof(Main).Assembly.GetType("VideoStreamSorting.StreamDefComparer"), true);
		comparer.GetType().GetMethod("SetSortByFormat").Invoke(comparer, new object[] { true });
		IComparer<VssHelpers.StreamDef> compare = (IComparer<VssHelpers.StreamDef>)comparer;
		var negative = Stream(1, (WebMediaFormatType)(-1), 100, 360);
		foreach (var other in new[] { Stream(2, WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, 200, 720), Stream(3, (WebMediaFormatType)(-2), 300, 480) })
			Assert.Equal(-Math.Sign(compare.Compare(other, negative)), Math.Sign(compare.Compare(negative, other)));
	}

	[Fact]
	public void An_audio_preset_takes_the_largest_audio_stream_when_the_last_stream_is_a_larger_video()
	{
		DliItemInfo info = new DliItemInfo { StreamDefs = new List<VssHelpers.StreamDef> {
			Stream(1, WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO, 1000), Stream(2, WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO, 3000),
			Stream(3, WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, 50000, 720) } };
		DliItem item = new DliItem("file:///clip.mp4") { UserData = info };
		// The shipped "MP3 audio" preset: no frame size, audio only.
		PresetList presets = PresetCollection.Load("Conversion").Presets;
		Assert.Equal(0, presets[0].VideoHeight);

		CallHelper("ApplyPresetFormat", presets, 0, item, false);
		Assert.Equal(2ul, info.SelectedItemFileId);
	}

	[Fact]
	public void Loading_a_thumbnail_closes_its_file()
	{
		string path = Path.Combine(NewFolder(), "thumb.png");
		using (Bitmap picture = new Bitmap(120, 90))
			picture.Save(path, ImageFormat.Png);
		DliItem item = new DliItem("file:///clip.mp4") { ThumbnailUrl = new Uri(path).AbsoluteUri };

		CallHelper("LoadThumbnail", item);
		Assert.NotNull(item.Thumbnail);
		using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
	}

	[Fact]
	public void An_empty_playlist_of_a_link_that_may_be_a_video_lists_the_link_again_and_leaves_the_removed_row_alone()
	{
		string folder = NewFolder();
		string media = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, StringTable.StringTable.Get(10614))).FullName, "clip.mp4");
		File.WriteAllBytes(media, new byte[1000]);
		using (Main main = NewMainWithOutputFolder(folder))
		{
			main.Show();
			Dl2View view = Field<Dl2View>(main, "downloadView");
			DliItem item = new DliItem(media) { Kind = DliItem.ItemKind.Playlist, State = DliItem.ItemState.Opening,
				UserData = new DliItemInfo { Id = 7, OriginalUrl = media, OriginalUrlSubtype = 1 } };
			view.Items.Add(item);

			// The parser's answer when it finds no playlist: no text, no entries.
			Call(main, "HandlePlaylistCompleted", 7u, 0, "", "");
			Assert.DoesNotContain(item, view.Items);
			Assert.Equal(media, view.Items.Single().Url);
			Assert.Equal(DliItem.ItemState.Opening, item.State);
			Assert.Null(((DliItemInfo)item.UserData).LastErrorMessage);
			main.Close();
		}
	}
}
