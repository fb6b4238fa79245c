using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
	/// <summary>Shows a start-up error. An internal error also links to the program's web page.</summary>
	public class ShowRetCodeForm : Form
	{
		public enum Mode { SystemError, InternalError }

		public string ProgramPageUrlSubstring;
		readonly Mode mode;

		public ShowRetCodeForm(string programName, string message, Mode mode)
		{
			this.mode = mode;
			Text = programName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(420, 150);
			Controls.Add(new Label { Text = message, Location = new Point(12, 12), Size = new Size(396, 80) });
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(333, 115) };
			Controls.Add(ok);
			AcceptButton = ok;
		}

		public DialogResult ShowModal(IWin32Window owner)
		{
			if (mode == Mode.InternalError && !string.IsNullOrEmpty(ProgramPageUrlSubstring))
			{
				string url = BrareniaUrls.CompanyWwwRoot + ProgramPageUrlSubstring;
				LinkLabel link = new LinkLabel { Text = url, Location = new Point(12, 95), AutoSize = true };
				link.LinkClicked += (s, e) => Process.Start(url);
				Controls.Add(link);
			}
			return ShowDialog(owner);
		}
	}
}
