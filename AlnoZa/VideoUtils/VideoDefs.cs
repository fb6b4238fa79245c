using System;
using System.IO;
using System.Linq;

namespace AlnoZa.VideoUtils
{
    public static class VideoDefs
    {
        private static readonly string[] taggableExtensions = { ".mp3", ".m4a", ".mp4", ".m4v", ".wma", ".wmv", ".ogg", ".flac" };

        /// <summary>
        /// True for the output formats whose tags can be written, judged by the file's extension.
        /// </summary>
        public static bool IsSupportedTaggableFormat(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            return taggableExtensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
