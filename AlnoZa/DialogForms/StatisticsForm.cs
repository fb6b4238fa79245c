using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	/// <summary>The download statistics: how many single and playlist items are in the list and in the queue.</summary>
	public class StatisticsForm : Form
	{
		readonly Form owner;
		readonly Label countsLabel;

		public StatisticsForm(Form owner)
		{
			this.owner = owner;
			Text = "Statistics";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(300, 130);
			countsLabel = new Label { Location = new Point(12, 12), Size = new Size(276, 75) };
			Controls.Add(countsLabel);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(213, 95) };
			Controls.Add(ok);
			AcceptButton = ok;
		}

		public void ShowForm(DownloadStatistics statistics)
		{
			countsLabel.Text = string.Format("Videos: {0}\nVideos in the queue: {1}\nPlaylists: {2}\nPlaylists in the queue: {3}",
				statistics.SingleCount, statistics.QueuedSingleCount, statistics.MultiCount, statistics.QueuedMultiCount);
			ShowDialog(owner);
		}
	}
}
