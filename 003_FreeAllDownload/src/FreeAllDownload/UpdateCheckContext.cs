using System.Windows.Forms;
using AlnoZa.AppFx;

namespace FreeAllDownload
{
	/// <summary>What one check for a newer version knows: the window it reports to and whether it may show anything.</summary>
	public class UpdateCheckContext
	{
		public Form owner;
		public bool silent;

		/// <summary>The published list of versions changed since the last check; it is noted in the log.</summary>
		public void OnUpdateDirectoryChanged()
		{
			DvsMain.Log.Info("The list of the latest versions has changed");
		}
	}
}
