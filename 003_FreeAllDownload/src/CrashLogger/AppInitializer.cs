namespace CrashLogger
{
	/// <summary>The obfuscator's start-up hook: it sets up the program's log and records the start.</summary>
	internal static class AppInitializer
	{
		internal static void InitializeLogging()
		{
			AlnoZa.AppFx.DvsMain.Log = AlnoZa.AppFx.Logger.GetLogger(typeof(FreeAllDownload.Main).Name);
			AlnoZa.AppFx.DvsMain.Log.Info("Started " + typeof(AppInitializer).Assembly.GetName().Version);
		}
	}
}
