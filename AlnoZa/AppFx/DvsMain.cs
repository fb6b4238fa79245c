using System;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
	/// <summary>
	/// Base of the main windows of the family: the log, the program's fixed properties (propman), the settings kept
	/// between runs (the provider, saved when the window closes), the edition extender and the start-up picture.
	/// </summary>
	public class DvsMain : Form
	{
		public static ILogWriter Log = Logger.GetLogger(typeof(DvsMain).Name);

		/// <summary>The propman key of the window title.</summary>
		public static string App_Title_PN = "AppTitle";

		protected readonly PropMan propman;
		protected IAppExtender appExtender = new DummyExtender();
		/// <summary>Set only by a successful activation.</summary>
		protected bool m_bActivated;
		readonly PropsProvider provider;
		Form splash;
		/// <summary>The language of the program's texts.</summary>
		protected readonly LocalizationManager locMgr;

		public DvsMain()
		{
			Id = GetType().Assembly.GetName().Name;
			propman = new PropMan(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), Id + ".props"));
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Id);
			provider = new PropsProvider(Path.Combine(folder, "settings.txt"));
			// The family's common settings (the proxy) and the converter's GPU option are kept between runs too.
			provider.addStorableValue(Defs.CommonPN.UseProxy.ToString(), 0);
			foreach (Defs.PN key in new[] { Defs.PN.ProxyAddress, Defs.PN.ProxyPort, Defs.PN.ProxyUserName, Defs.PN.ProxyPassword })
				provider.addStorableValue(key.ToString(), "");
			provider.addStorableValue(Defs.PN.AccelerateEncoding.ToString(), false);
			locMgr = new LocalizationManager(provider);
		}

		/// <summary>The program id: the name of the program's assembly.</summary>
		public string Id { get; private set; }

		protected DvsMain controller { get { return this; } }

		public PropMan PropMan { get { return propman; } }

		public PropsProvider GetProvider() { return provider; }

		public IPropsSaveToHelper GetPropsSaver() { return provider; }

		/// <summary>Sets the window title; with none, the program's name.</summary>
		protected void ShortTitle(string title)
		{
			Text = string.IsNullOrEmpty(title) ? Programs.GetHumanName(Id) : title;
		}

		public void SetSplash(Form splash) { this.splash = splash; }

		protected void CloseSplash()
		{
			if (splash != null)
				splash.Close();
			splash = null;
		}

		/// <summary>Asks for the proxy's user and password; the base has nobody to ask.</summary>
		protected delegate bool AskAboutProxyLoginDelegate(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer);

		protected virtual bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
		{
			return false;
		}

		protected override void OnShown(EventArgs e)
		{
			CloseSplash();
			base.OnShown(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			try { provider.Save(); }
			catch (Exception ex) { Log.Error("Saving settings failed: " + ex.Message); }
			base.OnFormClosed(e);
		}
	}
}
