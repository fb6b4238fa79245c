using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	/// <summary>A Yes/No question with a "don't ask again" check box.</summary>
	public class CheckedMessageBox
	{
		readonly Form owner;

		public CheckedMessageBox(Form owner) { this.owner = owner; }

		public DialogResult Show(string caption, string text, string checkText, ref bool isChecked)
		{
			using (Form form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
				ClientSize = new System.Drawing.Size(420, 150), MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
			{
				var label = new Label { Text = text, Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(396, 70) };
				var check = new CheckBox { Text = checkText, Checked = isChecked, Location = new System.Drawing.Point(12, 85), AutoSize = true };
				var yes = new Button { Text = "Yes", DialogResult = DialogResult.Yes, Location = new System.Drawing.Point(240, 115) };
				var no = new Button { Text = "No", DialogResult = DialogResult.No, Location = new System.Drawing.Point(330, 115) };
				form.Controls.AddRange(new Control[] { label, check, yes, no });
				form.AcceptButton = yes;
				form.CancelButton = no;
				DialogResult result = form.ShowDialog(owner);
				isChecked = check.Checked;
				return result;
			}
		}
	}
}
