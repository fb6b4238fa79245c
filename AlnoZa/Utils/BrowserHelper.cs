using Microsoft.Win32;

namespace AlnoZa.Utils
{
	/// <summary>The program's entry in a browser's context menu.</summary>
	public static class BrowserHelper
	{
		static ILogWriter log;

		public static void SetLogger(ILogWriter logger) { log = logger; }

		/// <summary>
		/// Adds or removes the "download with" entry of the program in the browser's context menu: Internet
		/// Explorer's under its MenuExt key; other browsers keep theirs in an add-on, which is not installed here.
		/// </summary>
		public static void AddOrRemoveToBrowserCtxMenu(BrowserType browser, string appName, bool add)
		{
			if (browser != BrowserType.IEBrowser)
			{
				if (log != null)
					log.Info("No context menu add-on for " + browser);
				return;
			}
			string key = @"Software\Microsoft\Internet Explorer\MenuExt\" + appName;
			if (add)
				using (RegistryKey menuKey = Registry.CurrentUser.CreateSubKey(key))
					menuKey.SetValue("", appName);
			else
				Registry.CurrentUser.DeleteSubKeyTree(key, false);
		}
	}
}
