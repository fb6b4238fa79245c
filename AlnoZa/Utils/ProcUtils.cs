using System;
using System.Diagnostics;

namespace AlnoZa.Utils
{
	public static class ProcUtils
	{
		/// <summary>The process names of the programs that conflict with the downloads. They are not in the files; none is known.</summary>
		static readonly string[] thirdPartyProcessNames = new string[0];

		/// <summary>True when one of the conflicting programs runs.</summary>
		public static bool Is3rdPartyRunning()
		{
			foreach (string name in thirdPartyProcessNames)
				if (Process.GetProcessesByName(name).Length > 0)
					return true;
			return false;
		}
	}
}
