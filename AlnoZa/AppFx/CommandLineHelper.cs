namespace AlnoZa.AppFx
{
	/// <summary>What the command line asked for: links or a file of links, to download them at once, to drop each link once done, to exit after.</summary>
	public static class CommandLineHelper
	{
		public static string Urls, UrlsFilePath;
		public static bool AutoDownload, RemoveUrlAfterProcessing, Exit, Fast;
		/// <summary>Presets asked for (download quality, conversion), counted from 1; 0 for none.</summary>
		public static int PresetDIndex, PresetCIndex;
		public static string OutputDir;

		/// <summary>
		/// Whether the program was started with arguments. The names of its switches are not in the program's files, so
		/// no switch is read: the values stay unset, and a link stays with the launcher (Main.m_sUrlFromTheCommandLine).
		/// </summary>
		public static bool ReadCmdArgs()
		{
			return System.Environment.GetCommandLineArgs().Length > 1;
		}
	}
}
