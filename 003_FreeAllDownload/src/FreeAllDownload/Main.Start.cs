using Microsoft.Win32;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// Main members that the start and window handlers (Main.WindowEvents) use and no partial declares.
	/// </summary>
	public partial class Main
	{
		// The edition's name in the status line, for each edition (GetStatusTemplate's {0}).
		readonly string dailymotionStatusText = Strings.GetString("DailymotionStatus"), nicoStatusText = Strings.GetString("NicoStatus"),
			instagramStatusText = Strings.GetString("InstagramStatus"), coubStatusText = Strings.GetString("CoubStatus"),
			defaultStatusText = Strings.GetString("DefaultStatus");
		/// <summary>Set for the first start after an installation; no installer starts the program here.</summary>
		bool m_bRunningFirstTimeAfterInstallation;
		/// <summary>The browser whose cookies the downloads use; none is chosen in the files.</summary>
		BrowserType currentBrowser = BrowserType.Unknown;
		/// <summary>An activation that waits for the window to come to the front.</summary>
		bool pendingActivation;

		string GetStatusTemplate() { return Strings.GetString("StatusTemplate"); }

		string GetThirdPartyWarningText() { return Strings.GetString("ThirdPartyWarning"); }

		string GetThirdPartyWarningCaption() { return Strings.GetString("ThirdPartyWarningCaption"); }

		string GetAccountNoticeText() { return Strings.GetString("AccountNotice"); }

		/// <summary>F1: the help, as the help link opens it.</summary>
		void OnHelpRequested() { OpenHelpGuides(); }

		/// <summary>The form that offers a missing prerequisite of the program; it is not among the files, so nothing is shown.</summary>
		void ShowPrerequisiteForm() { }

		/// <summary>The system's proxy (Internet Settings' ProxyServer "host:port", while ProxyEnable is 1) becomes the SystemProxy settings.</summary>
		void ReadProxySettingsFromRegistry()
		{
			string address = "", port = "";
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
			{
				string server = key == null ? null : key.GetValue("ProxyServer") as string;
				if (!string.IsNullOrEmpty(server) && 1.Equals(key.GetValue("ProxyEnable")))
				{
					int colon = server.LastIndexOf(':');
					address = colon < 0 ? server : server.Substring(0, colon);
					port = colon < 0 ? "" : server.Substring(colon + 1);
				}
			}
			GetProvider().set(Defs.PN.SystemProxyAddress.ToString(), address);
			GetProvider().set(Defs.PN.SystemProxyPort.ToString(), port);
		}
	}
}
