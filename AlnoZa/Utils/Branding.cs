namespace AlnoZa.Utils
{
	public static class Branding
	{
		/// <summary>The page where a newer version is asked for (on the neutral site of DvsUrls).</summary>
		public static string UpdateRequestPageUrl = BrareniaUrls.CompanyWwwRoot + "update";
	}
}
