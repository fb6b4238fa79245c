/*
 * Wraps one lazily created tag editor behind the IMediaTagsWriter and IMediaTagsReader interfaces.
 * Init subscribes the editor with a key, and SetTempPath and SetOptions store settings that Write
 * reads. Write can extract artwork first, then sends .mp3 files to MP3TagsWriter and every other
 * taggable file through the editor's open, set-tag, save and close sequence. Read opens a file,
 * copies its simple tags and any cover image into a TagsInfo, and closes the file before
 * returning.
 */
using System;
using System.IO;
using AlnoZa.AppFxApi;
using AlnoZa.MediaTagsEditor;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

namespace AlnoZa.TagAdapter
{
    public sealed class MediaTagsWriter : IMediaTagsWriter, IMediaTagsReader
    {
        /// <summary>
        /// Shared by all instances; the first constructor call creates it and later ones reuse it.
        /// </summary>
        private static ILogWriter Log;

        /// <summary>
        /// Created on first use by getTagsEditor and stays null if construction throws, so
        /// getTagger() can return null.
        /// </summary>
        CMediaTagsEditor m_tagger;
        bool initialized;
        string tempPath;
        bool adjustArtwork;
        /// <summary>
        /// Set by SetOptions; adjustArtwork decides whether Write calls
        /// GraphicsUtils.AdjustArtworkImage.
        /// </summary>
        int artworkSize;

        public MediaTagsWriter()
        {
            if (Log == null)
            {
                Log = AlnoZa.AppFx.Logger.GetLogger(this.GetType().Name);
            }
        }

