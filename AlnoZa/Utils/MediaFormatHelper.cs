using System;
using static AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
	public class MediaFormatHelper
	{
		public enum PopularListCategory { Latest, LatestFunny }

		public enum SortType { ById, ByTitle, ByDuration, BySize, ByUploadDate, ByDownloadDate }

		/// <summary>An entry of the popular menu: a link to a list of videos.</summary>
		public class PopularListItem
		{
			public PopularListItem(string url, string title, uint groupId, PopularListCategory category, string imageResourceName)
			{
				Url = url; Title = title; GroupId = groupId; Category = category; ImageResourceName = imageResourceName;
			}

			public string Url { get; private set; }
			public string Title { get; private set; }
			public uint GroupId { get; private set; }
			public PopularListCategory Category { get; private set; }
			public string ImageResourceName { get; private set; }
		}

		/// <summary>The media format of a file extension (with or without the dot, any case); unknown for others.</summary>
		public static WebMediaFormatType GetFormatByExt(string ext)
		{
			switch ((ext ?? "").TrimStart('.').ToLowerInvariant())
			{
				case "mp4": case "m4v": return WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4;
				case "flv": return WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV;
				case "webm": return WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM;
				case "3gp": return WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP;
				case "mp3": case "m4a": case "aac": case "ogg": return WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;
				case "jpg": case "jpeg": return WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG;
				default: return WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
			}
		}
	}
}
