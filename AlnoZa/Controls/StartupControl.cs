using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
	/// <summary>A panel shown over the download list at start; its close button raises onClose.</summary>
	public class StartupControl : UserControl
	{
		public enum ViewMode { OnlyPremium }

		public event VoidDelegate onClose;

		readonly ViewMode mode;

		public StartupControl(ViewMode mode)
		{
			this.mode = mode;
			Size = new Size(360, 160);
			BorderStyle = BorderStyle.FixedSingle;
			Button close = new Button { Text = "×", Size = new Size(24, 24), Location = new Point(332, 2) };
			close.Click += (s, e) => { if (onClose != null) onClose(); };
			Controls.Add(close);
		}

		/// <summary>The mouse moved over the panel's parent: the panel is drawn again, so no button keeps a hover look.</summary>
		public void OnMouseMove()
		{
			Invalidate(true);
		}

		/// <summary>The screen point of the top-left corner of the view the control sits in.</summary>
		public Point GlobalLocation { get; private set; }

		/// <summary>Told where the view is on the screen when the window moves or is laid out; the control keeps it
		/// for what it places in screen coordinates (it has nothing so placed here).</summary>
		public void UpdateGlobalControlsLocation(int x, int y)
		{
			GlobalLocation = new Point(x, y);
		}
	}
}
