using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace AlnoZa.Utils
{
	public static class SysUtils
	{
		[DllImport("kernel32", CharSet = CharSet.Unicode)]
		static extern bool GetVolumeInformationW(string rootPath, StringBuilder volumeName, uint volumeNameSize, out uint serialNumber,
			out uint maxComponentLength, out uint fileSystemFlags, StringBuilder fileSystemName, uint fileSystemNameSize);

		/// <summary>The serial number of the volume holding the path (the current one for no path); 0 when unknown.</summary>
		public static ulong GetDiskSerialNumber(string path)
		{
			string root = string.IsNullOrEmpty(path) ? null : Path.GetPathRoot(path);
			uint serial, maxLength, flags;
			return GetVolumeInformationW(root, null, 0, out serial, out maxLength, out flags, null, 0) ? serial : 0;
		}
	}
}
