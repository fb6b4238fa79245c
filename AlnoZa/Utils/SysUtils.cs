namespace AlnoZa.Utils
{
	public static class SysUtils
	{
		static bool sleepBlocked;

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

		public static bool IsSystemSleepBlocked { get { return sleepBlocked; } }
	}
}
