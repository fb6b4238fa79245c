using System.Threading;

namespace AlnoZa.Utils
{
	public static class ThreadUtils
	{
		/// <summary>Stops a thread that is still running.</summary>
		public static void AbortThread(Thread thread)
		{
			if (thread != null && thread.IsAlive)
				thread.Abort();
		}
	}
}
