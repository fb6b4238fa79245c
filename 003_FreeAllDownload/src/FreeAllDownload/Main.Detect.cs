using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using DownloadHelpers;
using VideoStreamSorting;

namespace FreeAllDownload
{
	/// <summary>What the program's self-test log records for an item.</summary>
	public enum TestResult
	{
		DetectionSuccess, DetectionFailed, DownloadSuccess, DownloadingSuccess, ItemSuccess, PlaylistSuccess,
		DownloadFailed, DownloadFailedNoStreams, PlaylistDownloadFailed
	}

	/// <summary>
	/// Main members that no partial declares, around detection and download: the helpers (one VideoDownloadHelper
	/// detects and downloads, the PlaylistParser reads playlists, the MediaConverter converts), the state they need,
	/// and the one-line helpers the partials call.
	/// </summary>
	public partial class Main : DvsMain
	{
		VideoDownloadHelper secondaryHelper;
		PlaylistParser playlistParser;
		MediaConverter mediaConverter;
		readonly IComparer<VssHelpers.StreamDef> streamDefComparer = new StreamDefComparer();
		List<DliItem> processingItems = new List<DliItem>();
		readonly object cachedState = new object(), setSystemProxyLocker = new object(), syncLock2 = new object();
		/// <summary>Set once the program is closing; callbacks that come after do nothing.</summary>
		readonly ManualResetEvent appExitRequestedEvent = new ManualResetEvent(false);
		int processedCount, nextFileIndex = 1;
		bool downloadsRunning, autoDownloadPending, cookieRetryPending, m_bShowOfferScreen, bAuthRequired;
		/// <summary>The playlist dialog, while it is open, and the "please wait" window, while a link is looked at.</summary>
		PlaylistForm playlistForm;
		AlnoZa.DialogForms.PleaseWaitForm pleaseWaitForm;

		/// <summary>The parser of playlist links, made on first use.</summary>
		PlaylistParser GetPlaylistDownloadHelper()
		{
			if (playlistParser == null)
			{
				playlistParser = new PlaylistParser();
				playlistParser.completedEventHandler = new PlaylistParser.OnCompletedEventHandler(HandlePlaylistCompleted);
			}
			return playlistParser;
		}

		/// <summary>The download helper's progress, speed and completion go to their handlers.</summary>
		void WireDownloadEvents(VideoDownloadHelper helper)
		{
			helper.progressEventHandler = new VideoDownloadHelper.OnProgressEventHandler(HandleDownloadProgress);
			helper.calcDownloadSpeedEventHandler = new VideoDownloadHelper.OnCalcDownloadSpeedEventHandler(HandleDownloadSpeed);
			helper.downloadCompletedEventHandler = new VideoDownloadHelper.OnCompletedEventHandler(HandleDownloadCompleted);
		}

		void InvokeOnControl(Control control, Delegate method, object[] args)
		{
			if (!control.IsDisposed && control.IsHandleCreated)
				control.BeginInvoke(method, args);
		}

		/// <summary>A control that is gone (its window closed) takes no updates. The action button is disabled while the
		/// rows it started download, so being disabled does not block it.</summary>
		bool IsControlBlocked(Control control) { return control.IsDisposed; }

		/// <summary>A playlist's progress from its videos'.</summary>
		float ComputeProgress(DliItem item, bool conversionNeeded) { return DownloadHelper.ComputeProgress(item, conversionNeeded); }

		void LoadThumbnail(DliItem item) { DownloadHelper.LoadThumbnail(item); }

		// The error texts and the status an error code gives an item.
		object ResolveNativeValue(uint code) { return DownloadHelper.GetErrorMessage(code); }

		void ForwardNativeCall(DliItem item, ulong code, object message) { DownloadHelper.ApplyErrorStatus(item, code, message); }

		bool IsSupportedUrlType(AlnoZa.dlhpr_extern.UrlType type) { return DownloadHelper.IsYouTubePlaylistUrl(type); }

		object GetUrlNotSupportedMessage() { return DownloadHelper.GetUrlNotSupportedMessage(); }

		object GetDownloadingErrorMessage() { return AlnoZa.YouTubeResources.Strings.DownloadingError; }

		object GetNoVideoToDownloadMessage() { return AlnoZa.YouTubeResources.Strings.NoVideoToDownload; }

		object GetNoValidUrlsMessage() { return Strings.GetString("NoValidUrls"); }

		string GetConfirmText() { return Strings.GetString("Confirm"); }

