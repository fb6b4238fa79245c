using System;
using System.IO;

namespace AlnoZa.Utils
{
	public static class ChromeBrowser
	{
		/// <summary>False when Chrome's default profile blocks cookies (its default content setting for cookies is 2).</summary>
		public static bool CookiesEnabled
		{
			get
			{
				foreach (string prefs in new[] {
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/google-chrome/Default/Preferences"),
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google/Chrome/User Data/Default/Preferences") })
				{
					if (File.Exists(prefs) && File.ReadAllText(prefs).Replace(" ", "").Contains("\"default_content_setting_values\":{\"cookies\":2"))
						return false;
				}
				return true;
			}
		}
	}
}
