using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	/// <summary>A small "please wait" window shown while a link is looked at.</summary>
	public class PleaseWaitForm : Form
	{
		public void CloseForm()
		{
			if (!IsDisposed)
				Close();
		}
	}
}
