/*
 * Handles the work after each download ends: ProcessDownloadedItem finds the item by id and
 * processes it, and once every item in downloadView is Completed, Cancelled or Failed it may start
 * an iTunes playlist, record the finished items in handledItems and call OnAllDownloadsFinished.
 * BuildPlaylist and CollectCompletedFiles both walk downloadView.Items, skip items already in
 * handledItems and expand multi-items into their checked sub-items. The iTunes playlist is written
 * on a separate thread that holds lockObject, while the UI thread may warn about files with
 * unsupported extensions. ShowShutdownWarning shuts the machine down after the user confirms, if
 * the ShutDown preference allows it.
 */
namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    using AlnoZa.AppFx;
    using AlnoZa.AppFxApi;
    using AlnoZa.DialogForms;
    using AlnoZa.Utils;
    using AlnoZa.VideoUtils;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public partial class Main : DvsMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnCategoryChanged()
        {
        }

        /// <summary>
        /// обработка закачки после её завершения.
        /// </summary>
        /// <param name="id"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDownloadedItem(ulong id)
        {
            DliItem item;
            bool allFinished;

            Log.Debug(StringTable.Get(5646));
            // The flag is set on every call, before the lookup, so it is set even when the id is
            // not found.
            this.m_bShowOfferScreen = true;
            if (Log.IsDebugEnabled)
            {
                Log.Debug((string) FormatTemplate(StringTable.Get(5696), id));
            }
            // An unknown id ends processing here, so the finished-check below runs only for items
            // that are still in the list.
            if (!this.TryGetTopItemById(id, out item))
            {
                return;
            }
            this.ProcessDliItem(item);
            Log.Debug(string.Concat(StringTable.Get(5762), iTunesHelper.IsITtunesInstalled.ToString()));
            Log.Debug(string.Concat(StringTable.Get(5804), GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString())));
            // An empty download list counts as all finished, because AreAllItemsFinished starts
            // from true.
            allFinished = this.AreAllItemsFinished();
            Log.Debug(string.Concat(StringTable.Get(5884), allFinished.ToString()));
            // The playlist is started only when iTunes is installed, the preference is on, and
            // nothing is still running; files are collected before handledItems is refilled below,
            // so only items from earlier batches are excluded.
            if (iTunesHelper.IsITtunesInstalled && GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()) && allFinished)
            {
                this.StartItunesPlaylistCreation();
            }
            if (!allFinished)
            {
                return;
            }
            // handledItems is rebuilt from scratch so that it holds exactly the items finished in
            // this batch; later playlist runs skip them.
            this.handledItems.Clear();
            foreach (DliItem current in this.downloadView.Items)
            {
                if ((current.State == DliItem.ItemState.Completed) || (current.State == DliItem.ItemState.Cancelled) || (current.State == DliItem.ItemState.Failed))
                {
                    this.handledItems.Add(current);
                }
            }
            this.OnAllDownloadsFinished();
        }

        /// <summary>
        /// формирование плейлиста из завершённых закачек и сохранение его в выходную папку.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildPlaylist()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.Get(5918));
            }
            // A fresh M3U replaces any earlier playlist, so each call builds the list again from
            // the current items.
            this.playlist = new M3U();
            foreach (DliItem item in this.downloadView.Items)
            {
                if (!this.handledItems.Contains(item) && (item.State == DliItem.ItemState.Completed))
                {
                    DliItemInfo info = item.UserData as DliItemInfo;
                    if (!item.IsMultiItem)
                    {
                        this.AddTrackToPlaylist(item);
                    }
                    else
                    {
                        // For a multi-item only its checked sub-items are added, and
                        // AddTrackToPlaylist filters out any that are not Completed.
                        foreach (DliItem current in info.CheckedSubItems)
                        {
                            this.AddTrackToPlaylist(current);
                        }
                    }
                }
            }
            // The playlist is saved under the folder stored in the OutputFolder preference.
            this.playlist.Save(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddTrackToPlaylist(DliItem item)
        {
            DliItemInfo info;
            if (item == null)
            {
                return;
            }
            // Each guard silently skips the track: the item must be Completed, carry DliItemInfo,
            // and its downloaded file must still exist on disk.
            if (item.State != DliItem.ItemState.Completed)
            {
                return;
            }
            info = item.UserData as DliItemInfo;
            if (info == null)
            {
                return;
            }
            if (!File.Exists(info.OutputFileNameAfterDownloading))
            {
                return;
            }
            // The title is the file name taken from the path, and the duration is cast to int, so
            // a TotalDuration of 212.9 becomes 212.
            this.playlist.AddTrack((string) GetFileNameFromPath(info.OutputFileNameAfterDownloading), info.OutputFileNameAfterDownloading, (int) info.TotalDuration);
        }

        /// <summary>
        /// в этом обработчике собираются файлы для плейлиста iTunes и запускается поток создания плейлиста,
        /// при наличии неподдерживаемых файлов выводится предупреждение.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartItunesPlaylistCreation()
        {
            IList<string> fileNames;
            bool hasUnsupportedFiles;
            Thread thread;
            CheckedMessageBox checkedMessageBox;
            bool dontAskAgain;

            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.Get(5968));
            }
            fileNames = new List<string>();
            // The list is filled synchronously and then handed to the thread; this method does not
            // touch it again after StartThread.
            hasUnsupportedFiles = this.CollectCompletedFiles(fileNames);
            thread = new Thread(new ParameterizedThreadStart(this.CreateItunesPlaylistWorker));
            // The thread starts before any dialog, so waiting for the user does not delay playlist
            // creation.
            StartThread(thread, fileNames);
            if (!hasUnsupportedFiles)
            {
                return;
            }
            if (!GetProvider().getBool(PreferenceKeys.AskAboutItunesUnsupportedFiles.ToString()))
            {
                return;
            }
            this.RestoreWindow();
            checkedMessageBox = new CheckedMessageBox(this);
            dontAskAgain = false;
            // The dialog is shown only when some collected files had an unsupported extension and
            // the preference still asks for it.
            checkedMessageBox.Show(this.GetInformationText(), ((string) this.GetUnsupportedItunesFilesMessage()).Replace(StringTable.Get(6058), StringTable.Get(6066)), this.GetDontAskAgainText(), ref dontAskAgain, CheckedMessageBox.BtnsMode.SingleBtn);
            // The preference stores the inverse of the checkbox, so ticking it turns off future
            // warnings.
            GetProvider().set(PreferenceKeys.AskAboutItunesUnsupportedFiles.ToString(), !dontAskAgain);
        }

        /// <summary>
        /// поток создания плейлиста iTunes.
        /// </summary>
        /// <param name="state"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateItunesPlaylistWorker(object state)
        {
            Log.Debug(StringTable.Get(6072));
            try
            {
                IList<string> fileNames = state as IList<string>;
                StringBuilder sb = new StringBuilder(StringTable.Get(6146));
                // The playlist name is a fixed prefix followed by the current short date.
                AppendFormatted(sb, StringTable.Get(6168), DateTime.Now.ToShortDateString());
                // A null or empty list creates no playlist; the thread just logs its start and
                // end.
                if ((fileNames != null) && (fileNames.Count > 0))
                {
                    // lockObject serializes playlist creation in case a second worker starts
                    // before the first one ends.
                    lock (this.lockObject)
                    {
                        VideoFunctions.CreateITunesPlaylist(fileNames, sb.ToString());
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are only logged and not rethrown, so a failure in the worker cannot end
                // the process from this thread.
                Log.Debug(string.Concat(StringTable.Get(6180), exception.ToString()));
            }
            Log.Debug(StringTable.Get(6272));
        }

        /// <summary>
        /// сбор файлов завершённых закачек для плейлиста iTunes; возвращает true, если есть неподдерживаемые файлы.
        /// </summary>
        /// <param name="fileNames"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CollectCompletedFiles(IList<string> fileNames)
        {
            bool hasUnsupportedFiles = false;
            DliItemInfo userData;
            foreach (DliItem current in this.downloadView.Items)
            {
                // Items whose UrlType is 7601 are excluded along with handled and unfinished
                // items.
                if (!this.handledItems.Contains(current) && (current.State == DliItem.ItemState.Completed) && ((current.UserData as DliItemInfo).UrlType != 7601))
                {
                    userData = current.UserData as DliItemInfo;
                    if (!current.IsMultiItem)
                    {
                        // The flag is sticky: once any file is unsupported it stays true, even if
                        // later files are supported.
                        hasUnsupportedFiles = this.CollectFile(current, fileNames) ? true : hasUnsupportedFiles;
                    }
                    else
                    {
                        foreach (DliItem item in userData.CheckedSubItems)
                        {
                            hasUnsupportedFiles = this.CollectFile(item, fileNames) ? true : hasUnsupportedFiles;
                        }
                    }
                }
            }
            return hasUnsupportedFiles;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CollectFile(DliItem current, IList<string> fileNames)
        {
            bool isUnsupported = false;
            DliItemInfo userData = current.UserData as DliItemInfo;
            // A sub-item without item info has no file to collect.
            if (userData == null)
            {
                return isUnsupported;
            }
            // The converted file is preferred when it exists; otherwise the download path is used
            // without checking that it exists.
            string filePath = File.Exists(userData.OutputFileNameAfterConversion) ? userData.OutputFileNameAfterConversion : userData.OutputFileNameAfterDownloading;
            // Only Completed single-video items are collected; any other kind returns false and
            // adds nothing.
            if ((current.Kind == DliItem.ItemKind.OneLinkOneVideo) && (current.State == DliItem.ItemState.Completed))
            {
                // The extension test ignores case, so "clip.MP4" is added, while "song.ogg" is not
                // added and marks the batch as unsupported.
                if ((String.Compare(Path.GetExtension(filePath), ".mp3", true) == 0) || (String.Compare(Path.GetExtension(filePath), ".mp4", true) == 0) || (String.Compare(Path.GetExtension(filePath), ".m4a", true) == 0))
                {
                    fileNames.Add(filePath);
                }
                else
                {
                    isUnsupported = true;
                }
            }
            return isUnsupported;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AreAllItemsFinished()
        {
            bool allFinished = true;
            foreach (DliItem item in this.downloadView.Items)
            {
                Log.Debug(string.Concat(StringTable.Get(6384), item.Url, StringTable.Get(6394), item.State.ToString()));
                // The &= keeps the loop running after the first unfinished item, so every item's
                // state is logged.
                allFinished &= (item.State == DliItem.ItemState.Cancelled) || (item.State == DliItem.ItemState.Completed) || (item.State == DliItem.ItemState.Failed);
            }
            return allFinished;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowShutdownWarning()
        {
            ShutDownWarningForm form;
            DialogResult result;

            // Shutdown needs the ShutDown preference to be set; when a real extender is present,
            // its own ShutDown value must also be true.
            if (!GetProvider().getBool(Defs.PN.ShutDown.ToString()))
            {
                return;
            }
            // A null extender or a DummyExtender skips this second check, leaving the preference
            // alone in control.
            if ((this.appExtender != null) && !(this.appExtender is DummyExtender) && !(bool) this.appExtender.Get(Defs.PN.ShutDown))
            {
                return;
            }
            form = new ShutDownWarningForm(this);
            result = form.ShowModal();
            // Any result other than OK cancels the shutdown.
            if (result != DialogResult.OK)
            {
                return;
            }
            Log.Debug(StringTable.Get(6404));
            // Resources are released before the system shutdown is requested, and the application
            // exits last.
            this.ReleaseResources();
            Functions.Shutdown(false, true);
            this.ExitApplication();
        }
    }
}
