namespace AlnoZa.AppFx
{
	/// <summary>What the command line asked for: links or a file of links, to download them at once, to drop each link once done, to exit after.</summary>
	public static class CommandLineHelper
	{
		public static string Urls, UrlsFilePath;
		public static bool AutoDownload, RemoveUrlAfterProcessing, Exit, Fast;
	}
}