		object GetTooManyVideosMessage() { return Strings.GetString("TooManyVideos"); }

		object GetChooseVideosMessage() { return Strings.GetString("ChooseVideos"); }

		string GetUseCookiesMessage() { return Strings.GetString("UseCookies"); }

		string GetPlaylistCaption() { return Strings.GetString("Playlist"); }

		string GetVideosCaption() { return Strings.GetString("Videos"); }

		string GetNotEnoughSpaceText() { return Strings.GetString("NotEnoughSpace"); }

		string GetProgramName() { return Programs.GetHumanName(Id); }

		string GetShortSystemDownloadManagerName() { return Strings.GetString("ShortSystemDownloadManagerName"); }

		string GetSystemDownloadManagerName() { return Strings.GetString("SystemDownloadManagerName"); }

		/// <summary>An address the engine can take: it fits its 4000-character buffer.</summary>
		bool IsUrlShortEnough(string url) { return url.Length < 4000; }

		int GetItemCount(ComboBox combo) { return combo.Items.Count; }

		int GetStreamCount(List<VssHelpers.StreamDef> streams) { return streams.Count; }

		string getOutputFolder() { return GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()); }

		/// <summary>Main.CleanCode's PrepareItemFolder: the output folder is made when it is not there yet.</summary>
		void CheckFolder(string folder)
		{
			try { Directory.CreateDirectory(folder); }
			catch (Exception ex) { Log.Error("Output folder " + folder + ": " + ex.Message); }
		}

		string FormatFileSize(ulong size, bool approximately) { return DownloadHelper.FormatFileSize(size, approximately); }

		WebProxy GetWebProxy() { return null; }

		/// <summary>No proxy is set up here, so there is nothing to check.</summary>
		bool CheckProxy(bool silent) { return true; }

		void UpdateProxySettings() { }

		/// <summary>No proxy is set up here, so there are no proxy values to write.</summary>
		void WriteProxySettingsToRegistry() { }

		void getBannerParamsAndShowBannerInThread(int delay) { }

		/// <summary>Writes an item's result to the self-test log when test logs are on.</summary>
		void WriteTestLog(DliItem item, TestResult result, bool ok)
		{
			if (GetProvider().@get(PreferenceKeys.EnableTestLogs.ToString(), 0) == 1)
				Log.Info("TEST " + result + " " + ok + " " + item.Url);
		}

		/// <summary>Detailed log of an item, when the extra debug logs are on.</summary>
		internal static void WriteExtraDebugLogDBG(string message, DliItem item)
		{
			if (Log.IsDebugEnabled && item != null)
				Log.Debug(message + " [" + item.State + "] " + item.Url);
		}

		void WriteExtraDebugLog(DliItem item) { WriteExtraDebugLogDBG("", item); }

		/// <summary>Whether the item's output is not a finished download.</summary>
		bool IsIncomplete(DliItem item) { return item.State != DliItem.ItemState.Completed; }

		/// <summary>A row's state changed: its view and the status line follow.</summary>
		void UpdateItemStatus(DliItem item)
		{
			UpdateItemView(item);
			UpdateItemStatus();
		}

