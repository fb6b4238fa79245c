using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
    /// <summary>P/Invoke declarations of the native media converter (mmconv.dll, libmmconv.so). 0 is success.</summary>
    public static class mmconv
    {
        /// <summary>Writes one file with the picture of the video file and the sound of the audio file.</summary>
        [DllImport("mmconv", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int uniteStreams(string videoPath, string audioPath, string outputPath);

        /// <summary>Converts an audio file into the format the output's extension names.</summary>
        [DllImport("mmconv", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int audioConvRaw(string inputPath, string outputPath);

        /// <summary>Told the percentage of the input converted so far.</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ProgressCallback(int percent);

        /// <summary>Converts a media file into the format the output's extension names, telling the progress as it goes.</summary>
        [DllImport("mmconv", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int convertFile(string inputPath, string outputPath, ProgressCallback progress);
    }
}
