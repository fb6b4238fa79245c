using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
	/// <summary>The Windows POINT structure: a position in pixels.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT
	{
		public int X;
		public int Y;

		public POINT(int x, int y)
		{
			X = x;
			Y = y;
		}
	}
}
