using System;
using System.Collections.Generic;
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

        public enum DvsFolderType { AppData, CommonBin }

        /// <summary>
        /// The family's folder of the given type (application data: ~/.config/AlnoZa), with a sub-folder when one is
        /// named, ending with a separator.
        /// </summary>
        public static string GetDvsPath(DvsFolderType type, string subFolder = null)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlnoZa");
            if (type == DvsFolderType.CommonBin)
                path = Path.Combine(path, "bin");
            if (!string.IsNullOrEmpty(subFolder))
                path = Path.Combine(path, subFolder);
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>Deletes the folder's files but those named in keep; a file that can't go stays.</summary>
        public static void EmptyDirectory(string folder, IList<string> keep)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder))
            {
                if (keep != null && keep.Contains(Path.GetFileName(file)))
                    continue;
                try { File.Delete(file); }
                catch (Exception) { }
            }
        }

        /// <summary>The name with the characters a file name can't hold replaced by '_'.</summary>
        public static string MakeSafeName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "_";
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name.Replace('\\', '_').Replace(':', '_').Replace('?', '_').Replace('*', '_');
        }

        /// <summary>"a.png" gives the first free one of "a (1).png", "a (2).png", ...</summary>
        public static string AppendIndexToFileName(string path)
        {
            string folder = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(folder, string.Format("{0} ({1}){2}", name, i, ext));
                if (!File.Exists(candidate))
                    return candidate;
            }
        }
    
        /// <summary>The path, its file name cut so that the whole stays within the 259 characters a path may have.</summary>
        public static string MakeCorrectPathLenght(string path)
        {
            const int max = 259;
            if (string.IsNullOrEmpty(path) || path.Length <= max)
                return path;
            string folder = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path);
            int keep = max - path.Length + name.Length;
            return keep > 0 ? Path.Combine(folder, name.Substring(0, keep) + ext) : path;
        }

        /// <summary>A path in the folder for a temporary file named after the title, not yet taken.</summary>
        public static string GetTempFileName(string title, string folder, string ext)
        {
            string path = Path.Combine(string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder, MakeSafeName(title) + ".tmp" + ext);
            return File.Exists(path) ? AppendIndexToFileName(path) : path;
        }
    
        /// <summary>Free bytes on the drive of the folder; 0 when the drive can't be read.</summary>
        public static ulong GetFreeSpaceOnDriveEx(string folder)
        {
            try { return (ulong)new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder))).AvailableFreeSpace; }
            catch (Exception) { return 0; }
        }

        /// <summary>Shows the file in the file manager (its folder is opened).</summary>
        public static void OpenContainingFolder(string file) { OpenDirectory(Path.GetDirectoryName(file)); }

        public static void OpenDirectory(string folder)
        {
            try { System.Diagnostics.Process.Start(folder); }
            catch (Exception) { }
        }
    }
}
