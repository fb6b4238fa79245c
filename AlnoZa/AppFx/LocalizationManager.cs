using System.Globalization;
using System.Threading;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
	/// <summary>The language of the program's texts: set for every thread and kept in the settings.</summary>
	public class LocalizationManager
	{
		/// <summary>The settings key of the language.</summary>
		public const string CulturePN = "Culture";
		readonly PropsProvider provider;

		public LocalizationManager(PropsProvider provider)
		{
			this.provider = provider;
			CurrentCulture = Thread.CurrentThread.CurrentUICulture.Name;
		}

		/// <summary>The culture name of the texts ("en-US").</summary>
		public string CurrentCulture { get; private set; }

		/// <summary>The texts of this and every later thread take the culture.</summary>
		public void ApplyCultureForAll(string culture)
		{
			CultureInfo info = new CultureInfo(culture);
			Thread.CurrentThread.CurrentUICulture = info;
			CultureInfo.DefaultThreadCurrentUICulture = info;
			CurrentCulture = info.Name;
		}

		/// <summary>Keeps the current culture in the settings.</summary>
		public void WriteCurrentCulture()
		{
			provider.set(CulturePN, CurrentCulture);
		}
	}
}
