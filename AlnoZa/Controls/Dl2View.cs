using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
	/// <summary>The download list. For now an empty list area; rows come with the download list.</summary>
	public class Dl2View : UserControl
	{
		ILogWriter log;

		public Dl2View()
		{
			BackColor = SystemColors.Window;
			BorderStyle = BorderStyle.FixedSingle;
		}

		public void SetLogger(ILogWriter logger) { log = logger; }
	}
}
