using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	/// <summary>Tells that the computer shuts down once the downloads are done, counting down; OK when the count ends.</summary>
	public class ShutDownWarningForm : Form
	{
		const int Seconds = 30;
		readonly Form owner;
		readonly Label messageLabel = new Label { Name = "messageLabel", Location = new Point(12, 15), Size = new Size(336, 40) };
		readonly Timer timer = new Timer { Interval = 1000 };
		int left;

		public ShutDownWarningForm(Form owner)
		{
			this.owner = owner;
			Text = "Shut down";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 105);
			Button ok = new Button { Name = "okButton", Text = "Shut down", DialogResult = DialogResult.OK, Location = new Point(192, 70) };
			Button cancel = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 70) };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { messageLabel, ok, cancel });
			timer.Tick += (s, e) =>
			{
				if (--left <= 0)
				{
					timer.Stop();
					DialogResult = DialogResult.OK;
				}
				ShowLeft();
			};
			FormClosed += (s, e) => timer.Stop();
		}

		void ShowLeft()
		{
			messageLabel.Text = string.Format("The downloads are done. The computer shuts down in {0} seconds.", Math.Max(left, 0));
		}

		/// <summary>OK: shut down (chosen, or the count ran out); Cancel: stay on.</summary>
		public DialogResult ShowModal()
		{
			left = Seconds;
			ShowLeft();
			timer.Start();
			return ShowDialog(owner);
		}
	}
}
