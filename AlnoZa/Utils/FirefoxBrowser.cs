using System;
using System.IO;

namespace AlnoZa.Utils
{
	public static class FirefoxBrowser
	{
		/// <summary>False when a Firefox profile of the user blocks all cookies (network.cookie.cookieBehavior 2).</summary>
		public static bool CookiesEnabled
		{
			get
			{
				string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				foreach (string root in new[] { Path.Combine(home, ".mozilla/firefox"),
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla/Firefox/Profiles") })
				{
					if (!Directory.Exists(root))
						continue;
					foreach (string profile in Directory.GetDirectories(root))
					{
						string prefs = Path.Combine(profile, "prefs.js");
						if (File.Exists(prefs) && File.ReadAllText(prefs).Replace(" ", "").Contains("\"network.cookie.cookieBehavior\",2)"))
							return false;
					}
				}
				return true;
			}
		}
	}
}