		void OnAccessDenied()
		{
			MessageBoxEx.Show(this, Strings.GetString("AccessDenied"), GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		/// <summary>Set when a check for a newer version has finished.</summary>
		readonly ManualResetEvent readySignal = new ManualResetEvent(false);

		void OnNewVersionAvailable()
		{
			updateLink.Visible = true;
			MessageBoxEx.Show(this, Strings.GetString("NewVersionAvailable"), GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/// <summary>Tells what went wrong with a failed row (its double-click and its "learn more").</summary>
		void HandleDownloadError(DliItem item)
		{
			DliItemInfo info = item.UserData as DliItemInfo;
			string message = info != null && !string.IsNullOrEmpty(info.LastErrorMessage) ? info.LastErrorMessage : item.Status;
			MessageBoxEx.Show(this, message, GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		void RefreshItem(DliItem item) { downloadView.Refresh(true); }

		void RefreshItemView(DliItem item) { downloadView.Refresh(true); }

		void UpdateItemView(DliItem item) { downloadView.Refresh(true); }

		/// <summary>A downloaded item goes to the history list kept by the store.</summary>
		void OnItemCompleted(DliItem item) { (item.UserData as DliItemInfo).DownloadDate = DateTime.Now; }

		/// <summary>Every row has ended (downloaded, cancelled or failed).</summary>
		void OnAllDownloadsFinished()
		{
			downloadsRunning = false;
			SysUtils.ActivateSystemSleep();
			// After the download's own step has ended: OK in the warning ends the program.
			BeginInvoke(new MethodInvoker(ShowShutdownWarning));
		}

		void SetTimerEnabled(System.Windows.Forms.Timer timer, bool show) { timer.Enabled = show; }

		DateTime GetCurrentTime() { return DateTime.Now; }

		void SetLastItem(DownloadListStorage.DownloadListStore queue, DliItem item) { queue.SetCurrentItem(item); }

		object GetLastItem(DownloadListStorage.DownloadListStore queue) { return queue.GetCurrentItem(); }

		void ExitApplication() { Close(); }

		void CloseForm(Form form) { form.Close(); }

		/// <summary>Where downloads go when the chosen folder's drive can't be read.</summary>
		string defaultOutputFolder { get { return FileUtils.GetMyVideoFolderPath(); } }

		string lastClipboardText;

		string GetClipboardText() { return Clipboard.GetText(); }

		/// <summary>The pasted text is kept, so the clipboard watcher doesn't offer it again.</summary>
		void RememberClipboardText(string text) { lastClipboardText = text; }

		/// <summary>The progress shown on the task bar button; there is none here, so it is only kept.</summary>
		void changeProgressState(UIProgressState state) { progressState = state; }
		UIProgressState progressState;

		// One-line helpers of the obfuscated partials.
		object GetPathRoot(string path) { return Path.GetPathRoot(path); }
		string FormatWithTwoValues(object format, object a, object b) { return string.Format((string)format, a, b); }
		bool IsNullOrEmptyText(string text) { return string.IsNullOrEmpty(text); }
		bool IsEqualText(string a, string b) { return a == b; }
		bool IsNotEqualText(string a, string b) { return a != b; }
		int GetTextLength(string text) { return text.Length; }
		int IndexOfText(string text, string value) { return text.IndexOf(value); }
		int LastIndexOfChar(string text, char c) { return text.LastIndexOf(c); }
		char GetCharAt(string text, int i) { return text[i]; }
		object SubstringRange(string text, int start, int length) { return text.Substring(start, length); }
		object SubstringFrom(string text, int start) { return text.Substring(start); }
		object ReplaceText(object text, object a, object b) { return ((string)text).Replace((string)a, (string)b); }
		object TrimText(string text) { return text.Trim(); }
		object SplitText(string text, string[] separators, StringSplitOptions options) { return text.Split(separators, options); }
		string[] ListToArray(List<string> list) { return list.ToArray(); }
		object ConcatText(object a, object b) { return string.Concat(a, b); }
		object ConcatObjects(object[] values) { return string.Concat(values); }
		object FormatValue(string format, object value) { return string.Format(format, value); }
		object FormatTemplate(string format, object value) { return string.Format(format, value); }
		object FormatWithArray(string format, object[] values) { return string.Format(format, values); }
		object FormatFourValues(string format, object a, object b, object c) { return string.Format(format, a, b, c); }
		void SetBuilderLength(StringBuilder builder, int length) { builder.Length = length; }
		void SetBuilderCapacity(StringBuilder builder, int capacity) { builder.Capacity = capacity; }
		int GetMinimum(int a, int b) { return Math.Min(a, b); }
		int GetListCount(IList<string> list) { return list.Count; }
		object GetItemsEnumerator(IEnumerable items) { return items.GetEnumerator(); }
		bool MoveToNextItem(IEnumerator e) { return e.MoveNext(); }
		object GetCurrentItem(IEnumerator e) { return e.Current; }
		void DisposeObject(IDisposable d) { d.Dispose(); }
		void EnterLock(object o) { Monitor.Enter(o); }
		void ExitLock(object o) { Monitor.Exit(o); }
		void SleepThread(int ms) { Thread.Sleep(ms); }
		void CollectGarbage() { GC.Collect(); }
		void SetControlCursor(Control control, Cursor cursor) { control.Cursor = cursor; }
		Cursor GetWaitCursor() { return Cursors.WaitCursor; }
		Cursor GetDefaultCursor() { return Cursors.Default; }
		object GetExceptionMessage(Exception ex) { return ex.Message; }
		DialogResult ShowMessage(object text) { return MessageBoxEx.Show(this, (string)text, GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1); }
		DialogResult ShowMessageWithCaption(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBoxEx.Show(this, (string)text, (string)caption, buttons, icon, MessageBoxDefaultButton.Button1); }
	}
}
