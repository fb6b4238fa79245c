using Microsoft.Win32;

namespace AlnoZa.Utils
{
	public static class IEBrowser
	{
		/// <summary>False when Internet Explorer's Internet zone blocks stored cookies (its setting 1A02 is 3).</summary>
		public static bool CookiesEnabled
		{
			get
			{
				using (RegistryKey zone = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3"))
					return zone == null || !(zone.GetValue("1A02") is int) || (int)zone.GetValue("1A02") != 3;
			}
		}
	}
}
