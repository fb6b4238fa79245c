using System.Windows.Forms;
using AlnoZa.DialogForms;

namespace FreeAllDownload
{
	/// <summary>Main members that no partial declares, called by Main.StartupSettings (start-up and activation) and Main.PopularAndDrop.</summary>
	public partial class Main
	{
		// Main.PopularAndDrop: a day in milliseconds (the history clean-up timer), the popular-list dialog, the banner's forced clears.
		const long OneDayMs = 24L * 60 * 60 * 1000;
		ConfigurePopularListForm popularListForm;
		int bannerAttempts;

		AVGDialogForm CreateAvgDialogForm() { return new AVGDialogForm(); }

		/// <summary>
		/// The subscription on record decides whether the copy is activated. The licence server's stand-in accepts no key, so
		/// there is none, and the copy stays not activated.
		/// </summary>
		void ReadSubscriptionInfo() { m_bActivated = false; }

		/// <summary>The timer started with the window (Main.WindowEvents's load) that ends the loading look (ResetLoadingState).</summary>
		Timer GetUnpackTimer() { return refreshTimer3; }
	}
}
