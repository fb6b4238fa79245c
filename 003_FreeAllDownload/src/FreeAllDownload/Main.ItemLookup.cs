/*
 * Marshals the proxy credential prompt onto the UI thread and looks up download-list entries by id
 * or conversion id, including the sub-items of multi-item entries. It also filters entries that
 * still count as active and turns their summed durations into a size estimate from the selected
 * preset's bitrates. Other helpers decide whether an entry may start downloading and total the
 * duration of the chosen entries. Every lookup walks downloadView.Items in order and reads each
 * entry's UserData as a DliItemInfo.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.Presets;
using AlnoZa.VideoUtils;
using AlnoZa.Controls;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.TroubleShooter;

using DownloadHelpers;
using BrareniaMain = AlnoZa.AppFx.DvsMain;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        #region Events handling

        /// <summary>
        /// Called off the UI thread, this re-invokes itself through Invoke with an object array,
        /// because ref values set by the UI-thread call can only come back through that array.
        /// </summary>
        protected override bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
        {
            Log.Debug("Main.AskAboutProxyLogin");

            bool retVal = false;
            if (InvokeRequired)
            {
                // The array order must match the parameter order, since slots 0 to 2 are copied
                // back into the ref parameters after Invoke returns.
                object[] args = new object[] { bRememberPasswd, userName, passwd, proxyServer };
                retVal = Convert.ToBoolean(Invoke(new AskAboutProxyLoginDelegate(AskAboutProxyLogin), args));
                bRememberPasswd = Convert.ToBoolean(args[0]);
                userName = (string)args[1];
                passwd = (string)args[2];
            }
            else
            {
                // Any dialog result other than Cancel counts as acceptance; the form writes the
                // user name, password and remember flag straight into the ref arguments.
                retVal = (DialogResult.Cancel != (new AuthenticationForm(this)).ShowAuthenticationForm(ref userName, ref passwd, proxyServer, ref bRememberPasswd));
            }

            Log.Debug("Main.AskAboutProxyLogin: done");

            return retVal;
        }
        
        #endregion

        #region Item collection functions

        /// <summary>
        /// Searches top-level entries only and returns the first whose Id matches; sub-items are
        /// never examined.
        /// </summary>
        private bool TryGetItemById(UInt64 id, out DliItem outItem)
        {
            outItem = null;

            if (Log.IsDebugEnabled)
                Log.Debug("Main.TyGetDli: dlview is empty");

            foreach (DliItem item in downloadView.Items)
            {
                DliItemInfo info = (DliItemInfo)item.UserData;
                if (info.Id != id)
                    continue;

                outItem = item;
                return true;
            }

            return false;
        }

        /// <summary>
        /// For a multi-item entry only its sub-items' conversion ids are compared, not the entry's
        /// own, and a match fills both outputs; for a plain entry only outItem is set.
        /// </summary>
        private bool TryGetItemByConversionId(UInt64 convId, out DliItem outItem, out DliItem outSubItem)
        {
            outItem = null; outSubItem = null;

            foreach (DliItem item in downloadView.Items)
            {
                DliItemInfo info = item.UserData as DliItemInfo;
                if (info == null)
                    continue;

                // A multi-item entry whose SubItems list is null falls through to the plain-entry
                // comparison.
                if (item.IsMultiItem && info.SubItems != null)
                {
                    foreach (DliItem subItem in info.SubItems)
                    {
                        DliItemInfo subInfo = (DliItemInfo)subItem.UserData;
                        if (subInfo.ConversionId != convId)
                            continue;

                        outItem = item;
                        outSubItem = subItem;
                        break;
                    }
                }
                else if (info.ConversionId == convId)
                {
                    outItem = item;
                    break;
                }
            }

            // Success depends solely on whether outItem was assigned, so a sub-item match and a
            // plain-entry match both return true.
            if(outItem == null)
                return false;

            return true;
        }

        /// <summary>
        /// Same top-level scan as TryGetItemById, but reads UserData with "as" rather than a direct
        /// cast.
        /// </summary>
        private bool TryGetTopItemById(UInt64 id, out DliItem outItem)
        {
            outItem = null;

            foreach (DliItem item in downloadView.Items)
            {
                DliItemInfo info = item.UserData as DliItemInfo;
                if (info.Id != id)
                    continue;

                outItem = item;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true once the top-level entry is found, even if no sub-item matches, leaving
        /// outSubItem null; a convId of 0 or a single entry skips the sub-item search.
        /// </summary>
        private bool TryGetItemAndSubItemById(UInt64 vidId, UInt64 convId, out DliItem outItem, out DliItem outSubItem)
        {
            outItem = null; outSubItem = null;

            foreach (DliItem item in downloadView.Items)
            {
                if (((DliItemInfo)item.UserData).Id != vidId)
                    continue;

                outItem = item;

                if (!outItem.IsMultiItem || convId == 0)
                    return true;

                foreach (DliItem subItem in ((DliItemInfo)outItem.UserData).SubItems)
                {
                    // Sub-items are matched here on Id, not on ConversionId.
                    if (((DliItemInfo)subItem.UserData).Id != convId)
                        continue;

                    outSubItem = subItem;

                    return true;
                }

                return true;
            }

            return false;
        }
        
        private IList<DliItem> GetActiveItems()
        {
            IList<DliItem> ret = new List<DliItem>();
            foreach (DliItem item in downloadView.Items)
            {
                // Every state except Failed, Cancelled and Opening counts as active, including
                // finished or paused entries.
                if (item.State != DliItem.ItemState.Failed && item.State != DliItem.ItemState.Cancelled && item.State != DliItem.ItemState.Opening)
                    ret.Add(item);     
            }
            return ret;
        }
        
        #endregion

        #region Helper functions

        /// <summary>
        /// Returns 0 when no preset is selected; otherwise sums the Duration of the active entries
        /// and scales the estimate down by 1024.
        /// </summary>
        private float EstimateDownloadSizeMb()
        {
            if (GetSelectedPreset() == null)
                return 0;

            double totalEstimatedSize = 0;
            double commonDuration = 0;

            int audioBitrate = GetSelectedPreset().AudioBitrate;
            int videoBitrate = GetSelectedPreset().VideoBitrate;

            foreach (DliItem item in GetActiveItems())
                commonDuration += item.Duration;

            // Example: 600 of duration at audio 128 and video 1000 gives 600 * (16 + 1 + 125 + 1)
            // = 85800, returned as about 83.8.
            totalEstimatedSize = GetEstimatedSize(commonDuration, audioBitrate, videoBitrate);
      
            return (float)(totalEstimatedSize / 1024.0);
        }

        public static double GetEstimatedSize(double commonDuration, int audioBitrate, int videoBitrate)
        {
            double estimatedSize = 0;            
            // Each stream's bitrate is divided by 8 and then has 1 added, so both streams get the
            // same fixed extra per unit of duration.
            estimatedSize = commonDuration * (audioBitrate / 8.0 + 1 + videoBitrate / 8.0 + 1);
            return estimatedSize;
        }

        private void LogItemMessage(string name, DliItem item)
        {
            if (!Log.IsDebugEnabled)
                return;

            StringBuilder sb = null;
            sb = new StringBuilder();
            sb.AppendFormat("{0}", name);
            // A null item is still logged, with id "0", so the caller's message always appears.
            if (item != null)
                sb.AppendFormat(" id \"{0}\"", ((DliItemInfo)item.UserData).Id);
            else
                sb.AppendFormat(" id \"0\"");
            Log.Debug(sb.ToString());
            sb.Length = 0;
            sb.Capacity = 0;
            sb = null;
        }

        private void LogCurrentPreset()
        {
            if (!Log.IsDebugEnabled)
                return;

            Preset preset = GetSelectedPreset();
            if (preset == null)
                return;

            Log.Debug("Main.DumpPreset preset \"" + preset.AsString());
        }

        /// <summary>
        /// Only Ready, Paused and PreReady entries qualify, and their item info must be readable;
        /// multi-item entries also need at least one checked sub-item.
        /// </summary>
        private bool ValidateItemForDownload(DliItem item, bool showMessage)
        {
            switch (item.State)
            {
                case DliItem.ItemState.Ready:
                case DliItem.ItemState.Paused:
                case DliItem.ItemState.PreReady:
                    break;
                default:
                    return false;
            }

            DliItemInfo info;
            if (!DownloadHelper.TryGetItemInfo(item, out info))
                return false;

            if (!item.IsMultiItem)
                return true;

            if (info.CheckedSubItems.Count == 0)
            {
                // The message is shown only when the caller asks, so silent bulk checks can reuse
                // this method.
                if (showMessage)
                    MessageBoxEx.Show(this, string.Format("{0}\n{1}", GetNoVideoSelectedMessage(), GetSelectVideosMessage()), GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            return true;
        }        
        
        #endregion
      
        #region Duration counting

        private double GetSelectedDuration()
        {
            double durationToProceed = 0;
            foreach (DliItem item in downloadView.Items) {

                // An entry counts if it is selected in the view or is already in downloadItems.
                if (!IsItemSelected(item) && !downloadItems.Contains(item))
                    continue;

                DliItemInfo info = item.UserData as DliItemInfo;

                // Multi-item entries add only the duration of their selected videos, not the whole
                // entry's duration.
                if (item.IsMultiItem)
                    durationToProceed += info.SelectedVideosDuration;
                else
                    durationToProceed += item.Duration;
            }
            return durationToProceed;
        }
        
        #endregion        
    }
}
