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
    }
}
