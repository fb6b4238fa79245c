using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	/// <summary>Tells that the AVG antivirus is running and may slow downloads; its box asks not to tell again.</summary>
	public class AVGDialogForm : Form
	{
		readonly CheckBox doNotShowCheckBox = new CheckBox { Name = "doNotShowCheckBox", Text = "Don't show this again", Location = new Point(12, 60), AutoSize = true };

		public AVGDialogForm()
		{
			Text = AppFx.Strings.GetString("Information");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 100);
			Label message = new Label { Text = AppFx.Strings.GetString("AvgIsRunning"), Location = new Point(12, 12), Size = new Size(336, 40) };
			Button ok = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(273, 65) };
			AcceptButton = CancelButton = ok;
			Controls.AddRange(new Control[] { message, doNotShowCheckBox, ok });
		}

		/// <summary>Shows the notice; the box starts as given and its state is given back.</summary>
		public void ShowModal(ref bool doNotShowAgain)
		{
			doNotShowCheckBox.Checked = doNotShowAgain;
			ShowDialog();
			doNotShowAgain = doNotShowCheckBox.Checked;
		}
	}
}
