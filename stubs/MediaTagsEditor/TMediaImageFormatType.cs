// Stand-in for the tags-editor component's TMediaImageFormatType, the format of an attached picture.
namespace AlnoZa.MediaTagsEditor
{
    public enum TMediaImageFormatType
    {
        MIFT_UNKNOW
    }
}
