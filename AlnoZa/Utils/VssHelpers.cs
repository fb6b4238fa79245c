using System.Collections.Generic;
using System.Globalization;

namespace AlnoZa.Utils
{
	/// <summary>The streams the download-helper engine reports for a media item, and their captions.</summary>
	public static class VssHelpers
	{
		/// <summary>One stream of the media info ("streams" of dlhpr.getMediaUrlInfo_raw); Id is numbered by the reader.</summary>
		public class StreamDef
		{
			public ulong Id;
			public string StreamUrl;
			public dlhpr_extern.WebMediaFormatType VideoFormat;
			public ulong Size;
			public int FrameWidth, FrameHeight;
			/// <summary>The stream's resolution standard (see GetDRStandard).</summary>
			public uint DRStandard { get { return GetDRStandard((uint)FrameHeight); } }
		}

		public static StreamDef GetStreamDefById(List<StreamDef> streams, ulong id)
		{
			if (streams == null)
				return null;
			foreach (StreamDef sd in streams)
				if (sd.Id == id)
					return sd;
			return streams.Count > 0 ? streams[0] : null;
		}

		/// <summary>The resolution standard of a frame height: the height itself (0 for none).</summary>
		public static uint GetDRStandard(uint frameHeight) { return frameHeight; }

		/// <summary>The resolution standard of a video stream ("720p"); empty without a frame size.</summary>
		public static string GetStreamDRStandardStr(this StreamDef sd)
		{
			return sd == null || sd.FrameHeight == 0 ? "" : sd.FrameHeight + "p";
		}

		/// <summary>Size of the stream, with the audio stream's size added to a video-only one.</summary>
		public static string GetStreamSizeStr(this StreamDef sd, ulong audioSize)
		{
			if (sd == null || sd.Size == 0)
				return "";
			ulong size = sd.Size + (sd.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY ? audioSize : 0);
			return (size / 1048576.0).ToString("0.0", CultureInfo.InvariantCulture) + " MB";
		}

		/// <summary>Format, frame size and size of the stream, as the format column shows it.</summary>
		public static string StreamDefToLongString(this StreamDef sd, ulong audioSize)
		{
			if (sd == null)
				return "";
			string text = MediaFormatHelper.fileExtensionByFormat(sd.VideoFormat).TrimStart('.').ToUpperInvariant();
			if (sd.FrameWidth != 0 && sd.FrameHeight != 0)
				text += " " + sd.FrameWidth + "x" + sd.FrameHeight;
			string size = GetStreamSizeStr(sd, audioSize);
			return size == "" ? text : text + " (" + size + ")";
		}
	}
}
