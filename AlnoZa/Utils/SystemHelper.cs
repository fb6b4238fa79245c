using System;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
	public static class SystemHelper
	{
		/// <summary>Whether the GPU transcoder can be used (stored as an int); 0 means it can.</summary>
		public enum ETranscoderAvailability
		{
		}

		/// <summary>
		/// Installs the crash handler: unhandled exceptions of the process and of the UI thread are written to the
		/// framework log. The handle stays zero, as no native handler is created.
		/// </summary>
		public static void createCrashHandler(ref IntPtr handle)
		{
			handle = IntPtr.Zero;
			AppDomain.CurrentDomain.UnhandledException += (s, e) => AppFx.DvsMain.Log.Error("Unhandled exception: " + e.ExceptionObject);
			Application.ThreadException += (s, e) => AppFx.DvsMain.Log.Error("Unhandled UI exception: " + e.Exception);
		}
	}
}
