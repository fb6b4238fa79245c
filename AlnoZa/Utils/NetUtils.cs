using System;
using System.Diagnostics;

namespace AlnoZa.Utils
{
	public static class NetUtils
	{
		/// <summary>How the programs reach the network (the UseProxy setting).</summary>
		public enum ProxyConfiguration { DoNotUseProxy, UseSystemProxy, UseCustomProxy }

		/// <summary>Opens the link in the default browser; 0 when it was handed over, 1 when that failed.</summary>
		public static int OpenUrlInBrowser(string url)
		{
			try
			{
				Process.Start(url);
				return 0;
			}
			catch (Exception)
			{
				return 1;
			}
		}
	}
}
