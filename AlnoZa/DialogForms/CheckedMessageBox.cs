using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	/// <summary>A message with a check box ("don't ask again"): a question with Yes and No, or a notice with OK.</summary>
	public class CheckedMessageBox : Form
	{
		public enum BtnsMode { YesNoBtns, SingleBtn }

		readonly Form owner;
		readonly Label textLabel = new Label { Name = "textLabel", Location = new Point(12, 12), Size = new Size(376, 80) };
		readonly CheckBox checkBox = new CheckBox { Name = "checkBox", Location = new Point(12, 100), AutoSize = true };
		readonly Button yesButton = new Button { Name = "yesButton", Location = new Point(232, 130) };
		readonly Button noButton = new Button { Name = "noButton", Text = "No", DialogResult = DialogResult.No, Location = new Point(313, 130) };

		public CheckedMessageBox(Form owner)
		{
			this.owner = owner;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(400, 165);
			Controls.AddRange(new Control[] { textLabel, checkBox, yesButton, noButton });
		}

		/// <summary>Shows the message; check holds the box's state before and after. Yes or No, or OK with a single button.</summary>
		public DialogResult Show(string caption, string text, string checkText, ref bool check, BtnsMode mode = BtnsMode.YesNoBtns)
		{
			Text = caption;
			textLabel.Text = text;
			checkBox.Text = checkText;
			checkBox.Checked = check;
			bool single = mode == BtnsMode.SingleBtn;
			yesButton.Text = single ? "OK" : "Yes";
			yesButton.DialogResult = single ? DialogResult.OK : DialogResult.Yes;
			yesButton.Location = new Point(single ? 313 : 232, 130);
			noButton.Visible = !single;
			AcceptButton = yesButton;
			CancelButton = single ? yesButton : noButton;
			DialogResult result = ShowDialog(owner);
			check = checkBox.Checked;
			return result;
		}
	}
}
