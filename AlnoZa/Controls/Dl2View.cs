using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
	public enum ListItemActionType
	{
		Click, ComboIndexChanged, SelectedStateChanged, MouseRightButtonClicked, CheckClicked, DoubleClick, DoubleClickCtrl,
		TitleChanged, FormatButtonClicked, PlayButtonClicked, StartButtonClicked, StopButtonClicked, PauseButtonClicked,
		RemoveButtonClicked, OutputFolderButtonClicked, CancelOpeningClick, LearnMoreButtonClicked
	}

	/// <summary>
	/// The download list: one row per DliItem with its thumbnail, title, state, progress and size, and a remove button
	/// at the row's right end. Clicks select rows (Ctrl adds to the selection); what a row asks for is told through
	/// RowAction.
	/// </summary>
	public class Dl2View : UserControl
	{
		public enum ParentEvent { Activated, Deactivated }

		public class RowActionEventArgs : EventArgs
		{
			public RowActionEventArgs(ListItemActionType actionType, DliItem item) { ActionType = actionType; Item = item; }
			public ListItemActionType ActionType { get; private set; }
			public DliItem Item { get; private set; }
			/// <summary>For CheckClicked, the row's new check state (a bool).</summary>
			public object Param { get; set; }
		}

		const int RowHeight = 48, ButtonSize = 20;
		ILogWriter log;
		readonly DliItemCollection items = new DliItemCollection();
		readonly List<DliItem> selectedItems = new List<DliItem>();
		bool showItems = true;
		/// <summary>Rows change as their items are detected and downloaded (on the helpers' threads too), so the list is
		/// drawn again twice a second.</summary>
		readonly Timer redrawTimer = new Timer { Interval = 500 };

		public event EventHandler<RowActionEventArgs> RowAction;

		public Dl2View()
		{
			BackColor = SystemColors.Window;
			BorderStyle = BorderStyle.FixedSingle;
			DoubleBuffered = true;
			AutoScroll = true;
			FocusedIndex = -1;
			RefreshUpdateOnItemCountChanged = true;
			items.Changed += (s, e) => { if (RefreshUpdateOnItemCountChanged) Refresh(true); };
			redrawTimer.Tick += (s, e) => { if (showItems && items.Count > 0) Invalidate(); };
			redrawTimer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				redrawTimer.Dispose();
			base.Dispose(disposing);
		}

		public void SetLogger(ILogWriter logger) { log = logger; }

		public DliItemCollection Items { get { return items; } }

		public IList<DliItem> SelectedItems { get { return selectedItems; } }

		/// <summary>The rows whose check box is on.</summary>
		public IList<DliItem> CheckedItems { get { return items.FindAll(i => i.Checked); } }

		/// <summary>When false, adding or removing rows does not redraw the list.</summary>
		public bool RefreshUpdateOnItemCountChanged { get; set; }

		/// <summary>Scroll position of the list, 0 the top and 1 the end.</summary>
		public float Position
		{
			get { return position; }
			set { position = value < 0 ? 0 : value > 1 ? 1 : value; }
		}
		float position;

		public bool IsEditing { get; private set; }

		/// <summary>With CheckingMode each row has a check box (a click on it is told as CheckClicked).</summary>
		public bool CheckingMode { get; set; }
		// Settings the dialogs give the list; this view draws the same way with any of them.
		public bool Blind { get; set; }
		public bool DisplayProgressInStatus { get; set; }
		public bool HistoryMode { get; set; }
		public Image ItemBackgroundImage { get; set; }

		public int FocusedIndex { get; private set; }

		/// <summary>
		/// Redraws; with updateLayout the scroll range and the selection are fitted to the rows first. While the rows
		/// are hidden (ShowItems(false), a batch change) nothing is fitted until they show again.
		/// </summary>
		public void Refresh(bool updateLayout)
		{
			if (updateLayout && showItems)
			{
				selectedItems.RemoveAll(i => !items.Contains(i));
				if (FocusedIndex >= items.Count)
					FocusedIndex = items.Count - 1;
				AutoScrollMinSize = new Size(0, items.Count * RowHeight);
			}
			Refresh();
		}

		public void ShowItems(bool show)
		{
			showItems = show;
			if (show)
				Invalidate();
		}

		public void SelectItem(DliItem item)
		{
			selectedItems.Clear();
			FocusedIndex = items.IndexOf(item);
			if (FocusedIndex >= 0)
				selectedItems.Add(item);
			Invalidate();
			OnRowAction(ListItemActionType.SelectedStateChanged, item);
		}

		/// <summary>Selects the row under a screen point, unless it is selected already (a right click keeps the selection).</summary>
		public void SelectItemAtPoint(Point screenPoint)
		{
			DliItem item = ItemAt(PointToClient(screenPoint));
			if (item != null && !selectedItems.Contains(item))
				SelectItem(item);
		}

		public void NotifyParentEvent(ParentEvent e)
		{
			if (e == ParentEvent.Activated)
				Invalidate();
		}

		/// <summary>The middle of the item's row, in screen co-ordinates (where a menu for it opens).</summary>
		public Point GetRowSpecialPoint(DliItem item)
		{
			Rectangle row = RowBounds(items.IndexOf(item));
			return PointToScreen(new Point(row.Left + row.Width / 2, row.Top + row.Height / 2));
		}

		Rectangle RowBounds(int index)
		{
			return new Rectangle(0, AutoScrollPosition.Y + index * RowHeight, ClientSize.Width, RowHeight);
		}

		Rectangle RemoveButtonBounds(Rectangle row)
		{
			return new Rectangle(row.Right - ButtonSize - 6, row.Top + (RowHeight - ButtonSize) / 2, ButtonSize, ButtonSize);
		}

		Rectangle CheckBoxBounds(Rectangle row) { return new Rectangle(row.Left + 4, row.Top + (RowHeight - 14) / 2, 14, 14); }

		/// <summary>The format button: the size or format text at the row's top right.</summary>
		Rectangle FormatButtonBounds(Rectangle row) { return new Rectangle(row.Right - ButtonSize - 12 - 86, row.Top + 4, 86, 16); }

		DliItem ItemAt(Point p)
		{
			int index = (p.Y - AutoScrollPosition.Y) / RowHeight;
			return p.Y >= 0 && index >= 0 && index < items.Count ? items[index] : null;
		}

		void OnRowAction(ListItemActionType action, DliItem item)
		{
			if (RowAction != null)
				RowAction(this, new RowActionEventArgs(action, item));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			DliItem item = ItemAt(e.Location);
			if (item == null)
				return;
			if (e.Button == MouseButtons.Right)
			{
				if (!selectedItems.Contains(item))
					SelectItem(item);
				OnRowAction(ListItemActionType.MouseRightButtonClicked, item);
				return;
			}
			if (CheckingMode && CheckBoxBounds(RowBounds(items.IndexOf(item))).Contains(e.Location))
			{
				RowAction?.Invoke(this, new RowActionEventArgs(ListItemActionType.CheckClicked, item) { Param = !item.Checked });
				Invalidate();
				return;
			}
			if (FormatButtonBounds(RowBounds(items.IndexOf(item))).Contains(e.Location))
			{
				OnRowAction(ListItemActionType.FormatButtonClicked, item);
				return;
			}
			if (RemoveButtonBounds(RowBounds(items.IndexOf(item))).Contains(e.Location))
			{
				OnRowAction(ListItemActionType.RemoveButtonClicked, item);
				return;
			}
			if ((ModifierKeys & Keys.Control) != 0)
			{
				if (!selectedItems.Remove(item))
					selectedItems.Add(item);
				FocusedIndex = items.IndexOf(item);
				Invalidate();
				OnRowAction(ListItemActionType.SelectedStateChanged, item);
			}
			else
				SelectItem(item);
			OnRowAction(ListItemActionType.Click, item);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			DliItem item = ItemAt(e.Location);
			if (item != null)
				OnRowAction((ModifierKeys & Keys.Control) != 0 ? ListItemActionType.DoubleClickCtrl : ListItemActionType.DoubleClick, item);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!showItems)
				return;
			Graphics g = e.Graphics;
			for (int i = 0; i < items.Count; i++)
			{
				Rectangle row = RowBounds(i);
				if (!row.IntersectsWith(e.ClipRectangle))
					continue;
				DliItem item = items[i];
				bool selected = selectedItems.Contains(item);
				g.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Window, row);
				Brush text = selected ? SystemBrushes.HighlightText : SystemBrushes.WindowText;
				if (CheckingMode)
					ControlPaint.DrawCheckBox(g, CheckBoxBounds(row), item.Checked ? ButtonState.Checked : ButtonState.Normal);
				Rectangle thumb = new Rectangle(row.Left + 4 + (CheckingMode ? 20 : 0), row.Top + 4, 64, RowHeight - 8);
				if (item.Thumbnail != null)
					g.DrawImage(item.Thumbnail, thumb);
				else
					g.DrawRectangle(SystemPens.ControlDark, thumb);
				int x = thumb.Right + 8, right = row.Right - ButtonSize - 12;
				g.DrawString(item.Title ?? item.Url, Font, text, new RectangleF(x, row.Top + 4, right - x - 90, 16));
				g.DrawString(item.EstimatedSize ?? "", Font, text, new RectangleF(right - 86, row.Top + 4, 86, 16));
				g.DrawRectangle(SystemPens.ControlDark, FormatButtonBounds(row));
				string state = string.IsNullOrEmpty(item.Status) ? item.State.ToString() : item.Status;
				g.DrawString(state, Font, text, new RectangleF(x, row.Top + 26, 200, 16));
				Rectangle bar = new Rectangle(x + 210, row.Top + 28, Math.Max(0, right - x - 210), 10);
				if (bar.Width > 0)
				{
					g.DrawRectangle(SystemPens.ControlDark, bar);
					float progress = item.State == DliItem.ItemState.Completed ? 100f : Math.Max(0f, Math.Min(100f, item.Progress));
					g.FillRectangle(Brushes.SeaGreen, bar.Left + 1, bar.Top + 1, (bar.Width - 1) * progress / 100f, bar.Height - 1);
				}
				Rectangle remove = RemoveButtonBounds(row);
				g.DrawRectangle(SystemPens.ControlDark, remove);
				TextRenderer.DrawText(g, "×", Font, remove, selected ? SystemColors.HighlightText : SystemColors.WindowText);
				g.DrawLine(SystemPens.ControlLight, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);
			}
		}
	}
}
