using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlnoZa.VideoUtils
{
	/// <summary>An extended M3U playlist of files with their titles and lengths.</summary>
	public class M3U
	{
		/// <summary>The name of the playlist file written into the folder.</summary>
		public const string FileName = "playlist.m3u";

		readonly List<string> lines = new List<string> { "#EXTM3U" };

		/// <summary>Adds a file with its title and length in seconds.</summary>
		public void AddTrack(string title, string path, int seconds)
		{
			lines.Add(string.Format("#EXTINF:{0},{1}", seconds, title));
			lines.Add(path);
		}

		/// <summary>Writes the playlist into the folder (UTF-8), replacing one written before.</summary>
		public void Save(string folder)
		{
			Directory.CreateDirectory(folder);
			File.WriteAllLines(Path.Combine(folder, FileName), lines, new UTF8Encoding(false));
		}
	}
}