        /// <summary>
        /// Returns the cached editor, creating it once; a creation failure is logged and null is
        /// returned, and the next call tries again.
        /// </summary>
        private CMediaTagsEditor getTagsEditor()
        {
            try
            {
                if (m_tagger == null)
                {
                    m_tagger = new CMediaTagsEditorClass();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to create CMediaTagsEditor: " + ex.ToString());
            }
            return m_tagger;
        }

        public ITagsEditor getTagger(){
			return getTagsEditor();
        }

        ITagsEditor2 getArtworkSaver()
        {
            return getTagsEditor() as ITagsEditor2;
        }

        /// <summary>
        /// Initialized stays false when there is no editor, when the editor is not IInformation
        /// (the cast gives null and the call throws), or when Subscribe fails.
        /// </summary>
        public void Init(string pk)
        {
            if (getTagsEditor() == null)
            {
                Log.Error("Initialization failed, TagEditor == null");
                return;
            }
            try
            {
                (getTagger() as IInformation).Subscribe(pk);
            }
            catch (Exception ex)
            {
                Log.Error("Initialization failed: " + ex.ToString());
                return;
            }
            initialized = true;
        }

        public bool Initialized { get { return initialized; } }

        /// <summary>
        /// Guarantees a trailing backslash: "C:\tmp" becomes "C:\tmp\", while "C:\tmp\" is kept as
        /// it is.
        /// </summary>
        public void SetTempPath(string value)
        {
            tempPath = value.EndsWith("\\") ? value : value + "\\";
        }

        public void SetOptions(bool adjustArtwork, int size)
        {
            this.adjustArtwork = adjustArtwork;
            this.artworkSize = size;
        }

        public void SetVideoConverter(object converter) { }

        /// <summary>
        /// Attach artwork picture to the opened media file
        /// </summary>
        /// <param name="fileName">Media file path</param>
        /// <param name="artworkFileName">Picture file path</param>
        public void SetArtwork(string fileName, string artworkFileName = "")
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("Enter SetArtwork");
            }
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Media file to set artwork to not found");
            }
            try
            {
                // Only fileName's existence is checked; the picture goes to whatever file the
                // editor currently has open, so this must follow OpenFile, as it does in Write.
                // Failures are logged and not rethrown.
                getTagger().AttachPictureFromFile(artworkFileName, TMediaImageFormatType.MIFT_UNKNOW, "");
            }
            catch (Exception ex1)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Failed to this.tagger.AttachPictureFromFile(): " + ex1.Message);
                }
            }
        }

        /// <summary>
        /// Set new tags
        /// </summary>
        /// <param name="fileName">Media file path</param>
        /// <param name="info">Tags</param>
        public void Write(string fileName, ConversionInfo info)
        {
            // Files that VideoDefs does not report as taggable are skipped silently, before any
            // logging.
            if (!VideoDefs.IsSupportedTaggableFormat(fileName)) { return; }
            Log.Debug("==> Write");
            try
            {
                if (info.AttachPicture)
                {
                    // Artwork is extracted from the media itself when no existing picture file was
                    // given.
                    if (string.IsNullOrEmpty(info.ArtworkFileName) || !File.Exists(info.ArtworkFileName))
                    {
                        try
                        {
                            // Errors creating the folder are ignored; a null tempPath makes
                            // CreateDirectory throw, and that is swallowed too.
                            if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
                        }
                        catch {}
                        Exception ex;
                        info.ArtworkFileName = VideoFunctions.CreateArtWork(fileName, out ex);
                        // An error reported through the out parameter clears the name, so no
                        // picture is attached later.
                        if (ex != null) info.ArtworkFileName = null;
                    }
                }
            }
            catch (Exception ex)
            {
                info.ArtworkFileName = null;
                Log.Error("Failed to extract artwork image: " + ex.Message);
            }
            // Runs whenever a name is present, including a picture supplied by the caller, and
            // sits outside any try, so an exception here leaves Write.
            if (adjustArtwork && !string.IsNullOrEmpty(info.ArtworkFileName))
            {
                 GraphicsUtils.AdjustArtworkImage(info.ArtworkFileName);
            }
            // When done is true the editor path is skipped: it is set after the MP3 writer runs,
            // whether that succeeded or failed, and after a failed OpenFile.
            bool done = false;
            try
            {
                // The comparison ignores case, so "song.MP3" also goes to MP3TagsWriter.
                if (string.Compare(Path.GetExtension(fileName), ".mp3", true) == 0)
                {
                    MP3TagsWriter.Write(fileName, info);
                    done = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to MP3TagsWriter.Write(): " + ex.Message);
                done = true;
            }
            if (!done)
            {
                try
                {
                    getTagger().OpenFile(fileName);
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to this.tagger.OpenFile(): " + ex.Message);
                    done = true;
                }
            }
            if (!done)
            {
                try
                {
                    if (!string.IsNullOrEmpty(info.Title))
                    {
                        getTagger().SetTitleTag(info.Title);
                    }
                    if (!string.IsNullOrEmpty(info.Artist))
                    {
                        getTagger().SetArtistTag(info.Artist);
                    }
                    if (!string.IsNullOrEmpty(info.Album))
                    {
                        getTagger().SetAlbumTag(info.Album);
                    }
                    if (!string.IsNullOrEmpty(info.Year))
                    {
                        // int.Parse throws on text such as "1999a"; the outer catch then logs it,
                        // and the remaining setters, the artwork and SaveFile are all skipped.
                        getTagger().SetYearTag(int.Parse(info.Year));
                    }
                    if (info.Track > 0)
                    {
                        getTagger().SetTrackTag(info.Track);
                    }
                    if (!string.IsNullOrEmpty(info.Genre))
                    {
                        getTagger().SetGenreTag(info.Genre);
                    }
                    if (!string.IsNullOrEmpty(info.Comment))
                    {
                        getTagger().SetCommentTag(info.Comment);
                    }

                    try
                    {
                        // Artwork failures are caught on their own so the text tags are still
                        // saved.
                        if (info.AttachPicture && !string.IsNullOrEmpty(info.ArtworkFileName) && getTagger().IsAttachingPictureSupported())
                        {
                            SetArtwork(fileName, info.ArtworkFileName);
                        }
                    }
                    catch (Exception ex1)
                    {
                        Log.Error("Failed to SetArtwork(): " + ex1.Message);
                    }
                    
                    getTagger().SaveFile();
                }
                catch (Exception ex)
                {
                    if (Log.IsErrorEnabled) { Log.Error(ex.Message); }
                }

                if (getTagger().IsFileOpened() != 0)
                {
                    getTagger().CloseFile();
                }
            }
            // Runs on every path, including the MP3 and failed-open ones, and closes anything the
            // editor still has open.
            if (getTagger().IsFileOpened() != 0)
            {
                getTagger().CloseFile();
            }
            Log.Debug("<== Write");
        }
        /// <summary>
        /// Read tags
        /// </summary>
        /// <param name="fileName">Media file path</param>
        /// <returns>Tags</returns>
        public TagsInfo Read(string fileName)
        {
            TagsInfo fileInfo = null;
            TSimpleMediaTag tags;
            string sImgPath = "";

            try
            {
                getTagger().OpenFile(fileName);

                // A file without tags yields a TagsInfo whose title is the file name:
                // "C:\v\clip.mp4" gives "clip".
                if (getTagger().IsEmpty())
                {
                    fileInfo = new TagsInfo();
                    fileInfo.Title = Path.GetFileNameWithoutExtension(fileName);
                    getTagger().CloseFile();
                    return fileInfo;
                }

                tags = getTagger().GetSimpleMediaTags();

                if (getTagger().IsAttachingPictureSupported())
                {
                    // The random suffix runs from 100 to 998, giving a name like tmp_cover417.png;
                    // the folder path is joined without adding a separator.
                    string filePath = string.Format("{0}tmp_cover{1}.png", FileUtils.GetMyVideoFolderPath(), new Random().Next(100, 999));
                    // sImgPath keeps the path the editor returns; if it stays empty, no cover is
                    // recorded below.
                    sImgPath = getArtworkSaver().SaveAttachedPictureToFile(filePath, false);
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Failed to tagger.OpenFile()/GetSimpleMediaTags(): {0}", ex.Message));
                if (getTagger() != null && getTagger().IsFileOpened() != 0)
                {
                    getTagger().CloseFile();
                }
                // On failure a fresh TagsInfo is returned without SetDefaultValuesForEmptyFields
                // applied.
                return new TagsInfo();
            }

            try
            {
                fileInfo = new TagsInfo();

                fileInfo.AttachPicture = false;
                fileInfo.Album = tags.strAlbum;
                fileInfo.Artist = tags.strArtist;
                fileInfo.Comment = tags.strComment;
                fileInfo.Genre = tags.strGenre;
                fileInfo.Title = tags.strTitle;
                fileInfo.Track = tags.nTrack;
                fileInfo.Year = tags.nYear.ToString();
                // A cover is exposed both as ArtworkFileName and as the front entry in Artworks,
                // and AttachPicture is set to true.
                if (sImgPath != "")
                {
                    fileInfo.ArtworkFileName = sImgPath;
                    fileInfo.Artworks.UsableArtwork = ArtworkType.Front;
                    fileInfo.Artworks.Add(fileInfo.Artworks.UsableArtwork, sImgPath);
                    fileInfo.AttachPicture = true;
                }
            }
            catch (Exception ex)
            {
                if (Log.IsErrorEnabled) { Log.Error(ex.Message); }
            }

            // Also applied after a mapping failure, so a partly filled TagsInfo still gets its
            // defaults.
            fileInfo.SetDefaultValuesForEmptyFields();

            if (getTagger().IsFileOpened() != 0)
            {
                getTagger().CloseFile();
            }

            return fileInfo;
        }
    }
}
