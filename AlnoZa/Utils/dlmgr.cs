using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{
    /// <summary>P/Invoke declarations of the download manager inside the download-helper engine (dlhpr).</summary>
    public static class dlmgr
    {
        /// <summary>Number of connections each later download uses.</summary>
        [DllImport("dlhpr", CallingConvention = CallingConvention.Cdecl)]
        public static extern int dlmgr_setDownloadThreadCount(uint count);
    }
}
