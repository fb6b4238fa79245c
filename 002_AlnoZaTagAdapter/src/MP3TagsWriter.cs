/*
 * Rewrites an MP3's ID3v2 tag through TagLib from a ConversionInfo and saves the file; a TagLib
 * unsupported-format error is rethrown as FormatException.
 */
using System;
using TagLib;
using AlnoZa.Utils;

namespace AlnoZa.TagAdapter
{
	class MP3TagsWriter
	{
		public static  void Write(string fileName, ConversionInfo info)
        {
			try
			{
				using (TagLib.File mp3File = TagLib.File.Create(fileName))
				{
                    // Passing true here creates a missing ID3v2 tag, so a file without one gets
                    // its tags too.
                    var tag = mp3File.GetTag(TagTypes.Id3v2, true) as TagLib.Id3v2.Tag;
					if (tag == null) { throw new NullReferenceException("ID3 tags not found in " + fileName); }
					// Clearing first drops every old frame, so only the values set below remain in
					// the saved tag.
					if (!tag.IsEmpty) { tag.Clear(); }
					tag.Version = 3;
					tag.Track = (uint)info.Track;
					tag.Title = info.Title;
					uint year;
					// A year that does not parse as an unsigned number, such as "1999a" or "",
					// leaves the year empty after the clear.
					if (uint.TryParse(info.Year, out year))
					{
						tag.Year = year;
					}
					tag.Album = info.Album;
					tag.Genres = new[] { info.Genre };
					tag.Performers = new[] { info.Artist };
					tag.Comment = info.Comment;
                    // Any error while loading the picture is discarded, so the text tags are still
                    // saved.
                    try
                    {
                        if (info.AttachPicture && !string.IsNullOrEmpty(info.ArtworkFileName))
                        {
                            tag.Pictures = new IPicture[] { new Picture(info.ArtworkFileName) };
                            tag.Pictures[0].Type = PictureType.FrontCover;
                        }
                    }
                    catch {}
					mp3File.Save();
				}
			}
			catch (UnsupportedFormatException ex)
			{
				throw new FormatException("Usupported format: " + ex.Message);
			}
        }
	}
}
