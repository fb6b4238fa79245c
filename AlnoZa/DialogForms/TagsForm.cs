using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
	/// <summary>
	/// The tags dialog: the tags of each file to convert (title, artist, album, year, genre, comment, track, picture),
	/// one file at a time from the list on the left, and the choices for a whole playlist.
	/// </summary>
	public class TagsForm : Form
	{
		readonly ListBox fileList = new ListBox { Name = "fileList", Location = new Point(12, 12), Size = new Size(180, 244), IntegralHeight = false };
		readonly TextBox titleBox = Box("titleBox", 0), artistBox = Box("artistBox", 1), albumBox = Box("albumBox", 2),
			yearBox = Box("yearBox", 3), genreBox = Box("genreBox", 4), commentBox = Box("commentBox", 5);
		readonly NumericUpDown trackBox = new NumericUpDown { Name = "trackBox", Location = new Point(290, 12 + 6 * 30), Width = 70, Maximum = 9999 };
		readonly CheckBox pictureBox = Check("pictureBox", "Add the picture", 204, 228);
		readonly CheckBox autoNumberBox = Check("autoNumberBox", "Number the tracks in list order", 12, 268);
		readonly CheckBox useYearBox = Check("useYearBox", "Write the current year", 12, 292);
		readonly CheckBox useTitleBox = Check("useTitleBox", "Take the titles from the videos", 12, 316);
		readonly List<TagsInfo> edits = new List<TagsInfo>();
		int shown = -1;

		public TagsForm()
		{
			Text = "Tags";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(520, 390);
			Button ok = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(346, 352) };
			Button cancel = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(430, 352) };
			AcceptButton = ok;
			CancelButton = cancel;
			string[] captions = { "Title:", "Artist:", "Album:", "Year:", "Genre:", "Comment:", "Track:" };
			for (int i = 0; i < captions.Length; i++)
				Controls.Add(new Label { Text = captions[i], Location = new Point(204, 15 + i * 30), AutoSize = true });
			Controls.AddRange(new Control[] { fileList, titleBox, artistBox, albumBox, yearBox, genreBox, commentBox, trackBox, pictureBox,
				autoNumberBox, useYearBox, useTitleBox, ok, cancel });
			fileList.SelectedIndexChanged += (s, e) => ShowFile(fileList.SelectedIndex);
		}

		static TextBox Box(string name, int row) { return new TextBox { Name = name, Location = new Point(290, 12 + row * 30), Width = 218 }; }

		static CheckBox Check(string name, string text, int x, int y) { return new CheckBox { Name = name, Text = text, Location = new Point(x, y), AutoSize = true }; }

		/// <summary>
		/// Shows the tags of the files; on OK they are written back into the infos and true is returned with the playlist
		/// choices in state (starting from prevState when given). The picture choice is offered when allowPicture is set.
		/// </summary>
		public bool ShowModal(IWin32Window owner, IList<ConversionInfo> infos, out TagsFormStateData state, TagsFormStateData prevState, bool allowPicture)
		{
			edits.Clear();
			fileList.Items.Clear();
			foreach (ConversionInfo info in infos)
			{
				edits.Add(new TagsInfo(info));
				fileList.Items.Add(string.IsNullOrEmpty(info.Title) ? string.Format("Track {0}", fileList.Items.Count + 1) : info.Title);
			}
			pictureBox.Visible = allowPicture;
			// The playlist choices are offered only when there is a playlist's earlier state to start from.
			autoNumberBox.Visible = useYearBox.Visible = useTitleBox.Visible = prevState != null;
			if (prevState != null)
			{
				autoNumberBox.Checked = prevState.AutoNumberTracks;
				useYearBox.Checked = prevState.UseYear;
				useTitleBox.Checked = prevState.UseTitle;
			}
			shown = -1;
			if (fileList.Items.Count > 0)
				fileList.SelectedIndex = 0;

			state = null;
			if (ShowDialog(owner) != DialogResult.OK)
				return false;
			KeepFile();
			for (int i = 0; i < infos.Count; i++)
			{
				TagsInfo e = edits[i];
				ConversionInfo info = infos[i];
				info.Title = e.Title; info.Artist = e.Artist; info.Album = e.Album; info.Year = e.Year; info.Genre = e.Genre;
				info.Comment = e.Comment; info.Track = e.Track; info.AttachPicture = e.AttachPicture;
			}
			state = new TagsFormStateData { AutoNumberTracks = autoNumberBox.Checked, UseYear = useYearBox.Checked, UseTitle = useTitleBox.Checked };
			return true;
		}

		/// <summary>The fields of the file that was shown go back into its edit, then the file at index is shown.</summary>
		void ShowFile(int index)
		{
			KeepFile();
			shown = index;
			if (index < 0)
				return;
			TagsInfo e = edits[index];
			titleBox.Text = e.Title; artistBox.Text = e.Artist; albumBox.Text = e.Album; yearBox.Text = e.Year;
			genreBox.Text = e.Genre; commentBox.Text = e.Comment;
			trackBox.Value = System.Math.Max(0, System.Math.Min(e.Track, (int)trackBox.Maximum));
			pictureBox.Checked = e.AttachPicture;
		}

		void KeepFile()
		{
			if (shown < 0 || shown >= edits.Count)
				return;
			TagsInfo e = edits[shown];
			e.Title = titleBox.Text; e.Artist = artistBox.Text; e.Album = albumBox.Text; e.Year = yearBox.Text;
			e.Genre = genreBox.Text; e.Comment = commentBox.Text; e.Track = (int)trackBox.Value; e.AttachPicture = pictureBox.Checked;
		}
	}
}
