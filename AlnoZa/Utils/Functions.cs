namespace AlnoZa.Utils
{
	public static class Functions
	{
		/// <summary>Asks the system to shut down (or restart), closing programs that don't answer when forced.</summary>
		public static bool Shutdown(bool restart, bool force)
		{
			uint flags = (restart ? WinApi.EWX_REBOOT : WinApi.EWX_SHUTDOWN | WinApi.EWX_POWEROFF) | (force ? WinApi.EWX_FORCE : 0);
			return WinApi.ExitWindowsEx(flags, 0);
		}
	}
}
