using System.Windows.Forms;
using AlnoZa.AppFx;

namespace FreeAllDownload
{
	/// <summary>
	/// Main members around the preset combo and the screen refresh (MainForm_Behavior.cs) that no partial declares.
	/// </summary>
	public partial class Main : DvsMain
	{
		delegate void RefreshToolbarHandler();
		delegate void UpdateItemStatusHandler();
		delegate void UpdateEmptyStateHandler();

		/// <summary>Guards the toolbar refresh against the download threads.</summary>
		readonly object syncLock = new object();

		/// <summary>The empty list's hint shows while the window is not minimised.</summary>
		bool CanShowEmptyHint() { return WindowState != FormWindowState.Minimized; }

		/// <summary>The caption of the combo's "desired quality" row.</summary>
		object GetDesiredQualityCaption() { return Strings.GetString("DesiredVideoQuality"); }
	}
}
