namespace AlnoZa.Utils
{
	/// <summary>Addresses of the family's web pages; the real ones are not in the repository, these are neutral.</summary>
	public static class DvsUrls
	{
		/// <summary>Where the list of the programs' latest versions is published.</summary>
		public static string UpdateDirectoryUrl = BrareniaUrls.CompanyWwwRoot + "updates/";
		public static string AboutCuda = BrareniaUrls.CompanyWwwRoot + "guides/gpu-nvidia";
		public static string AboutAti = BrareniaUrls.CompanyWwwRoot + "guides/gpu-amd";
		public static string CompanyWwwRoot = BrareniaUrls.CompanyWwwRoot;
		/// <summary>The part of a site address that tells the page was opened from a program.</summary>
		public static string FromDvsAppPart = "?from=app";
		public static string StoreUrl = BrareniaUrls.CompanyWwwRoot + "store";
	}
}
