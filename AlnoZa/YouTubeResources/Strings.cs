namespace AlnoZa.YouTubeResources
{
	/// <summary>Status texts that the download list shows and stores with an item.</summary>
	public static class Strings
	{
		public static string NoVideoToDownload { get { return AppFx.Strings.GetString("NoVideoToDownload"); } }
		public static string DownloadingError { get { return AppFx.Strings.GetString("DownloadingError"); } }
		public static string ConversionError { get { return AppFx.Strings.GetString("ConversionError"); } }
	}
}
