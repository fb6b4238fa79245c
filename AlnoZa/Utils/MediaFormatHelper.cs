using System;
using static AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
	public class MediaFormatHelper
	{
		public enum PopularListCategory { Popular, Latest, LatestFunny }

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
	
		static readonly string[] extensions = { "", "flv", "mp4", "webm", "3gp", "m4a", "mp4", "jpg" };

		/// <summary>The file extension (no dot) of a stream format; empty for an unknown one.</summary>
		public static string fileExtensionByFormat(dlhpr_extern.WebMediaFormatType format)
		{
			int i = (int)format;
			return i >= 0 && i < extensions.Length ? extensions[i] : "";
		}

		/// <summary>The stream format of a file extension (with or without its dot); unknown for others.</summary>
		public static dlhpr_extern.WebMediaFormatType GetFormatByExt(string ext)
		{
			ext = (ext ?? "").TrimStart('.').ToLowerInvariant();
			switch (ext)
			{
				case "mp3": case "m4a": case "aac": case "ogg": case "wav": case "wma": case "flac": return dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;
				case "jpeg": return dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG;
			}
			int i = System.Array.IndexOf(extensions, ext);
			return i > 0 ? (dlhpr_extern.WebMediaFormatType)i : dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
		}
	}
}
