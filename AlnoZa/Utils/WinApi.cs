using System;
using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
	public static class WinApi
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpData;
		}

		/// <summary>The mouse pointer's position on the screen.</summary>
		public static System.Drawing.Point GetCursorPos()
		{
			return System.Windows.Forms.Cursor.Position;
		}

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

		public const uint EWX_SHUTDOWN = 0x1, EWX_REBOOT = 0x2, EWX_FORCE = 0x4, EWX_POWEROFF = 0x8;

		[DllImport("user32.dll")]
		public static extern bool ExitWindowsEx(uint flags, uint reason);
	}
}
