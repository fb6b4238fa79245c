/*
 * Handles subscription activation, shutdown cleanup, tag and track metadata for conversion items,
 * a cancel query to the app extender, and the startup registry entry. Activation runs on the UI
 * thread and reads proxy settings from the provider. It calls the subscription manager, then
 * records success in the registry or deletes the local subscription file on a hardware-ID limit,
 * and finally reports the result. The tag methods walk the download view and descend into the
 * sub-items of multi-items. They read and write the ConversionInfo reached through each item's
 * DliItemInfo.ConvItem.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Controls;
using AlnoZa.TagAdapter;
using DownloadHelpers;

namespace FreeAllDownload
{
  public partial class Main : DvsMain
  {
    #region Activation

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ActivationResult ActivateSubscription(ActivationData e)
    {
      // When called off the UI thread, the method re-enters itself through a synchronous Invoke.
      // All later work, including the result dialog, then runs on the UI thread, and the caller
      // still gets the return value.
      if (InvokeRequired)
      {
        ActivationCallback l_dlgt = new ActivationCallback(ActivateSubscription);
        return (ActivationResult)Invoke(l_dlgt, new object[] { e });
      }

      // The stored integer is cast to a proxy configuration. Zero means no proxy, so all four
      // proxy strings below stay empty. SystemProxy selects the System* keys, and any other
      // nonzero value selects the manually entered keys.
      NetUtils.ProxyConfiguration l_proxy = (NetUtils.ProxyConfiguration)GetProvider().getInt(AlnoZa.AppFxApi.Defs.CommonPN.UseProxy.ToString());

      string l_SAPath = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData) + SubscriptionHelper.NewSubscriptionFileName;

      string l_sProxyUserName = l_proxy != 0
        ? GetProvider().getString(l_proxy == NetUtils.ProxyConfiguration.SystemProxy ? AlnoZa.AppFxApi.Defs.PN.SystemProxyUserName.ToString() : AlnoZa.AppFxApi.Defs.PN.ProxyUserName.ToString())
        : "";
      string l_sProxyPassword = l_proxy != 0
        ? GetProvider().getString(l_proxy == NetUtils.ProxyConfiguration.SystemProxy ? AlnoZa.AppFxApi.Defs.PN.SystemProxyPassword.ToString() : AlnoZa.AppFxApi.Defs.PN.ProxyPassword.ToString())
        : "";
      string l_sProxyAddress = l_proxy != 0
        ? GetProvider().getString(l_proxy == NetUtils.ProxyConfiguration.SystemProxy ? AlnoZa.AppFxApi.Defs.PN.SystemProxyAddress.ToString() : AlnoZa.AppFxApi.Defs.PN.ProxyAddress.ToString())
        : "";
      string l_sProxyPort = l_proxy != 0
        ? GetProvider().getString(l_proxy == NetUtils.ProxyConfiguration.SystemProxy ? AlnoZa.AppFxApi.Defs.PN.SystemProxyPort.ToString() : AlnoZa.AppFxApi.Defs.PN.ProxyPort.ToString())
        : "";

      int l_iProxyPort;
      // An empty or non-numeric port falls back to 80. For example, with no proxy the port string
      // is "", which fails parsing, so 80 is passed with an empty address.
      if (!int.TryParse(l_sProxyPort, out l_iProxyPort))
        l_iProxyPort = 80;

      ActivationResult l_activationResult = getSSManager().activateSubscriptionOnServer(SubscriptionHelper.ActivationAddress,
                                                e.sActivationKey,
                                                "",
                                                e.sHardwareId,
                                                e.sProductId,
                                                "",
                                                l_SAPath,
                                                l_sProxyAddress,
                                                l_iProxyPort,
                                                l_sProxyUserName,
                                                l_sProxyPassword);

      // ErrorCode takes precedence, and ExtendedErrorCode is used only when ErrorCode is zero.
      // ErrorCode 0 with extended 5 gives 5; ErrorCode 3 with extended 5 gives 3.
      int l_iErrorCode = l_activationResult.ErrorCode == 0 ? l_activationResult.ExtendedErrorCode : l_activationResult.ErrorCode;

      // Success needs both a zero combined code and a server activation state of 1.
      if (l_iErrorCode == 0 && l_activationResult.WebServerActivationState == 1)
      {
        // Exceptions from the registry write or from ApplyActivationResult are swallowed, so the
        // result is still shown, logged and returned.
        try
        {
          Regedit.WriteValue(false, AlnoZa.Utils.Programs.DVS_REG_KEY, AlnoZa.AppFxApi.Defs.PN.RecentlyActivated.ToString(), 1);

          ApplyActivationResult(l_activationResult);
        }
        catch (System.Exception)
        {
        }
      }
      else if (l_iErrorCode == 0 && l_activationResult.WebServerActivationState == 0 &&
               (SubscriptionMgrDefs.SActivationInfo)l_activationResult.WebServerActivationInfo == SubscriptionMgrDefs.SActivationInfo.HidLimit)
      {
        // The state is 0 and the info is HidLimit, so the subscription file at the same AppData
        // path passed to the server call is removed. A failed delete is ignored.
        try
        {
          File.Delete(l_SAPath);
        }
        catch
        {
        }
      }

      // The dialog is skipped in silent mode, but logging and the return happen either way.
      if (!IsSilentActivation())
        DownloadHelper.ShowActivationResult(l_activationResult, this);

      // The raw codes are logged separately, not the combined code used for the decisions above.
      Log.Info("RESULT:  " + l_activationResult.ErrorCode + "   " + l_activationResult.ExtendedErrorCode + "    " + l_activationResult.WebServerActivationState + "   " + l_activationResult.WebServerActivationInfo + "   " + l_activationResult.WebServerErrorCode);

      // This is the exact negation of the success condition checked earlier.
      if (l_iErrorCode != 0 || l_activationResult.WebServerActivationState != 1)
        Log.Info("Subscription activation failed");

      return l_activationResult;
    }//ActivateSubscription()

    #endregion Activation

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetDefaultOutputFolder()
    {
      return defaultOutputFolder;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReleaseResources()
    {
      if (Log.IsTraceEnabled)
        Log.Trace("Main::ReleaseResources");

      // The stop flag is raised before any helper, timer or thread is torn down.
      isStopRequested = true;

      if (primaryHelper != null)
        primaryHelper.Close();

      if (secondaryHelper != null)
        secondaryHelper.Close();

      refreshTimer3.Stop();

      if (workerThread != null && workerThread.IsAlive)
        ThreadUtils.AbortThread(workerThread);

      // The queue is stopped before the download list and the queue are saved.
      downloadQueue.Stop();

      SaveDownloadList();

      downloadQueue.Save();

      // Folder cleanup runs only after both saves have completed.
      DownloadHelper.CleanDownloadFolder(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()), true);
      DownloadHelper.CleanTemporaryFiles(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()), true);

      ReleaseServices();

      // The sleep-state result is only logged.
      int l_iSleepState = SysUtils.ActivateSystemSleep();

      Log.Debug(string.Format("Exit: {0}", l_iSleepState));
    }

    #region Download Implementation

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplyTagsToItems()
    {
      // Preferences are re-read for every item. A multi-item whose SubItems is null falls to the
      // else branch, which updates the parent's own ConvItem.
      foreach (DliItem l_convItem in downloadView.Items)
      {
        if (l_convItem.IsMultiItem && (l_convItem.UserData as DliItemInfo).SubItems != null)
        {
          foreach (DliItem l_subCOnvItem in (l_convItem.UserData as DliItemInfo).SubItems)
          {
            if ((l_subCOnvItem.UserData as DliItemInfo).ConvItem != null)
            {
              ConversionInfo l_ci = (l_subCOnvItem.UserData as DliItemInfo).ConvItem.Info as ConversionInfo;

              if (l_ci != null)
              {
                // Title is cleared when UseYTTitle is off. Year is the current calendar year as
                // text, or empty. AttachPicture mirrors AddArtwork.
                l_ci.Title = GetProvider().getBool(Main.PreferenceKeys.UseYTTitle.ToString()) ? l_subCOnvItem.Title : "";
                l_ci.Year = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString()) ? DateTime.Now.Year.ToString() : "";
                l_ci.AttachPicture = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString());
              }
            }
          }
        }
        else
        {
          if ((l_convItem.UserData as DliItemInfo).ConvItem != null)
          {
            ConversionInfo l_ci = (l_convItem.UserData as DliItemInfo).ConvItem.Info as ConversionInfo;

            if (l_ci != null)
            {
              l_ci.Title = GetProvider().getBool(Main.PreferenceKeys.UseYTTitle.ToString()) ? l_convItem.Title : "";
              l_ci.Year = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString()) ? DateTime.Now.Year.ToString() : "";
              l_ci.AttachPicture = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString());
            }
          }
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AssignTrackNumbers()
    {
      // The view's items are copied into a list because CollectConversions takes an IList. The
      // stateData it returns is not used here.
      List<DliItem> l_convItems = new List<DliItem>();

      foreach (DliItem l_convItem in downloadView.Items)
      {
        l_convItems.Add(l_convItem);
      }

      TagsFormStateData stateData;
      IList<ConversionInfo> infos = CollectConversions(l_convItems, out stateData);

      int nextTrack = 1;

      foreach (ConversionInfo l_ci in infos)
      {
        // Numbering follows the order of collection, which includes only Completed or Ready items
        // and only checked sub-items. With AutoNumberTracks on, three infos get 1, 2 and 3; with
        // it off, every info gets 1.
        l_ci.Track = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AutoNumberTracks.ToString()) ? nextTrack++ : 1;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IList<ConversionInfo> CollectConversions(IList<DliItem> convItems, out TagsFormStateData stateData)
    {
      if (Log.IsDebugEnabled)
        Log.Debug("Main::GetSubscriptionConversionInfos");

      List<ConversionInfo> l_subscr_infos = new List<ConversionInfo>();

      stateData = null;
      // State data is produced only for a single multi-item that has a ConvItem; otherwise it
      // stays null. The object is the item's own StateData, so the three flags set below change it
      // in place.
      if ((convItems.Count == 1 && convItems[0].IsMultiItem))
      {
        if ((convItems[0].UserData as DliItemInfo).ConvItem != null)
        {
          stateData = (convItems[0].UserData as DliItemInfo).ConvItem.StateData;
          stateData.AutoNumberTracks = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AutoNumberTracks.ToString());
          stateData.UseYear = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString());
          stateData.UseTitle = GetProvider().getBool(Main.PreferenceKeys.UseYTTitle.ToString());
        }
      }

      foreach (DliItem l_di in convItems)
      {
        // Items in any state other than Completed or Ready contribute nothing.
        if (l_di.State != DliItem.ItemState.Completed && l_di.State != DliItem.ItemState.Ready)
          continue;

        if (l_di.IsMultiItem)
        {
          // Only checked sub-items are collected, unlike ApplyTagsToItems, which touches all
          // sub-items. For example, a multi-item with 3 of 5 sub-items checked plus one ready
          // single item yields 4 infos.
          foreach (DliItem l_subItem in (l_di.UserData as DliItemInfo).CheckedSubItems)
          {
            if ((l_subItem.UserData as DliItemInfo).ConvItem != null)
            {
              ConversionInfo l_ci = (l_subItem.UserData as DliItemInfo).ConvItem.Info as ConversionInfo;

              if (l_ci != null)
                l_subscr_infos.Add(l_ci);
            }
          }
        }
        else
        {
          if ((l_di.UserData as DliItemInfo).ConvItem != null)
          {
            ConversionInfo l_ci = (l_di.UserData as DliItemInfo).ConvItem.Info as ConversionInfo;

            if (l_ci != null)
              l_subscr_infos.Add(l_ci);
          }
        }
      }

      return l_subscr_infos;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplyConversionInfos(IList<ConversionInfo> infos, TagsFormStateData stateData = null)
    {
      if (Log.IsDebugEnabled)
        Log.Debug("Main::ReplaceSubscriptionConversionInfos");

      int pos = 0;

      // infos[0] is read unconditionally, so the list must be non-empty. The artwork preference is
      // taken from the first info alone.
      GetProvider().set(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString(), infos[0].AttachPicture);

      // Infos are handed out in order across the current selection, and pos is shared between
      // items. Items left when the list runs out keep their Info, and surplus infos are ignored.
      // For example, 2 infos and one selected multi-item with 3 sub-items leave the third sub-item
      // unchanged.
      foreach (DliItem l_di in downloadView.SelectedItems)
      {
        if (l_di.IsMultiItem)
        {
          foreach (DliItem l_subItem in (l_di.UserData as DliItemInfo).SubItems)
          {
            if (pos < infos.Count)
              (l_subItem.UserData as DliItemInfo).ConvItem.Info = infos[pos++];
          }

          if (stateData != null)
            (l_di.UserData as DliItemInfo).ConvItem.StateData = new TagsFormStateData(stateData);
        }
        else
        {
          if (pos < infos.Count)
            (l_di.UserData as DliItemInfo).ConvItem.Info = infos[pos++];
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void QueryCancelState(out bool e)
    {
      object o;

      // The default is false, so a DummyExtender or a null Cancel value means not cancelled.
      e = false;

      // The extender is notified first, and then its Cancel property is read.
      appExtender.DoAction(AlnoZa.AppFxApi.Defs.ACT.OnMainAction, this, null, null, null);

      if (!(appExtender is DummyExtender))
      {
        o = appExtender.Get(AlnoZa.AppFxApi.Defs.PN.Cancel);

        e = o != null && (bool)o;
      }
    }

    #endregion Download Implementation

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateAutoStart()
    {
      // The existing entry is looked up under appAsmName, while the writes below use Id.
      string l_sCurrentSS = Regedit.ReadString(false, AlnoZa.Utils.Programs.STARTUP_REG_KEY, appAsmName, "");

      bool l_bAutoStart = GetProvider().Get(AlnoZa.AppFxApi.Defs.PN.AutoStart.ToString(), false);

      // An entry is created only when none exists and auto-start is on, and removed only when one
      // exists and auto-start is off. An existing entry is not rewritten, even if its path
      // differs.
      if (string.IsNullOrEmpty(l_sCurrentSS))
      {
        if (l_bAutoStart)
        {
          Regedit l_r = new Regedit(AlnoZa.Utils.Programs.STARTUP_REG_KEY);

          l_r.Open(true);

          // The value stored is the first executable path.
          l_r.SetValue(Id, DefaultProviderStatics.AppExecutableFilesPaths[0]);
        }
      }
      else if (!l_bAutoStart)
      {
        Regedit l_r = new Regedit(AlnoZa.Utils.Programs.STARTUP_REG_KEY);

        l_r.Open(true);

        l_r.DeleteValue(Id, false);
      }
    }
  }
}
