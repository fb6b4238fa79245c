using System;
using System.IO;

namespace AlnoZa.VideoUtils
{
    public static class VideoFunctions
    {
        /// <summary>
        /// Saves the first picture embedded in a media file to a new temporary file (named with the
        /// picture's extension, .png when unknown) and returns its path. On failure (no picture, unreadable file) returns null and hands the
        /// error out in ex.
        /// </summary>
        public static string CreateArtWork(string fileName, out Exception ex)
        {
            ex = null;
            try
            {
                using (TagLib.File file = TagLib.File.Create(fileName))
                {
                    if (file.Tag.Pictures.Length == 0) { throw new InvalidDataException("No picture in " + fileName); }
                    TagLib.ByteVector data = file.Tag.Pictures[0].Data;
                    string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + (TagLib.Picture.GetExtensionFromData(data) ?? ".png"));
                    File.WriteAllBytes(path, data.Data);
                    return path;
                }
            }
            catch (Exception e)
            {
                ex = e;
                return null;
            }
        }

        /// <summary>True when the media file has a video stream (an unreadable file has none).</summary>
        public static bool containsVideoStream(string fileName)
        {
            try
            {
                using (TagLib.File file = TagLib.File.Create(fileName))
                    return (file.Properties.MediaTypes & TagLib.MediaTypes.Video) != 0;
            }
            catch (Exception) { return false; }
        }

        /// <summary>The automation object of iTunes.</summary>
        public const string ITunesProgId = "iTunes.Application";

        /// <summary>Makes an iTunes playlist with the name and adds the files to it through iTunes' automation object.</summary>
        public static void CreateITunesPlaylist(System.Collections.Generic.IList<string> files, string name)
        {
            Type type = Type.GetTypeFromProgID(ITunesProgId, true);
            object app = Activator.CreateInstance(type);
            object playlist = type.InvokeMember("CreatePlaylist", System.Reflection.BindingFlags.InvokeMethod, null, app, new object[] { name });
            foreach (string file in files)
                playlist.GetType().InvokeMember("AddFile", System.Reflection.BindingFlags.InvokeMethod, null, playlist, new object[] { file });
        }
    }
}
