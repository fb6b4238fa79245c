using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	/// <summary>
	/// The wait window shown while the tags of files are looked up. A worker thread tells it the file it looks at and
	/// closes it when done; a close asked for before the window shows closes it as soon as it shows.
	/// </summary>
	public class GettingTagsForm : Form
	{
		readonly Form owner;
		readonly Label fileLabel = new Label { Name = "fileLabel", Location = new Point(12, 40), Size = new Size(336, 20), AutoEllipsis = true };
		readonly Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 100) };
		readonly object closeLock = new object();
		readonly System.Threading.ManualResetEvent shown = new System.Threading.ManualResetEvent(false);
		bool closeRequested;

		public GettingTagsForm(Form owner)
		{
			this.owner = owner;
			Text = "Getting tags";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 135);
			CancelButton = cancelButton;
			Controls.AddRange(new Control[] { new Label { Text = "Looking up the tags of", Location = new Point(12, 15), AutoSize = true }, fileLabel,
				new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 68), Size = new Size(336, 18) }, cancelButton });
			Shown += (s, e) => { shown.Set(); lock (closeLock) if (closeRequested) Close(); };
		}

		/// <summary>Set: the window closes only when the work is done (it has no Cancel button).</summary>
		public bool IsAutoClosing
		{
			set { cancelButton.Visible = !value; }
		}

		/// <summary>Shows the window with the file's name until it is closed.</summary>
		public void ShowModal(string fileName)
		{
			fileLabel.Text = fileName;
			ShowDialog(owner);
		}

		/// <summary>
		/// Shows the name of the file looked at. Called by the worker thread, which waits here until the window shows,
		/// so that the worker finds the window showing when it is done and closes it.
		/// </summary>
		public void SetScannedFileName(string fileName)
		{
			shown.WaitOne();
			BeginInvoke(new MethodInvoker(() => fileLabel.Text = fileName));
		}

		/// <summary>Closes the window; may be called from any thread, also before the window shows.</summary>
		public void CloseForm()
		{
			lock (closeLock)
			{
				closeRequested = true;
				if (!IsHandleCreated || !Visible)
					return;
			}
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(Close));
			else
				Close();
		}
	}
}
