using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
	/// <summary>The download history: the finished items in a list view in history mode, shown beside the main window.</summary>
	public class HistoryForm : Form
	{
		readonly Dl2View historyView;

		public HistoryForm()
		{
			Text = "History";
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(500, 400);
			historyView = new Dl2View { Dock = DockStyle.Fill, HistoryMode = true };
			Controls.Add(historyView);
		}

		public Dl2View HistoryView { get { return historyView; } }

		public void ShowHistory(List<DliItem> items, PropsProvider provider)
		{
			historyView.Items.Clear();
			historyView.Items.AddRange(items);
			Show();
			Activate();
		}
	}
}
