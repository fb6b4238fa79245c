using System;
using System.IO;

namespace AlnoZa.Utils
{
    public static class FileUtils
    {
        /// <summary>
        /// The user's video folder with a trailing separator, created when missing.
        /// </summary>
        public static string GetMyVideoFolderPath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            Directory.CreateDirectory(path);
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }
    }
}
