using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.TroubleShooter
{
	/// <summary>Asks for the user name and password of a proxy server that wants them.</summary>
	public class AuthenticationForm : Form
	{
		readonly Form owner;
		readonly TextBox userBox = new TextBox { Location = new Point(110, 40), Width = 200 };
		readonly TextBox passwordBox = new TextBox { Location = new Point(110, 70), Width = 200, UseSystemPasswordChar = true };
		readonly CheckBox rememberBox = new CheckBox { Text = "Remember", Location = new Point(110, 100), AutoSize = true };
		readonly Label serverLabel = new Label { Location = new Point(12, 12), Size = new Size(300, 20) };

		public AuthenticationForm(Form owner)
		{
			this.owner = owner;
			Text = "Proxy login";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(330, 170);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(154, 132) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(236, 132) };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { serverLabel, new Label { Text = "User:", Location = new Point(12, 43), AutoSize = true }, userBox,
				new Label { Text = "Password:", Location = new Point(12, 73), AutoSize = true }, passwordBox, rememberBox, ok, cancel });
		}

		/// <summary>Shows the form filled with the given values; on OK they hold what was typed.</summary>
		public DialogResult ShowAuthenticationForm(ref string userName, ref string password, string proxyServer, ref bool remember)
		{
			serverLabel.Text = proxyServer;
			userBox.Text = userName;
			passwordBox.Text = password;
			rememberBox.Checked = remember;
			DialogResult result = ShowDialog(owner);
			if (result == DialogResult.OK)
			{
				userName = userBox.Text;
				password = passwordBox.Text;
				remember = rememberBox.Checked;
			}
			return result;
		}
	}
}
