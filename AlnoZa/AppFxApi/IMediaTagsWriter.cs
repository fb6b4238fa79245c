using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// Writes tags and artwork into media files; Init takes the tag component's licence key.
    /// </summary>
    public interface IMediaTagsWriter
    {
        void Init(string pk);
        bool Initialized { get; }
        void SetTempPath(string value);
        void SetOptions(bool adjustArtwork, int size);
        void SetVideoConverter(object converter);
        void SetArtwork(string fileName, string artworkFileName = "");
        void Write(string fileName, ConversionInfo info);
    }
}
