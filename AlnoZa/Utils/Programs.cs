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
			FreeYouTubeToiPhoneConverter, FreeYouTubeToiPodConverter, FreeYouTubeToMP3ConverterClassic, FreeYouTubeToDVDConverter, FreeStudio, Unknown
		}

		public static ID GetProgramID(string id)
		{
			ID result;
			return Enum.TryParse(id, out result) ? result : ID.Unknown;
		}

		/// <summary>The family's registry key; a program's settings are below it, under its id.</summary>
		public const string DVS_REG_ROOT = @"Software\AlnoZa\";

		/// <summary>The family's own values (e.g. a recent activation).</summary>
		public const string DVS_REG_KEY = DVS_REG_ROOT + "Common";

		/// <summary>The programs started with the system, one value a program.</summary>
		public const string STARTUP_REG_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";

		/// <summary>Names of the values an installed program keeps in the family's key.</summary>
		public enum RVN { Version }

		/// <summary>The family's tools, kept in the common bin folder under these names.</summary>
		public enum ToolID { BRARENIASysReport, BRARENIALogReport, SettingsHelper, insthpr }

		/// <summary>The registry key of a program's settings (under the current user).</summary>
		public static string GetRegKey(ID id)
		{
			return DVS_REG_ROOT + id;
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
