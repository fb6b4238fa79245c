namespace DownloadHelpers {
    using AlnoZa.Utils;

    /// <summary>
    /// Stand-in for DownloadHelper.cs, which is still out of the build: only the member that the download-list store
    /// calls, as that file has it. This file goes when DownloadHelper.cs comes in.
    /// </summary>
    internal class DownloadHelper {
        internal static bool TryGetItemInfo(object e, out DliItemInfo m) {
            if(e == null) {
                m = null;
                return false;
            }
            m = ((DliItem) e).UserData as DliItemInfo;
            return m != null;
        }
    }
}
