namespace AlnoZa.Utils
{
	public static class BrareniaUrls
	{
		/// <summary>Root of the maker's web site. The real address is not in the repository; this one is neutral.</summary>
		public static string CompanyWwwRoot = "http://www.example.com/";
		public static string CompanyRootUrl = CompanyWwwRoot;
		public static string ForumsUrlPart = "forums/";
	}
}
