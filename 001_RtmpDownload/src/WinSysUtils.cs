/*
 * Declares the kernel32 imports the wrapper uses to set the DLL search directory, load and free a
 * module, and look up exports by name.
 */
using System;

using System.Runtime.InteropServices;

namespace RtmpDownload
{
		public class WinSysUtils
		{
				[DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
				public static extern bool SetDllDirectory(string fileName);

				[DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
				public static extern IntPtr LoadLibrary(string fileName);

				[DllImport("kernel32.dll", SetLastError = true)]
				public static extern bool FreeLibrary(IntPtr module);

				/// <summary>
				/// Export names are ANSI strings, hence CharSet.Ansi with ExactSpelling.
				/// </summary>
				[DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
				public static extern IntPtr GetProcAddress(IntPtr module, string procName);

		}
}
