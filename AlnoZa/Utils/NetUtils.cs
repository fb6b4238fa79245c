using System;
using System.Diagnostics;

namespace AlnoZa.Utils
{
	public static class NetUtils
	{
		/// <summary>How the programs reach the network (the UseProxy setting).</summary>
		public enum ProxyConfiguration
		{
			DoNotUseProxy,
			SystemProxy,
			CustomProxy
		}

		/// <summary>Opens the address in the default browser: 0 on success, 1 when it can't be started.</summary>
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

		/// <summary>Opens the store page; 0 on success.</summary>
		public static int OpenStoreUrl()
		{
			return OpenUrlInBrowser(DvsUrls.StoreUrl);
		}
	}
}
