namespace FreeAllDownload
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.Net;
  using System.Windows.Forms;

  using AlnoZa.AppFx;
  using AlnoZa.Controls;
  using AlnoZa.Presets;
  using AlnoZa.VideoUtils;
  using AlnoZa.AppFxApi;
  using AlnoZa.YouTubeResources;
  using AlnoZa.Utils;
  using AlnoZa.SubscriptionMgr2;
  using AlnoZa.DialogForms;

  using DownloadHelpers;
  
  public partial class Main : DvsMain
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CancelItem(DliItem item, bool flag)
    {
      DliItemInfo info;

      if(Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(17594));
      }
      if(!DownloadHelper.TryGetItemInfo(item, out info))
      {
        return;
      }
      // reset is false here so that the states set below are not overwritten by ResetItemState.
      CleanUpItem(item, false);
      if(item.IsMultiItem && info.SubItems != null && info.SubItems.Count > 0)
      {
        bool anyCompleted = false;

        foreach(DliItem subItem in info.SubItems)
        {
          if(subItem.State == DliItem.ItemState.Completed)
          {
            anyCompleted = true;
            continue;
          }
          if(subItem.State == DliItem.ItemState.Failed)
          {
            continue;
          }
          subItem.State = DliItem.ItemState.Cancelled;
          UpdateItemView(subItem);
        }
        // Completed and Failed sub-items are left as they were, so only the ones still pending
        // count as cancelled.
        item.State = anyCompleted ? DliItem.ItemState.PartiallyCompleted : DliItem.ItemState.Stopped;
      }
      else
      {
        item.State = DliItem.ItemState.Cancelled;
      }
      UpdateItemView(item);
      UpdateItemStatus(item);
      downloadView.Refresh(true);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CleanUpItem(DliItem item, bool reset = true)
    {
      if(Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(17630));
      }
      GetVideoDownloadHelper().RemoveTask(item, false);
      if(item.IsMultiItem)
      {
        foreach(DliItem subItem in (item.UserData as DliItemInfo).CheckedSubItems)
        {
          if(subItem.State == DliItem.ItemState.Converting)
          {
            GetMediaConverter().removeTask(subItem.UserData);
          }
          if(IsIncomplete(subItem))
          {
            // Each delete is tried on its own so that a missing or locked download file does not
            // stop the converted file from being deleted.
            try
            {
              File.Delete((subItem.UserData as DliItemInfo).OutputFileNameAfterDownloading);
            }
            catch
            {
            }
            try
            {
              File.Delete((subItem.UserData as DliItemInfo).OutputFileNameAfterConversion);
            }
            catch
            {
            }
          }
        }
        DownloadHelper.CleanDownloadFolder((item.UserData as DliItemInfo).OutputFolder, false);
      }
      else
      {
        GetMediaConverter().removeTask(item.UserData);
        try
        {
          File.Delete((item.UserData as DliItemInfo).OutputFileNameAfterDownloading);
        }
        catch
        {
        }
        try
        {
          File.Delete((item.UserData as DliItemInfo).OutputFileNameAfterConversion);
        }
        catch
        {
        }
      }
      if(reset)
      {
        // Passing 0 resets the whole item and all of its checked sub-items rather than a single
        // sub-item.
        ResetItemState(item, 0);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ResetItemState(DliItem item, ulong subItemId)
    {
      DliItemInfo info;
      DliItem subItem;

      if(Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(17680));
      }
      info = null;
      if(!DownloadHelper.TryGetItemInfo(item, out info))
      {
        return;
      }
      if(!item.IsMultiItem)
      {
        item.State = info.ItemsReadyToDownload ? DliItem.ItemState.Ready : DliItem.ItemState.NotReady;
        item.Progress = 0f;
        return;
      }
      if(subItemId > 0 && DownloadHelper.TryFindItemById(subItemId, info.SubItems, out subItem))
      {
        subItem.State = DliItem.ItemState.Ready;
        subItem.Progress = 0f;
        return;
      }
      if(subItemId > 0)
      {
        return;
      }
      // A multi-item is Ready only when VideoCount is above zero. A single item depends on
      // ItemsReadyToDownload instead.
      item.State = item.VideoCount > 0 ? DliItem.ItemState.Ready : DliItem.ItemState.NotReady;
      item.Progress = 0f;
      foreach(DliItem child in info.CheckedSubItems)
      {
        // Sub-items of Kind 0 are reset even when they are not incomplete.
        if(IsIncomplete(child) || child.Kind == 0)
        {
          child.State = DliItem.ItemState.Ready;
          child.Progress = 0f;
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Version ParseVersion(string text)
    {
      Version version = null;

      if(string.IsNullOrEmpty(text))
      {
        return null;
      }
      try
      {
        version = new Version(text);
      }
      catch
      {
        try
        {
          version = new Version(text.Replace(',', '.'));
        }
        catch(Exception ex)
        {
          Log.Error(string.Concat(new string[] { StringTable.StringTable.Get(17732), ex.ToString(), StringTable.StringTable.Get(17774), text, StringTable.StringTable.Get(17782) }));
        }
      }
      return version;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private int MoveFileReplacing(string source, string destination, bool askOnAccessDenied = true)
    {
      Log.Debug(StringTable.StringTable.Get(17788));
      if(!File.Exists(source))
      {
        return 1;
      }
      try
      {
        if(File.Exists(destination))
        {
          File.Delete(destination);
        }
        File.Move(source, destination);
      }
      catch(UnauthorizedAccessException ex)
      {
        if(askOnAccessDenied)
        {
          Invoke(new MethodInvoker(OnAccessDenied));
        }
        Log.Error(StringTable.StringTable.Get(17826) + ex.ToString());
        return 2;
      }
      catch(Exception ex)
      {
        Log.Error(StringTable.StringTable.Get(17868) + ex.ToString());
        return 3;
      }
      return 0;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string FetchUpdateDirectory()
    {
      string content = null;

      try
      {
        using(WebClient client = new WebClient())
        {
          WebProxy proxy = GetWebProxy();
          if(proxy != null)
          {
            client.Proxy = proxy;
          }
          content = client.DownloadString(DvsUrls.UpdateDirectoryUrl + StringTable.StringTable.Get(17908));
        }
      }
      catch(Exception ex)
      {
        if(Log != null)
        {
          Log.Error(StringTable.StringTable.Get(17928) + ex.ToString());
        }
        content = null;
      }
      return content;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CheckForUpdates(object silent)
    {
      UpdateCheckContext context = new UpdateCheckContext();
      string directory, versionInfo, storedId, currentId, latestVersionText, installedVersionText;
      Version installedVersion, latestVersion;
      int index;
      bool isOutdated;

      context.owner = this;
      if(Log != null)
      {
        Log.Debug(StringTable.StringTable.Get(17982));
      }
      context.silent = (bool)silent;
      directory = FetchUpdateDirectory();
      if(string.IsNullOrEmpty(directory))
      {
        return;
      }
      versionInfo = null;
      // The text before '#' holds the version info and the text after it is an id. When the id
      // differs from the one stored in the registry, the new id is saved and the owner is told.
      index = directory.IndexOf('#');
      if(index != -1)
      {
        versionInfo = directory.Substring(0, index);
        storedId = null;
        try
        {
          storedId = Regedit.ReadString(false, StringTable.StringTable.Get(18018), StringTable.StringTable.Get(18080), null);
        }
        catch
        {
        }
        currentId = directory.Substring(index + 1);
        if(currentId != storedId)
        {
          lock(cachedState)
          {
            Regedit.WriteValue(false, StringTable.StringTable.Get(18098), StringTable.StringTable.Get(18160), currentId);
            Invoke(new MethodInvoker(context.OnUpdateDirectoryChanged));
          }
        }
      }
      // versionInfo is only assigned when '#' was found.
      index = versionInfo.IndexOf(StringTable.StringTable.Get(18178));
      latestVersionText = null;
      if(index != -1)
      {
        // The latest version is the text before the separator. When there is no separator,
        // latestVersionText stays null and ParseVersion makes the method return early.
        latestVersionText = versionInfo.Substring(0, index);
      }
      installedVersionText = Regedit.ReadString(true, Programs.DVS_REG_ROOT, Programs.RVN.Version.ToString(), "");
      installedVersion = ParseVersion(installedVersionText);
      if(installedVersion == null)
      {
        return;
      }
      latestVersion = ParseVersion(latestVersionText);
      if(latestVersion == null)
      {
        return;
      }
      // Version.CompareTo compares component by component, so 1.10 is newer than 1.9.
      isOutdated = installedVersion.CompareTo(latestVersion) < 0;
      if(Log != null)
      {
        Log.Debug(StringTable.StringTable.Get(18184) + installedVersionText);
        Log.Debug(StringTable.StringTable.Get(18226) + latestVersionText);
      }
      if(isOutdated)
      {
        Invoke(new MethodInvoker(OnNewVersionAvailable));
      }
      // Reached only when both versions parsed. Every earlier return leaves readySignal unset.
      readySignal.Set();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SelectPreset(int index)
    {
      Preset preset = presets.Presets[index];
      int categoryIndex, presetIndex;

      if(appExtender is DummyExtender)
      {
        // The combo box is offset by one from presets.Presets. If index + 1 is out of range,
        // selection falls back to the first entry.
        comboBoxPresets.SelectedIndex = comboBoxPresets.Items.Count > index + 1 ? index + 1 : 0;
        return;
      }
      categoryIndex = presets.Categories.IndexOf(preset.Category);
      // The last category and preset are saved only when found, so a preset missing from its
      // category leaves the earlier saved value in place.
      if(categoryIndex >= 0)
      {
        GetProvider().set(Defs.PN.LastCategoryIndex.ToString(), categoryIndex);
      }
      presetIndex = GetPresetsInCategory(categoryIndex).IndexOf(preset);
      if(presetIndex >= 0)
      {
        GetProvider().set(Defs.PN.LastPresetIndex.ToString(), presetIndex);
      }
      appExtender.DoAction(Defs.ACT.OnPresetChanged, this, presets, null, null);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IList<Preset> GetPresetsInCategory(int categoryIndex)
    {
      if(Log.IsTraceEnabled)
      {
        Log.Trace(StringTable.StringTable.Get(18256));
      }
      IList<Preset> result = new List<Preset>();
      string category = presets.Categories[categoryIndex];
      foreach(Preset preset in presets.Presets)
      {
        if(preset.Category == category)
        {
          result.Add(preset);
        }
      }
      return result;
    }
  }
}
