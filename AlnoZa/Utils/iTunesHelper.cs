using System;

namespace AlnoZa.Utils
{
	public static class iTunesHelper
	{
		/// <summary>iTunes' automation object (iTunes.Application) is registered on this machine.</summary>
		public static bool IsITtunesInstalled
		{
			get
			{
				try { return Type.GetTypeFromProgID(VideoUtils.VideoFunctions.ITunesProgId) != null; }
				catch (Exception) { return false; }
			}
		}
	}
}
