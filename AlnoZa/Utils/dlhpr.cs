using System.Runtime.InteropServices;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// P/Invoke declarations of the native download-helper engine (dlhpr.dll, libdlhpr.so). Strings go as
    /// narrow (UTF-8) text; buffers are filled with at most the given number of characters, NUL included.
    /// Results are 0 on success or an engine error code: -1 no such job, 122 buffer too small, 1002 file not
    /// available, 1005 address not supported.
    /// </summary>
    public static class dlhpr
    {
        private const string Lib = "dlhpr";

        // Keys of setProperty; the values go as decimal text ("1"/"0" for flags).
        public const string s_pszConfig_videoCountLimitForPlaylists = "videoCountLimitForPlaylists";
        public const string s_pszConfig_instagramType = "instagramType";
        public const string s_pszConfig_optionsShow3DFormats = "optionsShow3DFormats";
        public const string s_pszConfig_downloadThreadCount = "downloadThreadCount";
        public const string s_pszConfig_maxDownloadSpeed = "maxDownloadSpeed"; // KB/s, 0 = no limit

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int setProperty(string name, string value);

        /// <summary>
        /// Takes a job for an address: writes the resolved address to the buffer and reports the kind of address
        /// (see dlhpr_extern.UrlType), its subtype (1: a playlist address that also names one video) and the id
        /// of the job (0 when none was made).
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int addJob_raw(string url, StringBuilder resolvedUrl, uint bufferChars, ref int urlType, ref uint urlSubtype, ref uint jobId);

        /// <summary>Writes the addresses found in a text to the buffer, one a line.</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int parseUrlsFromText(string text, StringBuilder urls, uint bufferChars);

        /// <summary>Writes the media links embedded in a page (urlType 8192) to the buffer, one a line.</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int parsePageWithEmbeddedLinks(string url, StringBuilder urls, uint bufferChars);

        /// <summary>Writes the canonical address of a playlist job; may change its type and subtype.</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int normalizePlaylistUrl(uint jobId, string url, ref int urlType, ref int urlSubtype, StringBuilder normalizedUrl, uint bufferChars);

        /// <summary>
        /// Reads the entries of a playlist job: its title, user and thumbnail lines go to info, the entries' addresses
        /// to content (both separated as the program's playlist texts are); an error leaves content empty.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int parsePlaylist(uint jobId, string url, int urlType, int urlSubtype, StringBuilder info, uint infoChars, StringBuilder content, uint contentChars);

        /// <summary>Stops the parsing of the playlist at the address (null: of any playlist).</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int stopParsingPlaylist(string url);

        /// <summary>
        /// Writes the media info of a job as JSON (title_pn, duration_pn, user_pn, thumbnailImg_pn, cookies_pn,
        /// achievedTime_pn and "streams": [{StreamUrl, VideoFormat, Size, FrameWidth, FrameHeight}]); on an error
        /// the buffer holds jsonp("message").
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getMediaUrlInfo_raw(ulong jobId, StringBuilder info, uint bufferChars);

        /// <summary>Writes the subtitle addresses of a job, separated by '$'.</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getCcUrls(ulong jobId, StringBuilder urls, uint bufferChars);

        /// <summary>Removes a job; a running download stops and its unfinished output is deleted.</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int dlhpr_removeJob(ulong jobId);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "download")]
        private static extern uint download(string streamUrl, byte[] outputPathUtf16, int outputPathBytes, string cookies);

        /// <summary>
        /// Starts downloading a stream to a file (its path as UTF-16 bytes) and returns the id of the download
        /// job (never 0); a failure shows in getProgress.
        /// </summary>
        public static uint download(string streamUrl, byte[] outputPathUtf16, string cookies)
        {
            return download(streamUrl, outputPathUtf16, outputPathUtf16 == null ? 0 : outputPathUtf16.Length, cookies);
        }

        /// <summary>0 when the download is paused; -1 for no such running job.</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pauseDownload(uint jobId);

        /// <summary>0 when the download runs again (or is already done); -1 for no such job; above 0: the error
        /// the download failed with.</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int resumeDownload(uint jobId);

        /// <summary>Bytes written so far, the error the download failed with (0: none) and whether the output
        /// is complete.</summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getProgress(uint jobId, ref long bytesDone, ref int error, [MarshalAs(UnmanagedType.Bool)] ref bool complete);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playAudioFile(string path);
    }
}
