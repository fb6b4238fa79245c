using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// Reads the tags and the attached artwork of a media file.
    /// </summary>
    public interface IMediaTagsReader
    {
        TagsInfo Read(string fileName);
    }
}
