using System;
using System.IO;
using System.Linq;

namespace AlnoZa.VideoUtils
{
    public static class VideoDefs
    {
        private static readonly string[] taggableExtensions = { ".mp3", ".m4a", ".mp4", ".m4v", ".wma", ".wmv", ".ogg", ".flac" };

        private static readonly string[] videoExtensions = { ".mp4", ".m4v", ".flv", ".webm", ".3gp", ".avi", ".mkv", ".mov", ".wmv", ".mpg" };

        /// <summary>True for a video file, judged by its extension.</summary>
        public static bool IsVideoFormat(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            return videoExtensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }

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
