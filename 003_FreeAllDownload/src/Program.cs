using System;

namespace FreeAllDownload
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Launcher.StartupHelper.RunLauncher();
		}
	}
}
