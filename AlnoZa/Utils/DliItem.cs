using System.Drawing;

namespace AlnoZa.Utils
{
	/// <summary>One row of the download list: a link with what was found out about it.</summary>
	public class DliItem
	{
		public enum ItemState { Ready, NotReady, PreReady, Opening, Enqueued, Processing, Downloading, Converting, Paused, Stopped, Completed, PartiallyCompleted, Failed, Cancelled }

		public enum ItemKind { Video, OneLinkOneVideo, File, Playlist }

		public DliItem(string url) { Url = url; }

		public DliItem(ItemKind kind) { Kind = kind; }

		public string Url { get; set; }
		public string Title { get; set; }
		/// <summary>Who put the media up.</summary>
		public string User { get; set; }
		public string ThumbnailUrl { get; set; }
		/// <summary>The cover picture file that came with the media.</summary>
		public string YTArtworkPath { get; set; }
		/// <summary>Length in seconds.</summary>
		public int Duration { get; set; }
		public string EstimatedSize { get; set; }
		public string ImagePath { get; set; }
		public string SelectedFormat { get; set; }
		public string Status { get; set; }
		public ItemState State { get; set; }
		public ItemKind Kind { get; set; }
		/// <summary>Taken into the downloads: a new row is (Main.Queue's Stop cleans up the checked rows); a playlist's dialog
		/// unchecks the videos left out.</summary>
		public bool Checked { get; set; } = true;
		public bool IsFailedFatally { get; set; }
		public float Progress { get; set; }
		public int VideoCount { get; set; }
		public int CheckedVideoCount { get; set; }
		public Image Thumbnail { get; set; }
		/// <summary>The program's own data on the item (a DliItemInfo once the link is opened).</summary>
		public object UserData { get; set; }

		/// <summary>Loads the picture at ThumbnailUrl into Thumbnail on a worker thread; a picture that can't be had leaves none.</summary>
		public void LoadThumbnailAsync()
		{
			string url = ThumbnailUrl;
			if (string.IsNullOrEmpty(url))
				return;
			System.Threading.ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					using (var client = new System.Net.WebClient())
					using (var stream = new System.IO.MemoryStream(client.DownloadData(url)))
					using (Image image = Image.FromStream(stream))
						Thumbnail = image.AdjustYouTubeThumbnail(70, 40);
				}
				catch (System.Exception) { }
			});
		}

		/// <summary>Asks for a new title in a small dialog; OK with a non-empty text sets it.</summary>
		public void EditTitle()
		{
			using (var form = new System.Windows.Forms.Form { Text = Title, Width = 400, Height = 110, FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog, StartPosition = System.Windows.Forms.FormStartPosition.CenterParent })
			{
				var box = new System.Windows.Forms.TextBox { Text = Title, Dock = System.Windows.Forms.DockStyle.Top };
				var ok = new System.Windows.Forms.Button { Text = "OK", DialogResult = System.Windows.Forms.DialogResult.OK, Dock = System.Windows.Forms.DockStyle.Bottom };
				form.Controls.Add(box);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK && box.Text.Trim().Length > 0)
					Title = box.Text.Trim();
			}
		}

		public bool IsMultiItem { get { return Kind == ItemKind.Playlist; } }
		/// <summary>Being downloaded or converted.</summary>
		public bool IsInProgress { get { return State == ItemState.Downloading || State == ItemState.Converting || State == ItemState.Processing; } }
	}
}
