using System;
using System.IO;
using System.Text.RegularExpressions;

namespace AlnoZa.Utils
{
	/// <summary>The programs of the family, known by their id (the assembly name).</summary>
	public static class Programs
	{
		public enum ID
		{
			FreeDailymotionDownload, FreeNicoVideoDownload, FreeInstagramDownload, FreeCoubDownload, FreeYTVDownloaderClassic,
			FreeYouTubeToiPhoneConverter, FreeYouTubeToiPodConverter, FreeYouTubeToMP3ConverterClassic, FreeStudio, Unknown
		}

		public static ID GetProgramID(string id)
		{
			ID result;
			return Enum.TryParse(id, out result) ? result : ID.Unknown;
		}

		/// <summary>The id with its words apart, e.g. "FreeStudio" gives "Free Studio".</summary>
		public static string GetHumanName(string id)
		{
			return Regex.Replace(id ?? "", "(?<=[a-z0-9])(?=[A-Z])", " ");
		}

		/// <summary>The part of the program's web page address after the site root, e.g. "FreeStudio" gives "free-studio.htm".</summary>
		public static string GetProgramPageUrlSubstring(string id)
		{
			return GetHumanName(id).Replace(' ', '-').ToLowerInvariant() + ".htm";
		}

		/// <summary>The executable of a program installed next to this one: &lt;folder&gt;\..\id\id.exe.</summary>
		public static string GetAppPath(string id)
		{
			string folder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'));
			return Path.Combine(Path.Combine(folder, id), id + ".exe");
		}
	}
}
