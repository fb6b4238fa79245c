using System.Globalization;
using static AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
	/// <summary>The streams the engine finds for a video, and their texts in the format menus.</summary>
	public static class VssHelpers
	{
		/// <summary>One stream of a video: its engine id, format, frame and size in bytes.</summary>
		public class StreamDef
		{
			public ulong Id { get; set; }
			public WebMediaFormatType VideoFormat { get; set; }
			public uint FrameWidth { get; set; }
			public uint FrameHeight { get; set; }
			public ulong Size { get; set; }
		}

		/// <summary>"MP4 1280x720 (12.5 MB)"; a video-only stream counts the audio stream it is united with.</summary>
		public static string StreamDefToLongString(this StreamDef stream, ulong audioSize)
		{
			string format = stream.VideoFormat.ToString().Replace("MEDIA_FORMAT_TYPE_", "");
			string frame = stream.FrameWidth > 0 && stream.FrameHeight > 0 ? string.Format(" {0}x{1}", stream.FrameWidth, stream.FrameHeight) : "";
			return string.Format("{0}{1} ({2})", format, frame, GetStreamSizeStr(stream, audioSize));
		}

		/// <summary>The size in MB with one decimal.</summary>
		public static string GetStreamSizeStr(this StreamDef stream, ulong audioSize)
		{
			ulong size = stream.Size + (stream.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY ? audioSize : 0);
			return (size / 1048576.0).ToString("0.0", CultureInfo.InvariantCulture) + " MB";
		}
	}
}
