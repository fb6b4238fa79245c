using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;

namespace FreeAllDownload
{
	/// <summary>
	/// Main members that the settings and link handlers (Main.SettingsDialog, Main.MessageDialogs) use and no partial declares.
	/// </summary>
	public partial class Main
	{
		/// <summary>The connection count used while the AVG antivirus runs (the LimitDownloadTo3threads option).</summary>
		public const int NR_OF_CONNECTIONS_IF_AVG_RUNNING = 3;

		/// <summary>The most download slots the options allow.</summary>
		int slotCountLimit = 10;

		/// <summary>Set after OK when the window goes to the tray when minimised; the preset combo's handler waits while a conversion is set up.</summary>
		bool minimizeToTray, isConversionPending;

		UpdateChecker updateChecker;

		/// <summary>The update check of Main.ResetAndUpdates, run on its own thread; Result is the last check's answer (0: none).</summary>
		class UpdateChecker
		{
			readonly Main owner;
			public int Result;

			public UpdateChecker(Main owner) { this.owner = owner; }

			public void checkForUpdate(bool silent, bool wait)
			{
				Thread thread = new Thread(owner.CheckForUpdates) { IsBackground = true };
				thread.Start(silent);
				if (wait)
					thread.Join();
			}
		}

		string getAppTitleWithVersion()
		{
			return GetProvider().getString(Defs.PN.AppTitle.ToString()) + " " + Application.ProductVersion;
		}

		// The decompiled OnSettingsClick hands a runtime setting from one call to the next; what it was is not in the
		// files, so these three change nothing.
		object GetRuntimeContext() { return null; }

		object GetRuntimeSetting(object context) { return context; }

		void ApplyRuntimeSetting(object setting) { }

		/// <summary>A Settings menu item, checked or unchecked by the click, writes its setting (named by its Tag).</summary>
		void OnSettingsMenuItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem item = (ToolStripMenuItem)sender;
			GetProvider().set((string)item.Tag, item.Checked);
		}

		/// <summary>Help > Activate: the options open on the Premium tab, as the proxy link opens them on the Proxy tab.</summary>
		void OnActivateClick(object sender, EventArgs e)
		{
			GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Premium);
			OnSettingsClick(this, null);
		}

		/// <summary>The settings are written to their file.</summary>
		void WriteProviderValues()
		{
			GetProvider().Save();
		}

		/// <summary>The slot counts of the options are taken for the next downloads.</summary>
		void ApplySettingsChanges()
		{
			slotsForConversion = GetProvider().get<int>(PreferenceKeys.SlotsForConversion.ToString(), slotsForConversion);
			slotsForInfoDownload = GetProvider().get<int>(PreferenceKeys.SlotsForInfoDownload.ToString(), slotsForInfoDownload);
		}

		void RefreshMainView()
		{
			downloadView.Refresh();
			UpdateEmptyState();
		}

		Graphics GetGraphics() { return CreateGraphics(); }

		// The parts of the messages of ConfirmDeleteSelected and ShowLinkedMessage that follow their hidden texts.
		object GetConfirmMessageArg1() { return downloadView.SelectedItems.Count; }

		object GetConfirmMessageArg2() { return downloadView.Items.Count; }

		object GetFirstLineValue() { return GetProvider().getString(Defs.PN.AppTitle.ToString()); }

		object GetSecondLineValue() { return Application.ProductVersion; }

		object GetThirdLineValue() { return GetProvider().getString(Defs.PN.OutputFolder.ToString()); }

		object GetFourthLineValue() { return downloadView.Items.Count; }

		object GetFifthLineText() { return AlnoZa.Utils.DvsUrls.SupportUrl; }
	}
}
