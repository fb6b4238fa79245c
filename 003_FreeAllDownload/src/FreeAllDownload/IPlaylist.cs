using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>The playlist dialog as Main opens it: it lists the item's videos and returns OK when they are chosen.</summary>
	public interface IPlaylist
	{
		DialogResult ShowDialog(DliItem item, string outputFolder, IList<Preset> presets, Preset selected);
	}
}
