// Stand-in for the tags-editor component's ITagsEditor: works on one opened file at a time.
namespace AlnoZa.MediaTagsEditor
{
    public interface ITagsEditor
    {
        void OpenFile(string fileName);
        int IsFileOpened();
        bool IsEmpty();
        TSimpleMediaTag GetSimpleMediaTags();
        void SetTitleTag(string value);
        void SetArtistTag(string value);
        void SetAlbumTag(string value);
        void SetYearTag(int value);
        void SetTrackTag(int value);
        void SetGenreTag(string value);
        void SetCommentTag(string value);
        bool IsAttachingPictureSupported();
        void AttachPictureFromFile(string pictureFileName, TMediaImageFormatType format, string description);
        void SaveFile();
        void CloseFile();
    }
}
