using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	/// <summary>A message box made of the caller's controls (labels, links) with OK and Later buttons.</summary>
	public class CommonLinkedMsgBox : Form
	{
		public enum Buttons { OkLater }

		public event EventHandler onBtnOkClicked;

		readonly Form owner;

		public CommonLinkedMsgBox(Form owner)
		{
			this.owner = owner;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
		}

		/// <summary>Shows the controls one under the other; OK tells onBtnOkClicked, Later only closes.</summary>
		public void Show(IList<Control> controls, Buttons buttons)
		{
			int top = 12;
			foreach (Control control in controls)
			{
				control.Location = new Point(12, top);
				Controls.Add(control);
				top = control.Bottom + 6;
			}
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(ClientSize.Width - 170, ClientSize.Height - 35) };
			Button later = new Button { Text = "Later", DialogResult = DialogResult.Cancel, Location = new Point(ClientSize.Width - 88, ClientSize.Height - 35) };
			ok.Anchor = later.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.Add(ok);
			Controls.Add(later);
			AcceptButton = ok;
			CancelButton = later;
			if (ShowDialog(owner) == DialogResult.OK && onBtnOkClicked != null)
				onBtnOkClicked(this, EventArgs.Empty);
		}
	}
}
