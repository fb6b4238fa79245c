using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
	/// <summary>
	/// Edits the popular menu's list: an entry can be removed or moved, "Reset to default" asks the owner for the built-in
	/// list (ResetToDefaultClick), OK gives the edited list back, Cancel the list it was given.
	/// </summary>
	public class ConfigurePopularListForm : Form
	{
		readonly Form owner;
		readonly ListBox list = new ListBox { Name = "list", Location = new Point(12, 12), Size = new Size(260, 200), DisplayMember = "Title" };

		public event VoidDelegate ResetToDefaultClick;

		public ConfigurePopularListForm(Form owner)
		{
			this.owner = owner;
			Text = "Popular list";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(370, 255);
			Button remove = new Button { Name = "removeButton", Text = "Remove", Location = new Point(283, 12) };
			Button up = new Button { Name = "upButton", Text = "Up", Location = new Point(283, 42) };
			Button down = new Button { Name = "downButton", Text = "Down", Location = new Point(283, 72) };
			Button reset = new Button { Name = "resetButton", Text = "Reset to default", Location = new Point(12, 222), Width = 110 };
			Button ok = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(202, 222) };
			Button cancel = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(283, 222) };
			AcceptButton = ok;
			CancelButton = cancel;
			remove.Click += (s, e) => { if (list.SelectedIndex >= 0) list.Items.RemoveAt(list.SelectedIndex); };
			up.Click += (s, e) => Move(-1);
			down.Click += (s, e) => Move(1);
			reset.Click += (s, e) => { if (ResetToDefaultClick != null) ResetToDefaultClick(); };
			Controls.AddRange(new Control[] { list, remove, up, down, reset, ok, cancel });
		}

		void Move(int by)
		{
			int i = list.SelectedIndex;
			if (i < 0 || i + by < 0 || i + by >= list.Items.Count)
				return;
			object item = list.Items[i];
			list.Items.RemoveAt(i);
			list.Items.Insert(i + by, item);
			list.SelectedIndex = i + by;
		}

		/// <summary>Shows the list in the dialog.</summary>
		public void UpdatePopularList(IList<MediaFormatHelper.PopularListItem> items)
		{
			list.Items.Clear();
			foreach (MediaFormatHelper.PopularListItem item in items)
				list.Items.Add(item);
		}

		/// <summary>The edited list after OK; the given list after Cancel.</summary>
		public IList<MediaFormatHelper.PopularListItem> ShowModal(IList<MediaFormatHelper.PopularListItem> items)
		{
			UpdatePopularList(items);
			if (ShowDialog(owner) != DialogResult.OK)
				return items;
			List<MediaFormatHelper.PopularListItem> result = new List<MediaFormatHelper.PopularListItem>();
			foreach (MediaFormatHelper.PopularListItem item in list.Items)
				result.Add(item);
			return result;
		}
	}
}
