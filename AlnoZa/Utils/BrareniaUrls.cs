namespace AlnoZa.Utils
{
	public static class BrareniaUrls
	{
		/// <summary>Root of the maker's web site. The real address is not in the repository; this one is neutral.</summary>
		public static string CompanyWwwRoot = "http://www.example.com/";
		public static string CompanyRootUrl = CompanyWwwRoot;
		public static string ForumsUrlPart = "forums/";

		/// <summary>The site root with a place ({0}) for the language part, e.g. "de/"; see LocaleUtils.</summary>
		public static string CompanyWwwRootUrlLangTemplate = "http://www.example.com/{0}";

		/// <summary>Path of the guides below the site root.</summary>
		public static string GuidesUrlPart = "guides/";
	}
}
