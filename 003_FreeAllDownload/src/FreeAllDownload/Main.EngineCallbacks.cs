/*
 * Handles two kinds of engine callback and parses URLs out of text through a native helper. Both
 * callbacks first re-post themselves onto the UI thread, then look the item up by id and record
 * its error code, message and state. The download-error handler also writes test logs and can
 * remove the item, and the playlist handler fills in title, user and thumbnail and then either
 * fails the item or turns it into a playlist and may start downloading. Each callback path that
 * changes an item's outcome ends by checking whether every item has finished, so the all-finished
 * handler can fire from either one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using static AlnoZa.AppFxApi.Defs;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.TroubleShooter;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using RtmpDownload;
namespace FreeAllDownload
{
    public partial class Main : AlnoZa.AppFx.DvsMain
    {
        /// <summary>
        /// Records a download failure on a single item, or on one sub-item of a multi-item, and
        /// then decides whether the parent's final outcome should be logged now.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleItemError(ulong id_start, ulong id_found, int error_code)
        {
            AlnoZa.Utils.DliItem diResultItem = null;
            AlnoZa.Utils.DliItem diResultSubItem = null;
            AlnoZa.Utils.DliItemInfo diResultItemInfo = null;
            AlnoZa.Utils.DliItemInfo diResultSubItemInfo = null;
            VideoDownloadHelper.OnErrorEventHandler ohandler;
            // When called off the UI thread, the handler re-invokes itself with the same three
            // arguments and returns, so all item and view changes below run on the control's
            // thread.
            if (InvokeRequired)
            {
                ohandler = HandleItemError;
                InvokeOnControl(this, ohandler, new object[] { id_start, id_found, error_code });
                return;
            }

            // Unknown ids end the handler here, with no log entry and no all-finished check.
            if (!TryGetItemAndSubItemById(id_start, id_found, out diResultItem, out diResultSubItem))
                return;

            AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.StringTable.GetString(11376) + error_code);
            diResultItemInfo = diResultItem.UserData as AlnoZa.Utils.DliItemInfo;

            // The failure goes on the sub-item only when the parent is a multi-item and a sub-item
            // was found; a plain item takes the else-if branch.
            if (diResultItem.IsMultiItem && diResultSubItem != null)
            {
                diResultSubItemInfo = diResultSubItem.UserData as AlnoZa.Utils.DliItemInfo;
                diResultSubItemInfo.DownloadSpeed = 0;
                // The signed code is stored as uint, so a negative code such as -1 is stored as
                // 4294967295.
                diResultSubItemInfo.LastError = (uint)error_code;
                // An existing message is kept. Otherwise the text resolved from the stored code is
                // used, falling back to the generic downloading-error message when that text is
                // empty.
                if (string.IsNullOrEmpty(diResultSubItemInfo.LastErrorMessage))
                {
                    string errMsg = (string)ResolveNativeValue(diResultSubItemInfo.LastError);
                    if (string.IsNullOrEmpty(errMsg))
                        errMsg = (string)GetDownloadingErrorMessage();
                    diResultSubItemInfo.LastErrorMessage = errMsg;
                }
                // The generic downloading-error message is passed here whether or not a specific
                // message was resolved above.
                ForwardNativeCall(diResultSubItem, diResultSubItemInfo.LastError, GetDownloadingErrorMessage());
                diResultSubItem.State = AlnoZa.Utils.DliItem.ItemState.Failed;
                // Without stream definitions, or with a stream count of zero, the sub-item is
                // logged as failed with no streams; otherwise it is logged as an ordinary download
                // failure.
                WriteTestLog(diResultSubItem, (diResultSubItemInfo.StreamDefs == null || GetStreamCount(diResultSubItemInfo.StreamDefs) == 0) ? TestResult.DownloadFailedNoStreams : TestResult.DownloadFailed, true);

                if (string.IsNullOrEmpty(diResultSubItemInfo.OutputFileNameAfterDownloading) == false)
                {
                    // An exception from playAudioFile is only logged, so the rest of the failure
                    // handling still runs.
                    try
                    {
                        dlhpr.playAudioFile(diResultSubItemInfo.OutputFileNameAfterDownloading);
                    }
                    catch (Exception ex)
                    {
                        AlnoZa.AppFx.DvsMain.Log.Debug("Exception playAudioFile. FFileName: " + diResultSubItemInfo.OutputFileNameAfterDownloading);
                        AlnoZa.AppFx.DvsMain.Log.Debug(ex.ToString());
                    }
                }

                // The parent is marked ready and its estimated size recomputed only when the
                // failed sub-item is the last one in SubItems. With three sub-items, that is the
                // one at index 2.
                if (diResultItemInfo.SubItems.IndexOf(diResultSubItem) == diResultItemInfo.SubItems.Count - 1)
                {
                    diResultItemInfo.ItemsReadyToDownload = true;
                    DownloadHelpers.DownloadHelper.UpdateEstimatedSize(diResultItem, false);
                }
            }
            else if (!diResultItem.IsMultiItem)
            {
                diResultItemInfo.LastError = (uint)error_code;
                diResultItemInfo.DownloadSpeed = 0;
                if (string.IsNullOrEmpty(diResultItemInfo.LastErrorMessage))
                {
                    string errMsgItem = (string)ResolveNativeValue(diResultItemInfo.LastError);
                    if (string.IsNullOrEmpty(errMsgItem))
                        errMsgItem = (string)GetDownloadingErrorMessage();
                    diResultItemInfo.LastErrorMessage = errMsgItem;
                }
                ForwardNativeCall(diResultItem, diResultItemInfo.LastError, GetDownloadingErrorMessage());
                diResultItem.State = AlnoZa.Utils.DliItem.ItemState.Failed;

                if (string.IsNullOrEmpty(diResultItemInfo.OutputFileNameAfterDownloading) == false)
                {
                    try
                    {
                        dlhpr.playAudioFile(diResultItemInfo.OutputFileNameAfterDownloading);
                    }
                    catch (Exception ex)
                    {
                        AlnoZa.AppFx.DvsMain.Log.Debug("Exception playAudioFile. FFileName: " + diResultItemInfo.OutputFileNameAfterDownloading);
                        AlnoZa.AppFx.DvsMain.Log.Debug(ex.ToString());
                    }
                }
            }

            // The parent-level result is logged once: always for a single item, and for a
            // multi-item only when the failed sub-item is the last entry in CheckedSubItems.
            if (!diResultItem.IsMultiItem || diResultItemInfo.CheckedSubItems.IndexOf(diResultSubItem) == diResultItemInfo.CheckedSubItems.Count - 1)
            {
                TestResult testResult;
                if (diResultItem.IsMultiItem)
                    testResult = TestResult.PlaylistDownloadFailed;
                else if (diResultItemInfo.StreamDefs == null || GetStreamCount(diResultItemInfo.StreamDefs) == 0)
                    testResult = TestResult.DownloadFailedNoStreams;
                else
                    testResult = TestResult.DownloadFailed;

                // Remove URL after processing
                if (CommandLineHelper.RemoveUrlAfterProcessing)
                {
                    // The item is removed before the log entry is written. If removal throws, the
                    // exception is logged and the entry is written with false instead of true.
                    try
                    {
                        RemoveItems(new List<AlnoZa.Utils.DliItem> { diResultItem });
                        WriteTestLog(diResultItem, testResult, true);
                    }
                    catch (Exception exc)
                    {
                        AlnoZa.AppFx.DvsMain.Log.Debug("Exception adding URL. Rsn: " + exc.ToString());
                        WriteTestLog(diResultItem, testResult, false);
                    }
                }
                else
                {
                    WriteTestLog(diResultItem, testResult, true);
                }
            }

            // This check runs for every error that got past the id lookup.
            if (AreAllItemsFinished())
                OnAllDownloadsFinished();
        }
        /// <summary>
        /// Completion callback for playlist detection. error_msg carries metadata lines as well as
        /// error text, and playlist_content_utf8 carries the entry URLs, both split on the same
        /// separator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePlaylistCompleted(uint id, int error_code, string error_msg, string playlist_content_utf8)
        {
            PlaylistParser.OnCompletedEventHandler ohandler;
            if (InvokeRequired)
            {
                ohandler = HandlePlaylistCompleted;
                InvokeOnControl(this, ohandler, new object[] { id, error_code, error_msg, playlist_content_utf8 });
                return;
            }

            List<string> separators = new List<string>();
            separators.Add(StringTable.StringTable.GetString(11632));
            List<string> lines = new List<string>();
            // Empty pieces are dropped, so every line checked below has at least one character.
            if (!string.IsNullOrEmpty(error_msg))
                lines = new List<string>((IEnumerable<string>)SplitText(error_msg, ListToArray(separators), StringSplitOptions.RemoveEmptyEntries));

            string title = null;
            string user = null;
            string thumbnail_url = null;
            List<string> playlistUrls = new List<string>();

            AlnoZa.Utils.DliItem diItem;

            // The lookup result is checked through diItem, so a missing top item ends the callback
            // before anything is changed.
            TryGetTopItemById(id, out diItem);
            if (diItem == null)
                return;

            AlnoZa.Utils.DliItemInfo iteminfo = diItem.UserData as AlnoZa.Utils.DliItemInfo;
            // For subtype 1 with no playlist content, the item is removed and its original URL
            // queued again, and the rest of the handling is skipped.
            if (string.IsNullOrEmpty(playlist_content_utf8) && iteminfo.OriginalUrlSubtype == 1)
            {
                RemoveItem(diItem, false);
                AddUrlsToQueue(iteminfo.OriginalUrl, false, true, true, false, false);
                return;
            }

            // Only the leading lines that start with '$' are read as metadata. The first line
            // without it stops the scan, even if later lines would match.
            for (int i = 0; i < lines.Count; ++i)
            {
                if (GetCharAt(lines[i], 0) != '$')
                    break;

                if (lines[i].StartsWith(StringTable.StringTable.GetString(11638)))
                {
                    // The value is the text after the character at the marker's index; a marker
                    // found at index 6 gives the substring starting at index 7. When the marker is
                    // missing, the field keeps its previous value.
                    int nEndIdxTitle = IndexOfText(lines[i], StringTable.StringTable.GetString(11654));
                    if (nEndIdxTitle != -1)
                        // Item Title
                        title = (string)SubstringFrom(lines[i], nEndIdxTitle + 1);
                }
                else if (lines[i].StartsWith(StringTable.StringTable.GetString(11660)))
                {
                    int nEndIdxUser = IndexOfText(lines[i], StringTable.StringTable.GetString(11674));
                    if (nEndIdxUser != -1)
                        user = (string)SubstringFrom(lines[i], nEndIdxUser + 1);
                }
                else if (lines[i].StartsWith(StringTable.StringTable.GetString(11680)))
                {
                    int nEndIdxThumbnail = IndexOfText(lines[i], StringTable.StringTable.GetString(11696));
                    if (nEndIdxThumbnail != -1)
                        thumbnail_url = (string)SubstringFrom(lines[i], nEndIdxThumbnail + 1);

                    // A thumbnail that starts with one table string gets another table string
                    // prepended.
                    if (thumbnail_url != null && thumbnail_url.StartsWith(StringTable.StringTable.GetString(11702)))
                        thumbnail_url = StringTable.StringTable.GetString(11710) + thumbnail_url;
                }
            }

            // The title is replaced only when a non-empty one was found, but the thumbnail and
            // user are assigned even when they are still null.
            if (!string.IsNullOrEmpty(title))
                diItem.Title = title;
            diItem.ThumbnailUrl = thumbnail_url;
            diItem.User = user;

            // WaitOne(0) checks without blocking, so a pending exit stops the handler before the
            // view refresh and any state change.
            if (appExitRequestedEvent.WaitOne(0))
                return;

            RefreshItemView(diItem);

            if (!string.IsNullOrEmpty(playlist_content_utf8))
                playlistUrls = new List<string>((IEnumerable<string>)SplitText(playlist_content_utf8, ListToArray(separators), StringSplitOptions.RemoveEmptyEntries));

            // No entry URLs means detection failed. The component error code is mapped to the
            // internal code range before the message is looked up.
            if (playlistUrls.Count <= 0)
            {
                diItem.State = AlnoZa.Utils.DliItem.ItemState.Failed;
                iteminfo.LastError = VssErrCodes.ComponentErrorToInternalError((uint)error_code);
                if (string.IsNullOrEmpty(iteminfo.LastErrorMessage))
                {
                    string errMsg = (string)ResolveNativeValue(iteminfo.LastError);
                    if (string.IsNullOrEmpty(errMsg))
                        errMsg = (string)GetNoVideoToDownloadMessage();
                    iteminfo.LastErrorMessage = errMsg;
                }
                ForwardNativeCall(diItem, iteminfo.LastError, GetNoVideoToDownloadMessage());

                // Test logs, and with them the command-line removal, apply here only when the
                // EnableTestLogs preference reads exactly 1.
                if (GetProvider().@get(PreferenceKeys.EnableTestLogs.ToString(), 0) == 1)
                {
                    TestResult testResult = TestResult.DetectionFailed;

                    // Remove URL after processing (failed)
                    if (CommandLineHelper.RemoveUrlAfterProcessing)
                    {
                        try
                        {
                            RemoveItems(new List<AlnoZa.Utils.DliItem> { diItem });
                            WriteTestLog(diItem, testResult, true);
                        }
                        catch (Exception)
                        {
                            WriteTestLog(diItem, testResult, false);
                        }
                    }
                    else
                    {
                        WriteTestLog(diItem, testResult, true);
                    }
                }

                if (AreAllItemsFinished())
                    OnAllDownloadsFinished();
                return;
            }

            // From here the item becomes a ready playlist whose format caption includes the entry
            // count, and its current Thumbnail is passed along with the URLs.
            diItem.Kind = AlnoZa.Utils.DliItem.ItemKind.Playlist;
            diItem.Title = title;
            diItem.User = user;
            (diItem.UserData as AlnoZa.Utils.DliItemInfo).InfoDetectedSuccessfully = true;
            diItem.SelectedFormat = (string)FormatFourValues(StringTable.StringTable.GetString(11746), GetPlaylistCaption(), playlistUrls.Count, GetVideosCaption());
            ProcessPlaylistUrls(diItem, playlistUrls, diItem.Thumbnail);
            diItem.State = AlnoZa.Utils.DliItem.ItemState.Ready;
            UpdateItemStatus();
            UpdateEmptyState();

            getBannerParamsAndShowBannerInThread(3000);

            // Downloading starts when the AutoDownload preference is set, when URLs or a URL file
            // came from the command line with its auto-download flag, or when autoDownloadPending
            // is set.
            bool autoDownload = GetProvider().getBool(PreferenceKeys.AutoDownload.ToString())
                || ((!string.IsNullOrEmpty(CommandLineHelper.Urls) || !string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath)) && CommandLineHelper.AutoDownload)
                || autoDownloadPending;

            if (autoDownload)
            {
                // The output index is assigned before StartDownloads is called on the item.
                AssignOutputIndex(diItem);
                StartDownloads(diItem);
            }

            // With the dummy extender no size update is sent; otherwise the extender receives the
            // current estimated download size in MB.
            if (appExtender is AlnoZa.AppFxApi.DummyExtender)
                return;

            appExtender.DoAction(ACT.UpdateSize, this, EstimateDownloadSizeMb(), null, null);
        }


        /// <summary>
        /// Sends the text to the native parser and returns the URLs it found, trimmed and reordered
        /// by the prefix rules below. Empty input returns null, and any other input returns a list
        /// that may be empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<string> ParseUrlsFromText(string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName))
                return null;

            if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled) AlnoZa.AppFx.DvsMain.Log.Debug("Parse Urls from " + strFileName);

            string secondLineItemPrefix = StringTable.StringTable.GetString(11812);
            string indexOfString = secondLineItemPrefix + StringTable.StringTable.GetString(11854);
            int indexOf = strFileName.IndexOf(indexOfString);
            // When prefix plus suffix occurs with at most three characters after it, the input is
            // replaced. For example, length 40, match length 20 and index 18 give 40 - 20 - 18 =
            // 2, so SecondaryLabel is used.
            if (indexOf != -1 && strFileName.Length - indexOfString.Length - indexOf <= 3)
                strFileName = (string)DownloadHelpers.DownloadHelper.SecondaryLabel;
            string outerLink = "";

            // The StringBuilder is created with the same capacity that is passed to the native
            // call as the buffer size, 28000 characters.
            uint text_buf_size_chars = 28000U;

            // The wait cursor covers only the native call and is set back to the default right
            // after it.
            this.Cursor = Cursors.WaitCursor;

            StringBuilder extracted_urls = new StringBuilder((int)text_buf_size_chars);
            AlnoZa.Utils.dlhpr.parseUrlsFromText(strFileName, extracted_urls, text_buf_size_chars);
            outerLink = extracted_urls.ToString();
            // The buffer is emptied and its capacity released once its contents are copied into
            // outerLink.
            extracted_urls.Length = 0; extracted_urls.Capacity = 0;

            this.Cursor = Cursors.Default;
            List<string> urls = new List<string>();
            if (!string.IsNullOrEmpty(outerLink))
            {
                // Results are split on a single table string, and empty pieces are dropped.
                string[] splitTokens = new List<string> { StringTable.StringTable.GetString(11860) }.ToArray();
                urls = new List<string>(outerLink.Split(splitTokens, StringSplitOptions.RemoveEmptyEntries));
            }

            AlnoZa.AppFx.DvsMain.Log.Debug("EPFF:: strFileName.Length " + strFileName.Length.ToString());

            // The prefix is searched in the possibly replaced input, so after the SecondaryLabel
            // swap the rules below apply to that label.
            int prefixIndex = strFileName.IndexOf(secondLineItemPrefix);

            // When the prefix ends within three characters of the input's end, at most 10 URLs are
            // kept; 15 results become RemoveRange(10, 5), leaving 10.
            if (prefixIndex >= 0 && strFileName.Length <= prefixIndex + secondLineItemPrefix.Length + 3)
                if (urls.Count > 10)
                    // Hard coded limit: 10 items
                    urls.RemoveRange(10, urls.Count - 10);

            // When the prefix is present and the ParseDMPlaylists preference is off, only the
            // first URL is kept.
            if (prefixIndex >= 0 && !GetProvider().getBool(PreferenceKeys.ParseDMPlaylists.ToString()))
                if (urls.Count > 1)
                    // Hard coded limit: single playlist entry only
                    urls.RemoveRange(1, urls.Count - 1);

            // When the prefix is present, any list that still has more than one URL is returned in
            // reverse order.
            if (prefixIndex >= 0 && urls.Count > 1)
                urls.Reverse();

            return urls;
        }
    }
}
