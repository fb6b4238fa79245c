// Stand-in for the tags-editor component's TSimpleMediaTag, the simple tags of a file; 0 for a missing number.
namespace AlnoZa.MediaTagsEditor
{
    public struct TSimpleMediaTag
    {
        public string strTitle;
        public string strArtist;
        public string strAlbum;
        public string strGenre;
        public string strComment;
        public int nYear;
        public int nTrack;
    }
}
