/*
 * Runs a queue of media items on one background thread. Each item, or each selected video of a
 * playlist item, is first detected through the dlhpr calls, which yield stream definitions. Unless
 * its mode only detects, the item is then downloaded and, depending on its format, joined with a
 * separate audio stream or converted to audio. AddTask, RemoveTask, PauseItem and ResumeItem
 * change the queue under m_Lock and restart the worker through Start; Stop only raises the stop
 * flag and signals m_MRE so that running steps leave early. Progress, speed, errors and completion
 * reach the caller through the public delegate fields, and the shared state field carries each
 * step's outcome into the next.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using AlnoZa;
using AlnoZa.Utils;
using System.Text;
using System.IO;
using AlnoZa.VideoUtils;

namespace FreeAllDownload
{
    public class VideoDownloadHelper
    {
        /// <summary>
        /// Outcome of the latest step, set by detection and by the polling loop and read to decide
        /// whether the next step runs and whether completion is reported; DownloadVideoSuccessful
        /// also means the audio step comes next.
        /// </summary>
        public enum State
        {
            Initialization,
            DetectionFailed,
            DetectionSucceeded,
            DownloadVideoFailed,
            DownloadVideoSuccessful,
            DownloadAudioFailed,
            DownloadAudioSucceeded,
            ConversionFailed,
            ConversionSucceeded
        }

        /// <summary>
        /// How a dequeued item is handled: Detect and ReDetect stop after detection, Download goes
        /// on to downloading, and ReDownloadOnlyFailed also runs failed playlist videos that are
        /// unchecked.
        /// </summary>
        public enum Mode
        {
            Detect,
            Download,
            ReDownloadOnlyFailed,
            /// <summary>
            /// ReDetect registers a new dlhpr job and repeats detection even when the item's
            /// streams are already known.
            /// </summary>
            ReDetect
        }

        /// <summary>
        /// Written by the worker thread and not reset when a new item is dequeued, so each step
        /// reads what the step before it left.
        /// </summary>
        public State state;
        /// <summary>
        /// Replaced in GetTask by the mode the dequeued item was added with.
        /// </summary>
        public Mode mode { get; set; }

        /// <summary>
        /// Character capacity of the shared sGUID buffer, also passed to getMediaUrlInfo_raw as its
        /// length.
        /// </summary>
        private const int GUID_LENGTH = 16000;
        /// <summary>
        /// Capacity of the title buffer, passed to addJob_raw as its length.
        /// </summary>
        private const int MEDIA_INFO_SIZE = 4000;
        /// <summary>
        /// Source of the output folder, subtitle, skip, overwrite, proxy and connection
        /// preferences.
        /// </summary>
        private PropsProvider propsProvider;
        /// <summary>
        /// Extension handed to BuildOutputFileName for both output names.
        /// </summary>
        private string fileExtension;
        /// <summary>
        /// The single worker; Start makes a new one only when none is alive.
        /// </summary>
        private Thread downloadThread;
        /// <summary>
        /// Set by Stop and pauseItemThread and cleared by Start; the worker checks it between
        /// steps, and most event raises are skipped while it is set.
        /// </summary>
        private bool stop;
        /// <summary>
        /// Index of the running video in the playlist's SubItems; CurSubId turns it into an id.
        /// </summary>
        private uint curItemIndex;
        /// <summary>
        /// First argument of every event; taken from the item when it is dequeued and replaced by
        /// the new video id when AddJobByIndex registers an item outside a playlist.
        /// </summary>
        private ulong curTaskID;
        /// <summary>
        /// Item being run; for a playlist this is the playlist itself, whose IndexToAddToFileName
        /// goes into its videos' file names.
        /// </summary>
        private DliItem curTask;
        private ILogWriter log;
        /// <summary>
        /// Static, so every instance shares it; DetectItem locks it while filling it, and
        /// timerCallback shrinks it and sets it to null so that GetGUID makes a new one.
        /// </summary>
        private static StringBuilder sGUID = new StringBuilder(GUID_LENGTH);
        /// <summary>
        /// Static buffer cleared and handed to addJob_raw for the title.
        /// </summary>
        private static StringBuilder sTitle = new StringBuilder(MEDIA_INFO_SIZE);
        /// <summary>
        /// Set in DownloadItem when the chosen stream has video without audio; ResumeDownloading
        /// reads it to decide whether the audio download and join still follow.
        /// </summary>
        private bool m_bHasVideoStreamOnly;
        /// <summary>
        /// Starts true, is cleared when downloadItemsThread begins, and is set again when the queue
        /// ends or is emptied.
        /// </summary>
        private bool isFinished;
        /// <summary>
        /// When false, a finished audio-format download is passed through ConvertAudio.
        /// </summary>
        private bool isConversionNeeded;
        /// <summary>
        /// Per-instance stop signal: reset by Start, set by Stop, and waited on in DetectItem so
        /// that a stop ends the wait for the detection gate.
        /// </summary>
        private ManualResetEvent m_MRE;
        /// <summary>
        /// Static gate shared by all instances and initially signalled; DetectItem resets it while
        /// detecting and sets it again before each return that follows, so only one detection runs
        /// at a time.
        /// </summary>
        private static ManualResetEvent sFlvProccessingMRE = new ManualResetEvent(true);

        /// <summary>
        /// Taken from the front by GetTask and edited only under m_Lock.
        /// </summary>
        private List<DliItem> items;    //Videos in the list
        /// <summary>
        /// Guards items, taskModes and curTask against changes made from caller threads while
        /// GetTask reads them.
        /// </summary>
        private object m_Lock;
        /// <summary>
        /// One-shot timer that releases sGUID; created disabled, armed for 30 seconds when a
        /// detection reaches its end, and disabled when the next detection starts or the helper
        /// closes.
        /// </summary>
        private System.Threading.Timer m_timer;
        /// <summary>The mode each queued item was added with; the running item's is in mode.</summary>
        private Dictionary<DliItem, Mode> taskModes = new Dictionary<DliItem, Mode>();
        // The events name the item by its id and the sub-item (a playlist's video) by its id, 0 for none.
        public delegate void OnProgressEventHandler(ulong taskID, ulong subID, object progress);
        /// <summary>
        /// Speed is the growth of the job's size per second between two polls, as computed in
        /// progressEventCaller.
        /// </summary>
        public delegate void OnCalcDownloadSpeedEventHandler(ulong taskID, ulong subID, double speed);
        public delegate void OnCompletedEventHandler(ulong taskID, ulong subID);
        /// <summary>
        /// The error is a dlhpr code, a code mapped by VssErrCodes, or 100, 101 or 103 from
        /// DetectItem.
        /// </summary>
        public delegate void OnErrorEventHandler(ulong taskID, ulong subID, int error);
        /// <summary>
        /// The data is a new DliItem holding the detected title, duration, user and thumbnail, and
        /// sharing the task's info object.
        /// </summary>
        public delegate void OnDetectCompletedEventHandler(ulong taskID, ulong subID, object data);
        /// <summary>
        /// Raised with the playlist's id after its videos have run, unless stopped.
        /// </summary>
        public delegate void OnPlaylistCompletedEventHandler(ulong taskID);
        /// <summary>
        /// Raised when the queue empties without a stop, and only outside the detect modes.
        /// </summary>
        public delegate void OnFullCompleteEventHandler();
        public OnErrorEventHandler errorEventHandler;
        public OnProgressEventHandler progressEventHandler;
        public OnCalcDownloadSpeedEventHandler calcDownloadSpeedEventHandler;
        public OnCompletedEventHandler downloadCompletedEventHandler;
        public OnDetectCompletedEventHandler detectCompletedEventHandler;
        public OnPlaylistCompletedEventHandler playlistDetectCompletedEventHandler;
        public OnFullCompleteEventHandler fullCompleteEventHandler;

        /// <summary>
        /// Starts idle: empty queue, stop cleared, Download mode, timer disabled and isFinished
        /// true; the caller assigns the handlers afterwards.
        /// </summary>
        public VideoDownloadHelper(PropsProvider provider, string sExtention, ILogWriter log, bool bIsConversionNeeded = false)
        {
            isFinished = true;
            propsProvider = provider;
            fileExtension = sExtention;
            this.log = log;
            progressEventHandler = null;
            downloadCompletedEventHandler = null;
            items = new List<DliItem>();
            m_MRE = new ManualResetEvent(false);
            m_Lock = new Object();
            m_timer = new System.Threading.Timer(timerCallback, null, Timeout.Infinite, Timeout.Infinite);
            state = State.Initialization;
            mode = Mode.Download;
            isConversionNeeded = bIsConversionNeeded;
            stop = false;
        }

        /// <summary>
        /// Records the mode and appends the item when position is below 0, or inserts it at that
        /// index. Start then does nothing if a worker is alive, since that worker reaches the item
        /// through the queue. A repeated item gets a second queue entry but shares one recorded
        /// mode.
        /// </summary>
        public void AddTask(DliItem data, Mode taskMode, int position = -1)
        {
            lock (m_Lock)
            {
                taskModes[data] = taskMode;
                if (position < 0)
                    items.Add(data);
                else
                    items.Insert(position, data);
                Start();
            }
        }

        /// <summary>
        /// Runs on its own thread after RemoveTask: if the removal stopped the worker, it waits in
        /// 100 ms steps for that thread to end, then restarts the worker for the remaining items or
        /// marks the helper finished. The item argument is only checked for null.
        /// </summary>
        private void startDownloadingThread(object itemObject)
        {
            DliItem task = itemObject as DliItem;
            if (task == null)
                return;

            if (stop && downloadThread != null)
            {
                while (downloadThread.IsAlive)
                    Thread.Sleep(100);
            }

            if (items.Count > 0)
                Start();
            else
                isFinished = true;
        }

        /// <summary>Takes the item out of the queue; a running one stops and its engine job goes unless keepJob.</summary>
        public void RemoveTask(DliItem it, bool keepJob = false)
        {
            // The thread is made before the lock is taken and started after it is released, so its
            // waiting happens outside the lock.
            Thread t = new Thread(new ParameterizedThreadStart(startDownloadingThread));

            lock (m_Lock)
            {
                // Only the running item needs the worker stopped; a queued one is simply taken out
                // of the list.
                if (curTask == it)
                {
                    Stop();
                    DliItemInfo info = it.UserData as DliItemInfo;
                    // With keepJob the dlhpr job under info.Id stays registered.
                    if (!keepJob)
                        dlhpr.dlhpr_removeJob(info.Id);
                    curTask = null;
                }
                items.Remove(it);
                taskModes.Remove(it);
            }
            t.Start(it);
        }

        /// <summary>
        /// Stops the worker without waiting for it, removes the dlhpr job of every queued item with
        /// an Id above 0, and empties the queue and the mode table. The running item has already
        /// left items in GetTask, so its job is not removed here.
        /// </summary>
        public void RemoveAllTasks()
        {
            lock (m_Lock)
            {
                Stop();
                foreach (DliItem it in items)
                {
                    DliItemInfo info = it.UserData as DliItemInfo;
                    if (info.Id > 0)
                        dlhpr.dlhpr_removeJob(info.Id);
                    curTask = null;
                }
                curTask = null;
                items.Clear();
                taskModes.Clear();
            }
            isFinished = true;
        }

        /// <summary>Ends the helper's work at exit: the queue is emptied and the running item stopped.</summary>
        public void Close()
        {
            RemoveAllTasks();
            // Disabling the timer keeps the buffer release from firing after closing.
            m_timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public bool IsFinished
        {
            get { return isFinished; }
        }

        /// <summary>
        /// Returns false and leaves the stop flag unchanged when a worker is alive; otherwise
        /// clears stop and resets m_MRE before the new thread reads them.
        /// </summary>
        public bool Start()
        {
            if (downloadThread != null && downloadThread.IsAlive)
                return false;

            stop = false;
            m_MRE.Reset();
            downloadThread = new Thread(new ThreadStart(downloadItemsThread));
            downloadThread.Start();
            return true;
        }

        /// <summary>
        /// Raises the stop flag, then aborts the worker if it is still alive; returns true either
        /// way.
        /// </summary>
        public bool StopImmediatly()
        {
            Stop();
            if (downloadThread != null && downloadThread.IsAlive)
                downloadThread.Abort();

            return true;
        }

        /// <summary>
        /// Does not wait: the worker sees the flag at its next check, and m_MRE wakes a DetectItem
        /// waiting for the gate. Always returns true.
        /// </summary>
        public bool Stop()
        {
            stop = true;
            m_MRE.Set();
            log.Debug("IsStopped:" + stop);
            return true;
        }

        /// <summary>
        /// Runs on its own thread after a successful pause: it stops the worker, waits in 100 ms
        /// steps for it to end, then removes the paused item and restarts the worker if anything is
        /// left.
        /// </summary>
        private void pauseItemThread(object itemObject)
        {
            DliItem item = itemObject as DliItem;
            if (item == null)
                return;

            stop = true;
            m_MRE.Set();

            while (downloadThread.IsAlive)
                Thread.Sleep(100);

            lock (m_Lock)
            {
                items.Remove(item);
                if (items.Count > 0)
                    Start();
            }
        }

        /// <summary>
        /// Picks the audio job when one exists, since that step follows the video, else the video
        /// job; with neither, returns -1 without calling dlhpr. On a 0 result the worker is stopped
        /// from a separate thread; any other result is only logged and returned.
        /// </summary>
        public int PauseItem(DliItem it)
        {
            int iRet = 0;
            uint jobId = 0;
            if ((it.UserData as DliItemInfo).DownloadAudioId > 0)
                jobId = (it.UserData as DliItemInfo).DownloadAudioId;
            else if ((it.UserData as DliItemInfo).DownloadVideoId > 0)
                jobId = (it.UserData as DliItemInfo).DownloadVideoId;
            if (jobId > 0)
                iRet = dlhpr.pauseDownload(jobId);
            else
                iRet = -1;
            if (iRet == 0)
            {
                Thread t = new Thread(new ParameterizedThreadStart(pauseItemThread));
                t.Start(it);
            }
            else
                log.Debug("PauseItem " + jobId + " with " + iRet);
            return iRet;
        }

        /// <summary>
        /// Puts the item at the front of the queue in Download mode; after detection, ProcessItem
        /// sees its Progress above 0 and resumes the existing job instead of starting a new one.
        /// Always returns 0.
        /// </summary>
        public int ResumeItem(DliItem it)
        {
            int iRet = 0;
            AddTask(it, Mode.Download, 0);
            return iRet;
        }

        /// <summary>
        /// Returns the shared buffer, making it again at full capacity when timerCallback has
        /// released it.
        /// </summary>
        private StringBuilder GetGUID()
        {
            // The buffer is made again only after the timer has released it.
            if (sGUID == null)
                sGUID = new StringBuilder(GUID_LENGTH);
            return sGUID;
        }

        /// <summary>
        /// Fires once, 30 seconds after a detection finished: it empties and shrinks the buffer,
        /// drops the static reference and forces a collection. It does nothing when the buffer is
        /// already null.
        /// </summary>
        private void timerCallback(Object source)
        {
            if (sGUID == null)
                return;

            lock (sGUID)
            {
                sGUID.Length = 0;
                sGUID.Capacity = 1;
                sGUID = null;
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Takes the front item out of the queue and switches mode to the one it was added with; an
        /// item without a recorded mode keeps the current mode. Returns null on an empty queue.
        /// </summary>
        private DliItem GetTask()
        {
            DliItem it;
            lock (m_Lock)
            {
                if (items.Count > 0)
                {
                    it = items[0];
                    items.Remove(it);
                    Mode taskMode;
                    if (taskModes.TryGetValue(it, out taskMode))
                        mode = taskMode;
                    taskModes.Remove(it);
                }
                else
                {
                    it = null;
                }
            }
            return it;
        }

        /// <summary>
        /// Registers the item's URL with dlhpr, which fills urlType, the ids and the title buffer.
        /// A nonzero error is only logged, and the ids that came back are stored anyway. The video
        /// id becomes the item's Id and the return value, and for an item outside a playlist also
        /// the event id.
        /// </summary>
        private int AddJobByIndex(DliItem it)
        {
            DliItemInfo info;
            int error;
            int urlType = 0;
            uint audioId = 0, videoId;

            info = it.UserData as DliItemInfo;
            if (log != null)
                log.Debug("Added job with url:" + it.Url);
            videoId = 0;
            sTitle.Length = 0;
            error = dlhpr.addJob_raw(it.Url, sTitle, MEDIA_INFO_SIZE, ref urlType, ref audioId, ref videoId);
            if (error != 0)
            {
                log.Error("Error in AddJobByIndex: " + error);
            }
            info.UrlType = urlType;
            info.Id = videoId;
            if (!info.BelongsToPlaylist)
            {
                curTaskID = videoId;
            }
            return (int)videoId;
        }

        /// <summary>
        /// Worker loop that dequeues items until the queue is empty or stop is set. A single item
        /// goes straight to ProcessItem; a playlist runs its selected videos in order, then raises
        /// the playlist event. isFinished is set at the end whatever the cause.
        /// </summary>
        private void downloadItemsThread()
        {
            isFinished = false;

            while (items.Count > 0)
            {
                if (stop)
                {
                    log.Debug("Completed downloading playlist");
                    break;
                }

                curTask = GetTask();
                // Another thread may have emptied the queue since its count was read.
                if (curTask == null)
                    continue;
                // Events for this item and its videos carry this id; curItemIndex restarts at the
                // first video.
                curTaskID = (curTask.UserData as DliItemInfo).Id;
                curItemIndex = 0;

                if (!curTask.IsMultiItem)
                {
                    ProcessItem(curTask);
                    continue;
                }

                DliItemInfo curData = curTask.UserData as DliItemInfo;
                // A playlist whose CheckedSubItems is null runs none of its videos but still
                // raises the playlist event.
                if (curData != null && curData.CheckedSubItems != null)
                {
                    curData.StartDownloadTime = DateTime.Now;
                    foreach (DliItem it in curData.SubItems)
                    {
                        // A stop in the middle of a playlist ends the loop below, which sets
                        // isFinished and clears curTask.
                        if (stop)
                            break;
                        // In ReDownloadOnlyFailed mode, failed sub-items run even if they are
                        // unchecked.
                        if (it.Checked || (it.State == DliItem.ItemState.Failed && mode == Mode.ReDownloadOnlyFailed))
                        {
                            // IndexOf finds the first equal entry, and CurSubId reports that
                            // entry's id.
                            curItemIndex = (uint)curData.SubItems.IndexOf(it);
                            ProcessItem(it);
                        }
                    }
                }

                // Reached only by playlists, since single items continue above.
                if (!stop && playlistDetectCompletedEventHandler != null)
                    playlistDetectCompletedEventHandler(curTaskID);
            }

            isFinished = true;
            // A stopped run, or one whose last item left mode in a detect mode, raises no
            // full-complete event.
            if (!stop && !IsDetectMode())
            {
                if (fullCompleteEventHandler != null)
                    fullCompleteEventHandler();
            }
            curTask = null;
        }

        /// <summary>The id of the playlist video being processed; 0 for a single item.</summary>
        private ulong CurSubId()
        {
            DliItem task = curTask;
            DliItemInfo data = task == null ? null : task.UserData as DliItemInfo;
            // Returns 0 instead of failing when there is no current task, it is not a playlist, or
            // the index is past the end.
            if (data == null || !task.IsMultiItem || data.SubItems == null || curItemIndex >= data.SubItems.Count)
                return 0;
            return (data.SubItems[(int)curItemIndex].UserData as DliItemInfo).Id;
        }

        private bool IsDetectMode()
        {
            return mode == Mode.Detect || mode == Mode.ReDetect;
        }

        /// <summary>
        /// Completed items are skipped. After detection, the detect modes stop here, and so does
        /// any state other than DetectionSucceeded. Otherwise a task with Progress above 0 is
        /// resumed from its job, and any other task is downloaded from the start.
        /// </summary>
        private void ProcessItem(DliItem task)
        {
            if (task.State == DliItem.ItemState.Completed || stop)
                return;

            log.Debug("Detecting item");
            DetectItem(task);

            if (IsDetectMode() || state != State.DetectionSucceeded)
            {
                if (state != State.DetectionSucceeded)
                    log.Debug("Detection failed for url: " + task.Url);
                return;
            }

            if (task.Progress > 0f)
                ResumeDownloading(task);
            else
                DownloadItem(task);
        }

        /// <summary>
        /// The handler is skipped while stopping, but state becomes DetectionFailed in every case,
        /// which ProcessItem reads as a failed detection.
        /// </summary>
        private void RaiseErrorEvent(int iCode)
        {
            if (errorEventHandler != null)
            {
                if (!stop)
                    errorEventHandler(curTaskID, CurSubId(), iCode);
            }
            state = State.DetectionFailed;
        }

        /// <summary>
        /// Waits for a stop or the detection gate, then fills sGUID with media info for the item's
        /// job, parses it into stream definitions and upload data on the item's info, and reports
        /// the result. Every failure after the wait goes through RaiseErrorEvent.
        /// </summary>
        private void DetectItem(DliItem task)
        {
            WaitHandle[] events = new WaitHandle[2];
            events[0] = m_MRE;
            events[1] = sFlvProccessingMRE;
            // Index 0 is m_MRE, so a stop returns without taking the gate and without changing
            // state.
            if (WaitHandle.WaitAny(events) == 0)
                return;

            sFlvProccessingMRE.Reset();
            log.Debug("Item detection");

            DliItemInfo info = task.UserData as DliItemInfo;
            // Streams already known from an earlier detection are reused unless the mode is
            // ReDetect.
            if (mode != Mode.ReDetect && info.ItemsReadyToDownload)
            {
                state = State.DetectionSucceeded;
                sFlvProccessingMRE.Set();
                log.Debug("Item detection finished");
                return;
            }

            // An item with no job yet, or any item in ReDetect mode, is registered first so that
            // info.Id names a job.
            if ((info != null && info.Id == 0) || mode == Mode.ReDetect)
                AddJobByIndex(task);
            // Disables a pending release so the buffer is not dropped while it is filled and read
            // below.
            m_timer.Change(-1, -1);

            // Locking the shared buffer keeps timerCallback from clearing it during the call.
            lock (GetGUID())
            {
                DliItem item = new DliItem(task.Url);
                string sMsg = "jsonp(";
                try
                {
                    log.Debug("Trying to get media info");
                    Main.WriteExtraDebugLogDBG("Calling getMediaUrlInfo_raw", task);
                    int ret = dlhpr.getMediaUrlInfo_raw(info.Id, GetGUID(), GUID_LENGTH);
                    Main.WriteExtraDebugLogDBG("", task);
                    log.Debug("getMediaUrlInfo_raw returned");
                    // LastError is stored before the result is checked, so it holds the mapped
                    // code on success too.
                    info.LastError = VssErrCodes.ComponentErrorToInternalError((uint)ret);
                    if (ret != 0)
                    {
                        log.Error("Error in getMediaInfo: " + ret);
                        // An error reply such as jsonp("Not found") carries a message: leading
                        // characters of jsonp( and trailing characters of jsonp) are trimmed, then
                        // the quotes, leaving Not found, which is then converted from UTF-8.
                        if (GetGUID().ToString().Contains(sMsg))
                        {
                            string content = GetGUID().ToString().TrimStart(sMsg.ToCharArray()).TrimEnd("jsonp)".ToCharArray());
                            content = content.TrimStart('"').TrimEnd('"');
                            info.LastErrorMessage = Functions.Utf8ToUnicode(content);
                        }
                        RaiseErrorEvent((int)info.LastError);
                        sFlvProccessingMRE.Set();
                        return;
                    }
                }
                catch (Exception exc)
                {
                    log.Error("getMdkUrl() raised exception: " + exc.ToString());
                    // Code 100 marks an exception from the media info call.
                    RaiseErrorEvent(100);
                    sFlvProccessingMRE.Set();
                    return;
                }

                uint ccBufferLength = 4096;
                StringBuilder sb = new StringBuilder((int)ccBufferLength);
                // Subtitle URLs arrive as one '$'-separated string, so a$b$ gives two entries and
                // empty pieces are dropped; a nonzero result leaves CcUrls as it was.
                if (propsProvider.getBool(Main.PreferenceKeys.DownloadSubtitles.ToString()))
                {
                    int ret = dlhpr.getCcUrls(info.Id, sb, ccBufferLength);
                    if (ret == 0) info.CcUrls = sb.ToString().Split("$".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                }

                try
                {
                    Main.WriteExtraDebugLogDBG("Shouldn't this still appear only in the debug log?", task);
                    // The job is removed once its media info is read; downloads later run as new
                    // jobs started by dlhpr.download. A failure here is only logged.
                    dlhpr.dlhpr_removeJob(info.Id);
                    Main.WriteExtraDebugLogDBG("", task);
                }
                catch (Exception exc)
                {
                    log.Error("dlhpr_RemoveJob() raised exception: " + exc.ToString());
                }

                // A jsonp reply after a successful call is still treated as an error, with code
                // 101 and its message stored without UTF-8 conversion.
                if (GetGUID().ToString().Contains(sMsg))
                {
                    string content = GetGUID().ToString().TrimStart(sMsg.ToCharArray()).TrimEnd("jsonp)".ToCharArray());
                    content = content.TrimStart('"').TrimEnd('"');
                    info.LastErrorMessage = content;
                    RaiseErrorEvent(101);
                    sFlvProccessingMRE.Set();
                    return;
                }

                string sMDK = GetGUID().ToString();
                // Props without a reader receive the fields parsed from the reply.
                PropsProvider vssProps = new PropsProvider((IPropsReader)null);
                VideoInfoDeserializer infoDeserializer = new VideoInfoDeserializer(vssProps);
                uint err = infoDeserializer.parse(sMDK);
                if (err != 0)
                {
                    log.Error("Cannot to parse media info: " + err.ToString() + " last error: " + infoDeserializer.getLastError());
                    RaiseErrorEvent(103);
                    sFlvProccessingMRE.Set();
                    return;
                }

                int iCount = 0;
                string sThumbImg = "", sTitle = "", sUser = "";
                string sCookies = "";
                string sLastUploadDate = "";

                // Each field keeps its default when its key is missing.
                if (vssProps.ContainsKey("duration_pn")) iCount = vssProps.Get<int>("duration_pn", 0);
                if (vssProps.ContainsKey("thumbnailImg_pn")) sThumbImg = vssProps.Get<string>("thumbnailImg_pn", "");
                if (vssProps.ContainsKey("title_pn")) sTitle = vssProps.Get<string>("title_pn", "");
                if (vssProps.ContainsKey("cookies_pn")) sCookies = vssProps.Get<string>("cookies_pn", "");
                if (vssProps.ContainsKey("user_pn")) sUser = vssProps.Get<string>("user_pn", "");
                if (vssProps.ContainsKey("achievedTime_pn")) sLastUploadDate = vssProps.Get<string>("achievedTime_pn", "");

                DateTime dtLastUploadDate;
                // A date that does not parse is kept as text in UploadDateStr, with the year and
                // month characters removed and the day characters turned into spaces.
                if (DownloadHelpers.DownloadHelper.TryParseDate(sLastUploadDate, out dtLastUploadDate))
                {
                    info.UploadDate = dtLastUploadDate;
                }
                else
                {
                    sLastUploadDate = sLastUploadDate.Replace("年", "");
                    sLastUploadDate = sLastUploadDate.Replace("月", "");
                    sLastUploadDate = sLastUploadDate.Replace("日", " ");
                    sLastUploadDate = sLastUploadDate.Replace("天", " ");
                    info.UploadDateStr = sLastUploadDate;
                }

                info.Cookies = sCookies;

                info.StreamDefs = infoDeserializer.m_vStreams;
                if (infoDeserializer.m_vStreams.Count == 0)
                {
                    log.Error("No single strean url was parsed!");
                    RaiseErrorEvent(103);
                    sFlvProccessingMRE.Set();
                    return;
                }
                info.FullDownloadMode = true;
                ulong cnt = 1;
                // Stream ids are renumbered 1, 2, 3 and so on in list order; SelectedItemFileId is
                // looked up against these ids.
                foreach (VssHelpers.StreamDef strs in info.StreamDefs) strs.Id = cnt++; //set id manually

                // The event receives a new item built from the task's URL with the detected title,
                // duration, user and thumbnail; the task object is not given these fields here.
                item.Title = sTitle;
                item.Duration = iCount;
                item.User = sUser;
                item.ThumbnailUrl = sThumbImg;
                item.UserData = info;
                info.ItemsReadyToDownload = true;

                // The thumbnail is fetched without waiting, and only when the task has none.
                if (!stop && task.Thumbnail == null)
                    item.LoadThumbnailAsync();

                if (detectCompletedEventHandler != null && !stop)
                    detectCompletedEventHandler(curTaskID, CurSubId(), item);
            }

            m_timer.Change(30000, -1);
            state = State.DetectionSucceeded;
            sFlvProccessingMRE.Set();
            log.Debug("Item detection finished");
        }

        /// <summary>
        /// Resumes the later step's job: audio when it exists, else video. A positive result is
        /// retried for up to 8 calls in all, while 0 or a negative result ends the loop at once. A
        /// failure goes to the error handler unless stopping; on success the job is polled until it
        /// ends.
        /// </summary>
        private void ResumeDownloading(DliItem task)
        {
            DliItemInfo info = task.UserData as DliItemInfo;
            int iRet = 0;
            int retries = 7;
            uint jobId;

            do
            {
                if (info.DownloadAudioId > 0)
                    jobId = info.DownloadAudioId;
                else
                    jobId = info.DownloadVideoId;
                iRet = dlhpr.resumeDownload(jobId);
            }
            while (iRet > 0 && retries-- > 0);

            if (iRet != 0)
            {
                log.Debug("ResumeItem " + jobId + " with " + iRet);
                if (!stop && errorEventHandler != null)
                    errorEventHandler(curTaskID, CurSubId(), iRet);
                return;
            }

            info.StartDownloadTime = DateTime.Now;
            log.Debug("Download resumed");
            progressEventCaller(task);

            // When only the video job existed, the remaining steps run as in DownloadItem: audio
            // conversion for an audio-format stream, then the audio download and join for a
            // video-only stream. A resumed audio job has no further step here.
            if (info.DownloadAudioId == 0)
            {
                VssHelpers.StreamDef curVideo = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
                if (!isConversionNeeded && state == State.DownloadVideoSuccessful
                    && curVideo.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                    iRet = ConvertAudio(task);

                if (stop)
                    return;

                if (state == State.DownloadVideoSuccessful && m_bHasVideoStreamOnly)
                    iRet = DownloadAudioAndUniteStreams(task);
            }

            // Completion needs no stop, no failure state and a 0 result from the last step.
            if (!stop && !IsFailedState(state) && downloadCompletedEventHandler != null && iRet == 0)
                downloadCompletedEventHandler(curTaskID, CurSubId());
        }

        /// <summary>
        /// Starts one dlhpr download of the selected stream into OutputFileNameAfterDownloading and
        /// blocks in progressEventCaller until the job merges, fails or is stopped; the outcome is
        /// left in state.
        /// </summary>
        private void StartVideoDownloading(DliItem task)
        {
            log.Debug("Starting video download");
            DliItemInfo info = task.UserData as DliItemInfo;
            VssHelpers.StreamDef curVideo = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
            string sUrl = curVideo.StreamUrl;
            info.DownloadVideoId = dlhpr.download(sUrl, Functions.UnicodeToByteArray(info.OutputFileNameAfterDownloading), info.Cookies);
            info.StartDownloadTime = DateTime.Now;
            log.Debug("Video download started");
            progressEventCaller(task);
            log.Debug("Video download finished");
        }

        /// <summary>
        /// Runs after a video-only stream has downloaded. The first audio stream goes to a temp
        /// .m4s file, the video is moved aside to a temp .mp4, and the two are joined under the
        /// original output name. With no audio stream it returns 0 at once, leaving the video as
        /// the result.
        /// </summary>
        private int DownloadAudioAndUniteStreams(DliItem task)
        {
            log.Debug("Starting audio download");
            int iRet = 0;
            DliItemInfo info = task.UserData as DliItemInfo;

            string strAudioFilename = "";
            try
            {
                strAudioFilename = Path.ChangeExtension(FileUtils.GetTempFileName(task.Title, info.OutputFolder, ""), ".m4s");
            }
            catch (Exception ex) { log.Debug("Cannot generate temp file name:" + ex.ToString()); }

            List<VssHelpers.StreamDef> audioDefs = info.GetAudioStreams();
            if (audioDefs.Count <= 0)
                return iRet;

            VssHelpers.StreamDef curAudio = audioDefs[0];
            string strAudioUrl = curAudio.StreamUrl;
            // The audio download uses two dlhpr threads.
            dlmgr.dlmgr_setDownloadThreadCount(2u);
            info.DownloadAudioId = dlhpr.download(strAudioUrl, Functions.UnicodeToByteArray(strAudioFilename), info.Cookies);
            log.Debug("Audio download finished");
            progressEventCaller(task);

            // A failed audio download leaves DownloadAudioFailed and a stopped one leaves stop
            // set, so the 0 returned here raises no completion in the caller.
            if (state != State.DownloadAudioSucceeded)
                return iRet;

            string strVideoFilename = Path.ChangeExtension(FileUtils.GetTempFileName(task.Title, info.OutputFolder, ""), ".mp4");
            uint moveAttempts = 0;
            // The move is retried every 300 ms while it raises IOException, for up to 800 retries
            // (about 4 minutes); after that the loop gives up and the join still runs.
            while (true)
            {
                try
                {
                    if (File.Exists(strVideoFilename))
                        File.Delete(strVideoFilename);
                    File.Move(info.OutputFileNameAfterDownloading, strVideoFilename);
                    break;
                }
                catch (IOException ex)
                {
                    if (log != null)
                        log.Warning("File " + info.OutputFileNameAfterDownloading + " | " + ex.Message);
                    if (++moveAttempts > 800)
                    {
                        if (log != null)
                            log.Error("Cannot move file " + info.OutputFileNameAfterDownloading + " | " + ex.Message);
                        break;
                    }
                    Thread.Sleep(300);
                }
            }

            // Joins the video and audio temp files into the output name; a nonzero result goes to
            // the error handler unless stopping.
            iRet = mmconv.uniteStreams(strVideoFilename, strAudioFilename, info.OutputFileNameAfterDownloading);
            log.Debug("uniteStreams finished");
            if (iRet != 0 && !stop && errorEventHandler != null)
                errorEventHandler(curTaskID, CurSubId(), iRet);

            try
            {
                // If the streams could not be joined, the downloaded video goes back under its own name.
                if (iRet != 0 && File.Exists(strVideoFilename))
                    File.Copy(strVideoFilename, info.OutputFileNameAfterDownloading, true);
                if (File.Exists(strVideoFilename))
                    File.Delete(strVideoFilename);
                if (File.Exists(strAudioFilename))
                    File.Delete(strAudioFilename);
            }
            catch (IOException ex)
            {
                if (log != null)
                    log.Error("Cannot delete temp file |" + ex.Message);
            }
            return iRet;
        }

        /// <summary>
        /// Moves the download to a temp .mp3 name and converts it back into the output name with
        /// audioConvRaw. On failure the temp copy is written back to the output name and the error
        /// reported. Returns the converter's result.
        /// </summary>
        private int ConvertAudio(DliItem task)
        {
            log.Debug("Starting audio conversion");
            int iRet = 0;
            DliItemInfo info = task.UserData as DliItemInfo;

            string strAudioFilename = "";
            try
            {
                strAudioFilename = Path.ChangeExtension(FileUtils.GetTempFileName(task.Title, info.OutputFolder, ""), ".mp3");
            }
            catch (Exception ex) { log.Debug("Cannot generate temp file name:" + ex.ToString()); }

            try
            {
                if (File.Exists(strAudioFilename))
                    File.Delete(strAudioFilename);
                File.Move(info.OutputFileNameAfterDownloading, strAudioFilename);
                if (File.Exists(info.OutputFileNameAfterDownloading))
                    File.Delete(info.OutputFileNameAfterDownloading);
            }
            catch (IOException ex)
            {
                if (log != null)
                    log.Error("Cannot move file |" + ex.Message);
            }

            iRet = mmconv.audioConvRaw(strAudioFilename, info.OutputFileNameAfterDownloading);
            log.Debug("audioConv finished");
            if (iRet != 0)
            {
                if (log != null)
                    log.Error("audioConv error: " + iRet);
                if (!stop && errorEventHandler != null)
                    errorEventHandler(curTaskID, CurSubId(), iRet);
            }

            try
            {
                // On an error the original download goes back under its own name.
                if (iRet != 0 && File.Exists(strAudioFilename))
                    File.Copy(strAudioFilename, info.OutputFileNameAfterDownloading, true);
                if (File.Exists(strAudioFilename))
                    File.Delete(strAudioFilename);
            }
            catch (IOException ex)
            {
                if (log != null)
                    log.Error("Cannot standartize string |" + ex.Message);
            }
            return iRet;
        }

        /// <summary>
        /// Builds the output path. The name comes from BuildOutputFileName, with the playlist's
        /// index for a playlist video. The folder comes from the item or the output-folder
        /// preference; a missing folder is created, falling back to the preference when creation
        /// fails. Returns -1 when skipping applies and 0 once OutputFileNameAfterDownloading is
        /// set.
        /// </summary>
        private int PrepareTitleInfoForSingleDownloading(DliItem task)
        {
            string strBuffer = "";
            DliItemInfo info = task.UserData as DliItemInfo;

            // File name
            strBuffer = DownloadHelpers.DownloadHelper.BuildOutputFileName(
                propsProvider,
                task,
                fileExtension,
                info.BelongsToPlaylist ? (curTask.UserData as DliItemInfo).IndexToAddToFileName : -1,
                false);

            if (String.IsNullOrEmpty(info.OutputFolder))
                info.OutputFolder = propsProvider.getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());

            if (!Directory.Exists(info.OutputFolder))
            {
                try
                {
                    Directory.CreateDirectory(info.OutputFolder);
                }
                catch (Exception ex)
                {
                    log.Debug("Cannot create directory: " + info.OutputFolder + " " + ex.ToString());
                    info.OutputFolder = propsProvider.getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());
                }
            }

            strBuffer = Path.Combine(info.OutputFolder, strBuffer);

            // The same name built with the last argument true is the file checked for the skip
            // preference.
            string strConvertedBuffer = DownloadHelpers.DownloadHelper.BuildOutputFileName(
                propsProvider,
                task,
                fileExtension,
                info.BelongsToPlaylist ? (curTask.UserData as DliItemInfo).IndexToAddToFileName : -1,
                true);
            strConvertedBuffer = Path.Combine(info.OutputFolder, strConvertedBuffer);

            // An existing file at that path counts as done: both output names point to it,
            // completion is raised, and -1 tells DownloadItem to stop there.
            if (propsProvider.getBool(Main.PreferenceKeys.SkipDownloading.ToString()) && File.Exists(strConvertedBuffer))
            {
                info.OutputFileNameAfterDownloading = strConvertedBuffer;
                info.OutputFileNameAfterConversion = strConvertedBuffer;
                if (!stop && downloadCompletedEventHandler != null)
                    downloadCompletedEventHandler(curTaskID, CurSubId());
                return -1;
            }

            // Without the overwrite preference an existing file gets an index appended instead of
            // being replaced; the path then goes through MakeCorrectPathLenght.
            if (!propsProvider.getBool(Main.PreferenceKeys.OverrideExistingFiles.ToString()) && File.Exists(strBuffer))
                strBuffer = FileUtils.AppendIndexToFileName(strBuffer);
            strBuffer = FileUtils.MakeCorrectPathLenght(strBuffer);
            info.OutputFileNameAfterDownloading = strBuffer;
            return 0;
        }

        /// <summary>
        /// True only when a proxy mode other than DoNotUseProxy is set and a proxy address is
        /// present.
        /// </summary>
        private bool CheckNetworkParameters()
        {
            AlnoZa.Utils.NetUtils.ProxyConfiguration proxyMode =
                (AlnoZa.Utils.NetUtils.ProxyConfiguration)(propsProvider.getInt(AlnoZa.AppFxApi.Defs.CommonPN.UseProxy.ToString()));
            return proxyMode != AlnoZa.Utils.NetUtils.ProxyConfiguration.DoNotUseProxy
                && !String.IsNullOrEmpty(propsProvider.getString(AlnoZa.AppFxApi.Defs.PN.ProxyAddress.ToString()));
        }

        /// <summary>
        /// Through a proxy, the proxy preference is used, with its own default. Otherwise a
        /// configured value from 1 up to one below DEFAULT_NR_OF_CONNECTIONS is used as it is. An
        /// unactivated setup gets DEFAULT_NR_OF_CONNECTIONS, and any other case gets the configured
        /// value with the acceleration default. A configured 0 therefore falls through to the
        /// activation check.
        /// </summary>
        private int GetNumberOfConnections()
        {
            int iConnections = 0;
            if (CheckNetworkParameters())
                return propsProvider.Get<int>(Main.PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(),
                    Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);

            iConnections = propsProvider.Get<int>(Main.PreferenceKeys.NumberOfConnections.ToString(), 0);
            if (iConnections < Main.DEFAULT_NR_OF_CONNECTIONS && iConnections > 0)
                return iConnections;

            if (!propsProvider.getBool(AlnoZa.AppFxApi.Defs.PN.IsActivated.ToString()))
                return Main.DEFAULT_NR_OF_CONNECTIONS;

            return propsProvider.Get<int>(Main.PreferenceKeys.NumberOfConnections.ToString(),
                Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION);
        }

        /// <summary>
        /// First download of a detected item: sets the dlhpr thread count from the connection
        /// preference, prepares the output name and downloads the selected stream. It then converts
        /// audio or fetches and joins the audio stream as the stream format requires. Exceptions
        /// are logged and swallowed, so the worker moves on to the next item.
        /// </summary>
        private void DownloadItem(DliItem task)
        {
            log.Debug("Start downloading");
            try
            {
                int iConnections = propsProvider.getInt(Main.PreferenceKeys.NumberOfConnections.ToString());
                dlmgr.dlmgr_setDownloadThreadCount((uint)iConnections);
                DliItemInfo info = task.UserData as DliItemInfo;
                // An item without stream definitions returns silently, raising no event.
                if (info.StreamDefs == null || info.StreamDefs.Count <= 0)
                    return;

                VssHelpers.StreamDef curVideo = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
                // Kept in a field so that a later resume can tell whether the audio step still
                // follows.
                m_bHasVideoStreamOnly = curVideo.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;

                int iRet = PrepareTitleInfoForSingleDownloading(task);
                if (iRet != 0)
                {
                    return;
                }

                StartVideoDownloading(task);
                // A stop during the download skips conversion and joining.
                if (stop)
                    return;

                if (!isConversionNeeded && state == State.DownloadVideoSuccessful
                    && curVideo.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                    iRet = ConvertAudio(task);

                // Both conditions read the state left by the video download, which ConvertAudio
                // does not change; an audio-format stream is not video-only, so at most one of the
                // two runs.
                if (state == State.DownloadVideoSuccessful && m_bHasVideoStreamOnly)
                    iRet = DownloadAudioAndUniteStreams(task);

                if (!stop && !IsFailedState(state) && downloadCompletedEventHandler != null && iRet == 0)
                    downloadCompletedEventHandler(curTaskID, CurSubId());
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Error("Error in DetectProccessingThreadFunc: " + ex.ToString());
                }
            }
            log.Debug("DownloadOneRole() m_bStopDebugging = " + stop);
        }

        private bool IsFailedState(State stateToCheck)
        {
            return (State.DetectionFailed == stateToCheck || State.DownloadVideoFailed == stateToCheck || State.DownloadAudioFailed == stateToCheck || State.ConversionFailed == stateToCheck);
        }

        /// <summary>
        /// Polls one dlhpr job every 300 ms until it merges, reports an error or stop is set,
        /// raising speed and progress events and setting state on the way out. Which job and step
        /// it follows comes from state on entry: after a successful video download it polls the
        /// audio job, otherwise the video job.
        /// </summary>
        private void progressEventCaller(object itemObject)
        {
            DliItem item = itemObject as DliItem;
            DliItemInfo data = item.UserData as DliItemInfo;
            bool isAudioStep = state == State.DownloadVideoSuccessful;
            VssHelpers.StreamDef curVideo = VssHelpers.GetStreamDefById(data.StreamDefs, data.SelectedItemFileId);
            bool hasVideoStreamOnly = curVideo.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;
            List<VssHelpers.StreamDef> audioDefs = data.GetAudioStreams();
            long aSize = 0, vSize = 0;
            if (audioDefs != null && audioDefs.Count > 0)
                aSize = (long)audioDefs[0].Size;
            vSize = (long)curVideo.Size;
            // For a video-only stream the bar is split between the two steps, with 0.4 moved to
            // the audio share. With aSize 100 and vSize 300, audioPart is 0.25+0.4=0.65 and
            // videoPart is 0.75-0.4=0.35. Half the video then shows 17.5, and half the audio shows
            // 50*0.65+35=67.5.
            double audioPart = aSize / (double)(aSize + vSize) + 0.4;
            double videoPart = vSize / (double)(aSize + vSize) - 0.4;
            uint jobId = state == State.DownloadVideoSuccessful ? data.DownloadAudioId : data.DownloadVideoId;
            DateTime lastPoll = DateTime.Now;
            long lastSize = 0;

            while (item != null)
            {
                if (stop)
                {
                    log.Debug("Stopped progress for job " + jobId);
                    log.Debug("Progress stopped");
                    return;
                }

                // A paused item is not polled; the loop waits in 100 ms steps until its state
                // changes or stop is set.
                if (item.State == DliItem.ItemState.Paused)
                {
                    Thread.Sleep(100);
                    continue;
                }

                int error = 0;
                long currSize = 0;
                bool isMerged = false;
                dlhpr.getProgress(jobId, ref currSize, ref error, ref isMerged);
                // Bytes a second since the last poll.
                DateTime now = DateTime.Now;
                double seconds = (now - lastPoll).TotalSeconds;
                // Speed uses the time since the previous poll, the first one measured from entry;
                // a speed of 0 or less is not reported.
                double speed = seconds > 0 ? (currSize - lastSize) / seconds : 0;
                lastPoll = now;
                lastSize = currSize;
                if (!stop && calcDownloadSpeedEventHandler != null && speed > 0)
                    calcDownloadSpeedEventHandler(curTaskID, CurSubId(), speed);

                if (error != 0)
                {
                    if (!stop && errorEventHandler != null)
                        errorEventHandler(curTaskID, CurSubId(), error);
                    // From DetectionSucceeded an error means the video step failed; from any other
                    // state it counts as the audio step.
                    state = state == State.DetectionSucceeded ? State.DownloadVideoFailed : State.DownloadAudioFailed;
                    return;
                }

                // Progress is reported only while fewer bytes than the stream's listed size have
                // arrived; a stream that is not video-only uses the plain fraction of vSize.
                if (currSize < (isAudioStep ? aSize : vSize))
                {
                    double currDownloadProgress;
                    if (hasVideoStreamOnly)
                    {
                        if (isAudioStep)
                            currDownloadProgress = currSize / (double)aSize * 100d * audioPart + videoPart * 100d;
                        else
                            currDownloadProgress = currSize / (double)vSize * 100d * videoPart;
                    }
                    else
                        currDownloadProgress = currSize / (double)vSize * 100d;

                    if (!stop && progressEventHandler != null)
                        progressEventHandler(curTaskID, CurSubId(), new DownloadProgressData(currDownloadProgress, speed));
                }

                // Merged means the job is done: 100 is reported only for the last step (the audio
                // step, or a stream that needs no audio), and state moves to
                // DownloadVideoSuccessful or DownloadAudioSucceeded.
                if (isMerged)
                {
                    if (!stop && (isAudioStep || !hasVideoStreamOnly) && progressEventHandler != null)
                        progressEventHandler(curTaskID, CurSubId(), 100d);
                    state = state == State.DetectionSucceeded ? State.DownloadVideoSuccessful : State.DownloadAudioSucceeded;
                    return;
                }

                Thread.Sleep(300);
            }
        }
    }
}
