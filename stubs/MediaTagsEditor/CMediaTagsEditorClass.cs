// Stand-in for the tags-editor component's editor object: the tag work is done through TagLibSharp,
// and Subscribe, its licence check, always refuses.
using System;
using System.IO;
using System.Linq;
using TagLib;

namespace AlnoZa.MediaTagsEditor
{
    public class CMediaTagsEditorClass : CMediaTagsEditor, ITagsEditor2, IInformation
    {
        private TagLib.File file;

        public void Subscribe(string key)
        {
            throw new UnauthorizedAccessException("Licence key refused");
        }

        public void OpenFile(string fileName)
        {
            CloseFile();
            file = TagLib.File.Create(fileName);
        }

        public int IsFileOpened() { return file != null ? 1 : 0; }

        /// <summary>
        /// True when none of the file's tags holds a value (TagLib calls a combined tag empty as
        /// soon as one of its parts is, e.g. an MP3's blank ID3v1 tag).
        /// </summary>
        public bool IsEmpty() { return isEmpty(opened.Tag); }

        private static bool isEmpty(Tag tag)
        {
            var combined = tag as CombinedTag;
            return combined != null ? combined.Tags.All(isEmpty) : tag.IsEmpty;
        }

        public TSimpleMediaTag GetSimpleMediaTags()
        {
            Tag tag = opened.Tag;
            return new TSimpleMediaTag
            {
                strTitle = tag.Title, strArtist = tag.FirstPerformer, strAlbum = tag.Album,
                strGenre = tag.FirstGenre, strComment = tag.Comment, nYear = (int)tag.Year, nTrack = (int)tag.Track
            };
        }

        public void SetTitleTag(string value) { opened.Tag.Title = value; }
        public void SetArtistTag(string value) { opened.Tag.Performers = new[] { value }; }
        public void SetAlbumTag(string value) { opened.Tag.Album = value; }
        public void SetYearTag(int value) { opened.Tag.Year = (uint)value; }
        public void SetTrackTag(int value) { opened.Tag.Track = (uint)value; }
        public void SetGenreTag(string value) { opened.Tag.Genres = new[] { value }; }
        public void SetCommentTag(string value) { opened.Tag.Comment = value; }

        public bool IsAttachingPictureSupported() { return file != null; }

        /// <summary>
        /// Replaces the opened file's pictures by the front cover read from pictureFileName; the
        /// format is taken from the picture file whatever the given one.
        /// </summary>
        public void AttachPictureFromFile(string pictureFileName, TMediaImageFormatType format, string description)
        {
            opened.Tag.Pictures = new IPicture[] { new Picture(pictureFileName) { Type = PictureType.FrontCover, Description = description } };
        }

        /// <summary>
        /// Writes the first picture to fileName and returns that name, or "" when there is none.
        /// Without overwrite an existing file is an error.
        /// </summary>
        public string SaveAttachedPictureToFile(string fileName, bool overwrite)
        {
            if (opened.Tag.Pictures.Length == 0) { return ""; }
            byte[] data = opened.Tag.Pictures[0].Data.Data;
            using (var stream = new FileStream(fileName, overwrite ? FileMode.Create : FileMode.CreateNew))
            {
                stream.Write(data, 0, data.Length);
            }
            return fileName;
        }

        public void SaveFile() { opened.Save(); }

        public void CloseFile()
        {
            if (file != null) { file.Dispose(); }
            file = null;
        }

        private TagLib.File opened
        {
            get
            {
                if (file == null) { throw new InvalidOperationException("No file opened"); }
                return file;
            }
        }
    }
}
