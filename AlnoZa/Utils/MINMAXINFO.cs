using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
	/// <summary>The Windows MINMAXINFO structure that WM_GETMINMAXINFO points to: a window's maximised place and size and its drag limits.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MINMAXINFO
	{
		public POINT ptReserved;
		public POINT ptMaxSize;
		public POINT ptMaxPosition;
		public POINT ptMinTrackSize;
		public POINT ptMaxTrackSize;
	}
}
