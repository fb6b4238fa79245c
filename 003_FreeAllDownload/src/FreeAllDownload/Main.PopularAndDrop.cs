using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DownloadHelpers;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.RockIdHelper;
using AlnoZa.Utils;
using static AlnoZa.Utils.AdsHelper;

namespace FreeAllDownload
{
    public partial class Main : AlnoZa.AppFx.DvsMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPopularListDialog(object sender, EventArgs e)
        {
            IList<MediaFormatHelper.PopularListItem> currentPopularListItems = BuildPopularListItems();

            popularListForm = new ConfigurePopularListForm(this);
            popularListForm.ResetToDefaultClick += RefreshPopularList;

            currentPopularListItems = popularListForm.ShowModal(currentPopularListItems);

            FillPopularMenu(currentPopularListItems);

            // The cast needs the list returned by ShowModal to be a List, not just any IList; any
            // other IList implementation throws InvalidCastException here.
            downloadQueue.PopularFormats = (List<MediaFormatHelper.PopularListItem>)currentPopularListItems;
            downloadQueue.Save();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTimerClearHistory()
        {
            // Stored index 0 gives one day, 1 (also the default when nothing is stored) gives
            // seven days, and any other value gives twenty days.
            int historyindx = GetProvider().get<int>(PreferenceKeys.ClearHistoryIndex.ToString(), 1);
            long days;
            switch (historyindx)
            {
                case 1:
                    days = 7 * OneDayMs;
                    break;
                case 0:
                    days = OneDayMs;
                    break;
                default:
                    days = 20 * OneDayMs;
                    break;
            }
            // OneDayMs is multiplied before the cast to int. Timer.Interval is an int, so the
            // product of 20 days has to stay below int.MaxValue (about 24.8 days of milliseconds)
            // to avoid a wrapped value.
            cleanupTimer.Interval = (int)days;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCleanupTimerTick(object sender, EventArgs e)
        {
            ClearDownloadHistory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScanDownloadedItems(object nl)
        {
            IList<DliItem> sels;
            AlnoZa.RockIdHelper.RockIdHelper rockIdHelper;
            DictHelper tagsDictionary;
            DliItemInfo dliItemInfo;
            int tagIndex = 0;

            Log.Debug("+ ScanFilsSeparateChecker()");

            sels = nl as IList<DliItem>;

            if (sels != null)
            {
                tagsDictionary = new DictHelper();
                rockIdHelper = new AlnoZa.RockIdHelper.RockIdHelper();

                IEnumerator<DliItem> en = sels.GetEnumerator();
                try
                {
                    while (en.MoveNext())
                    {
                        DliItem curSel = en.Current;

                        string outputFile = null;

                        // The converted file takes priority; the downloaded file is used only when
                        // no converted file exists. Items with neither file on disk are skipped
                        // and are not tagged.
                        dliItemInfo = curSel.UserData as DliItemInfo;
                        if (File.Exists(dliItemInfo.OutputFileNameAfterConversion))
                            outputFile = dliItemInfo.OutputFileNameAfterConversion;
                        else
                            outputFile = dliItemInfo.OutputFileNameAfterDownloading;

                        if (!File.Exists(outputFile))
                            continue;

                        tagsForm.SetScannedFileName(Path.GetFileName(outputFile));

                        tagIndex = rockIdHelper.Analyze(outputFile, tagsDictionary);

                        UpdateTagsInfoData((curSel.UserData as DliItemInfo).ConvItem.Info as TagsInfo,
                            tagIndex, tagsDictionary, true);

                        // One dictionary is reused for every file, so it is emptied after each
                        // match to keep one file's tokens out of the next.
                        tagsDictionary.Clear();
                    }
                }
                finally
                {
                    if (en != null)
                        en.Dispose();
                }

                // The tags form is closed once, after every item has been scanned, and only if it
                // is still showing.
                if (tagsForm != null && tagsForm.Visible)
                {
                    tagsForm.CloseForm();
                }
            }

            // This runs even when nl is not an IList<DliItem>, in which case sels is null.
            ProcessItemsInBackground(sels);

            Log.Debug("- ScanFilsSeparateChecker()");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartWorkerThread(object sender, EventArgs e)
        {
            // At most one update-check thread runs at a time; a request made while one is alive is
            // ignored.
            if (workerThread != null && workerThread.IsAlive)
                return;

            workerThread = new Thread(CheckForUpdates);
            workerThread.Start(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string url;

            // This program opens its own page instead of the update request page.
            if (Programs.GetProgramID(this.Id) == Programs.ID.FreeDailymotionDownload)
            {
                if (NetUtils.OpenUrlInBrowser((string)DownloadHelper.SecondaryLabel) != 0)
                    Log.Error("Cannot open url " + DownloadHelper.SecondaryLabel + " in browser");
                return;
            }

            url = Branding.UpdateRequestPageUrl;

            if (NetUtils.OpenUrlInBrowser(url) != 0)
                Log.Error("Cannot open url " + url + " in browser");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<MediaFormatHelper.PopularListItem> BuildPopularListItems()
        {
            IList<MediaFormatHelper.PopularListItem> res =
                new List<MediaFormatHelper.PopularListItem>();

            foreach (ToolStripItem ddItem in
                this.popularMenu.DropDownItems)
            {
                // Separators and entries without a Tag are left out, so the result holds only the
                // menu items that carry a format.
                if (!(ddItem is ToolStripSeparator) && ddItem.Tag != null)
                    res.Add(ddItem.Tag as MediaFormatHelper.PopularListItem);
            }

            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshPopularList()
        {
            // Reset-to-default changes the list only while the configure dialog is open.
            if (popularListForm.Visible)
                popularListForm.UpdatePopularList(BuildPopularLists());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleFileDrop(object sender, DragEventArgs e)
        {
            string[] files;

            files = (string[])e.Data.GetData(DataFormats.FileDrop);
            // When the drop carries no file list it is treated as text holding one or more links.
            // Files, in contrast, are queued one by one.
            if (files == null)
            {
                string droppedText = (string)e.Data.GetData(DataFormats.Text);
                AddUrlsToQueue(droppedText, false, false, true, false, false);
                return;
            }

            foreach (string file in files)
            {
                AddUrlToQueue(file, true, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            this.HandleFileDrop(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStartupMouseMove(object sender, MouseEventArgs e)
        {
            if (startupControl != null && startupControl.Visible)
            {
                startupControl.OnMouseMove();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateBannerLayout(bool forceClear = false, bool noWait = false)
        {
            int totalHeight;
            CommonAdsUrl url;
            string message;
            int urlchanged;

            if (webBanner == null || !webBanner.Visible)
                return;

            Log.Debug("Update banner layout");

            totalHeight = downloadView.Height + webBanner.Height;

            // Counts consecutive forced clears.
            if (forceClear)
                bannerAttempts++;
            else
                bannerAttempts = 0;

            message = "";

            // Only after more than three consecutive forced clears does the banner move on to the
            // next media source, and the counter starts over. Any unforced call resets the count,
            // so forced calls must come in an unbroken run to trigger the switch.
            if (forceClear && bannerAttempts > 3)
            {
                url = AdvanceApiHelper.GetNextProgramMediaSourceLink();
                bannerAttempts = 0;
                urlchanged = webBanner.UpdateBanner(url, out message, false);
            }
            else
            {
                url = noWait
                    ? AdvanceApiHelper.GetProgramMediaSourceLink()
                    : AdvanceApiHelper.GetProgramMediaSourceLinkDelayed();

                if (url == null)
                {
                    urlchanged = -1;
                    message = "Banner url is not available";
                }
                else
                {
                    urlchanged = webBanner.UpdateBanner(url, out message, true);
                }
            }

            if (urlchanged != 0)
            {
                Log.Error("Banner update error: " + message);

                // On failure, a call that used the delayed link retries once with noWait set. A
                // call that already had noWait set does not recurse again, so this never goes
                // deeper than one retry.
                if (!noWait)
                    UpdateBannerLayout(forceClear, true);
            }

            // The banner sits directly above statusPanel, and the download view absorbs whatever
            // height the banner gains or loses. The combined height captured before the update
            // stays constant: with 400 + 60 = 460 before and a 90-high banner after, the view
            // becomes 370.
            webBanner.Location = new Point(0, statusPanel.Top - webBanner.Height);
            downloadView.Height = totalHeight - webBanner.Height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBannerRefresh(object sender, EventArgs e)
        {
            UpdateBannerLayout(false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnExitRequested(object sender, EventArgs e)
        {
            OnExitClick(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTrayIconMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Show();
                this.WindowState = FormWindowState.Normal;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetLoadingState(object sender, EventArgs e)
        {
            this.contentPanel.Visible = false;
            this.titleLabel.Visible = false;
            this.progressBar.Visible = false;
            LayoutControls2();
            GetUnpackTimer().Stop();
        }
    }
}
