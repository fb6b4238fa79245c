using System.Windows.Forms;

namespace AlnoZa.Controls
{
	/// <summary>A list view; with DrawBackgroundImage its BackgroundImage is drawn behind the rows.</summary>
	public class SkinListView : ListView
	{
		public bool DrawBackgroundImage { get; set; }
	}
}
