using System.Globalization;

namespace AlnoZa.Utils
{
	public static class LocaleUtils
	{
		/// <summary>The cultures the site has pages in besides English.</summary>
		public static readonly System.Collections.Generic.ICollection<string> CulturesSupportedOnSite = new[] { "de", "es", "fr", "it", "ja", "pt", "ru" };

		/// <summary>The template's language part for the current UI culture; see FormatBrareniaStringWithCultureID.</summary>
		public static string FormatBrareniaStringWithCultureName(string template, bool english, int index)
		{
			return FormatBrareniaStringWithCultureID(template, CultureInfo.CurrentUICulture.Name, english, index, false);
		}

		/// <summary>
		/// Fills the language part ({0}) of a site address template: nothing for English (or when english is set),
		/// otherwise the culture's two-letter name and "/", e.g. "de/" for "de-AT". The index and the last flag
		/// choose nothing on this site.
		/// </summary>
		public static string FormatBrareniaStringWithCultureID(string template, string cultureName, bool english, int index, bool unused)
		{
			string lang = string.IsNullOrEmpty(cultureName) ? "" : cultureName.Split('-')[0].ToLowerInvariant();
			return string.Format(template, english || lang == "" || lang == "en" ? "" : lang + "/");
		}
	
		/// <summary>The template's language part for the current UI culture (english: none).</summary>
		public static string FormatDvsStringWithCultureName(string template, bool english)
		{
			return FormatBrareniaStringWithCultureName(template, english, 0);
		}

		/// <summary>The template's language part for the named culture; see FormatBrareniaStringWithCultureID.</summary>
		public static string FormatDvsStringWithCultureName(string template, string cultureName, bool english, int index)
		{
			return FormatBrareniaStringWithCultureID(template, cultureName, english, index, false);
		}
	}
}
