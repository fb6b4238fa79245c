using System.Text;

namespace AlnoZa.Utils
{
	public static class Functions
	{
		/// <summary>Text whose characters are the bytes of UTF-8 text, decoded; text that is already decoded stays as it is.</summary>
		public static string Utf8ToUnicode(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			byte[] bytes = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] > 0xFF)
					return text;
				bytes[i] = (byte)text[i];
			}
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>The text as UTF-16 bytes (how the engine takes file paths).</summary>
		public static byte[] UnicodeToByteArray(string text)
		{
			return Encoding.Unicode.GetBytes(text ?? "");
		}

		/// <summary>Asks the system to shut down (or restart), closing programs that don't answer when forced.</summary>
		public static bool Shutdown(bool restart, bool force)
		{
			uint flags = (restart ? WinApi.EWX_REBOOT : WinApi.EWX_SHUTDOWN | WinApi.EWX_POWEROFF) | (force ? WinApi.EWX_FORCE : 0);
			return WinApi.ExitWindowsEx(flags, 0);
		}
	
		/// <summary>Whether the AVG antivirus runs (a process whose name starts with "avg").</summary>
		public static bool checkForAVG()
		{
			foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcesses())
			{
				try
				{
					if (process.ProcessName.StartsWith("avg", System.StringComparison.OrdinalIgnoreCase))
						return true;
				}
				catch (System.Exception) { }
			}
			return false;
		}
	
		/// <summary>
		/// Starts one of the family's tools from the common bin folder with the arguments (and waits for it when
		/// asked). A tool that is not installed is not started: false.
		/// </summary>
		public static bool LaunchTool(Programs.ToolID tool, string arguments, bool wait)
		{
			string path = System.IO.Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin), tool.ToString() + ".exe");
			if (!System.IO.File.Exists(path))
			{
				AlnoZa.AppFx.DvsMain.Log.Error("Tool not installed: " + path);
				return false;
			}
			System.Diagnostics.Process process = System.Diagnostics.Process.Start(path, arguments);
			if (wait)
				process.WaitForExit();
			return true;
		}

		/// <summary>Sends the program's log through the log report tool.</summary>
		public static void RunLogReport()
		{
			LaunchTool(Programs.ToolID.BRARENIALogReport, "", false);
		}
	}
}
