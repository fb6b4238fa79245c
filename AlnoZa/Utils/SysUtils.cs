using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace AlnoZa.Utils
{
	public static class SysUtils
	{
		static bool sleepBlocked;

		[DllImport("kernel32", CharSet = CharSet.Unicode)]
		static extern bool GetVolumeInformationW(string rootPath, StringBuilder volumeName, uint volumeNameSize, out uint serialNumber,
			out uint maxComponentLength, out uint fileSystemFlags, StringBuilder fileSystemName, uint fileSystemNameSize);

		/// <summary>Keeps the machine awake while downloads run; 0 on success. Nothing here puts the machine to sleep, so it only records it.</summary>
		public static int DeactivateSystemSleep()
		{
			sleepBlocked = true;
			return 0;
		}

		/// <summary>Lets the machine sleep again; 0 on success.</summary>
		public static int ActivateSystemSleep()
		{
			sleepBlocked = false;
			return 0;
		}

		/// <summary>Turns off the click sound of the system's web browser control; there is none here, so there is nothing to turn off.</summary>
		public static void DisableClickSounds() { }

		public static bool IsSystemSleepBlocked { get { return sleepBlocked; } }

		/// <summary>The serial number of the volume holding the path (the current one for no path); 0 when unknown.</summary>
		public static ulong GetDiskSerialNumber(string path)
		{
			string root = string.IsNullOrEmpty(path) ? null : Path.GetPathRoot(path);
			uint serial, maxLength, flags;
			return GetVolumeInformationW(root, null, 0, out serial, out maxLength, out flags, null, 0) ? serial : 0;
		}
	}
}
