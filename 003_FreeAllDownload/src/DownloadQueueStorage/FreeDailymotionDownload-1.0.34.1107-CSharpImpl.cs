/*
 * Saves a download queue and a list of popular entries as XML files in a folder under a given base
 * folder, and loads them back. Saving goes through WriteQueueFile: it writes completed items from
 * flatItems and rootItems, then earlier entries of the shared DliItemCollection, each through
 * WriteItem. Loading walks a file node by node with one shared XmlTextReader, passing through
 * ReadItems, ReadItem and the playlist readers. Along the way it collects URLs of Ready items into
 * urls and rebuilds Completed items into flatItems. LoadFromBackupFile creates urls and rewrites
 * the completed items it read into the file Load reads. The popular list has its own path,
 * SavePopularItems and LoadFromTempFile.
 */
namespace DownloadQueueStorage {
  using AlnoZa.AppFx;
  using AlnoZa.Controls.Dl2View;
  using AlnoZa.Utils;
  using Downloader.Core;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Threading;
  using System.Windows.Forms;
  using System.Xml;
  
  internal class DownloadListStorage {
    /// <summary>
    /// Element and attribute names used in every file this class reads and writes; the static
    /// constructor fills them from the string resource table, so reader and writer always agree on
    /// the same names.
    /// </summary>
    public static readonly string QueueElementName;
    public static readonly string RootAttributeName;
    public static readonly string ItemElementName;
    public static readonly string VideoElementName;
    public static readonly string PlaylistElementName;
    public static readonly string KnownElementName2;
    public static readonly string KnownElementName3;
    public static readonly string KnownElementName4;
    public static readonly string KnownElementName5;
    public static readonly string KnownElementName6;
    public static readonly string ReservedAttributeName;
    public static readonly string VideoCountAttributeName;
    public static readonly string CheckedVideoCountAttributeName;
    public static readonly string EstimatedSizeAttributeName;
    public static readonly string DefaultFormatAttributeName;
    public static readonly string KindAttributeName;
    public static readonly string StateAttributeName;
    public static readonly string StatusAttributeName;
    public static readonly string UrlAttributeName;
    public static readonly string TitleAttributeName;
    public static readonly string DurationAttributeName;
    public static readonly string SelectedFormatAttributeName;
    public static readonly string ImagePathAttributeName;
    public static readonly string OutputFileAttributeName;
    public static readonly string CheckedAttributeName;
    public static readonly string LastErrorAttributeName;
    public static readonly string LastErrorMessageAttributeName;
    public static readonly string DownloadDateAttributeName;
    public static readonly string CultureAttributeName;
    public static readonly string GroupIdAttributeName;
    public static readonly string ImageResourceAttributeName;
    public static readonly string CategoryAttributeName;
    
    /// <summary>
    /// Top-level queue items. WriteQueueFile saves the completed ones, and entries of
    /// itemCollection found here are not written a second time.
    /// </summary>
    public List<DliItem> rootItems = new List<DliItem>();
    /// <summary>
    /// Completed items rebuilt by ReadItem while loading. The load methods clear it whenever a read
    /// fails.
    /// </summary>
    public List<DliItem> flatItems = new List<DliItem>();
    /// <summary>
    /// Popular entries filled by LoadFromTempFile and written by SavePopularItems.
    /// </summary>
    public List<MediaFormatHelper.PopularListItem> popularItems = new List<MediaFormatHelper.PopularListItem>();
    
    /// <summary>
    /// Static and created by the first constructor call, so every instance shares one logger.
    /// </summary>
    private static ILogWriter log;
    private static readonly string StorageFolderName;
    private static readonly string TempFilePrefix;
    private static readonly string FormatVersion;
    private static readonly string DateFormat;
    
    /// <summary>
    /// Set by SetChangedFlag/SetChangedState and by ReadItem when a completed item is loaded;
    /// cleared by ClearState and EmptyStorageFolder.
    /// </summary>
    private bool changed;
    private string storageFolder;
    private string backupFilePath;
    private string tempFilePath;
    private string currentFilePath;
    /// <summary>
    /// One reader shared by all Read* helpers. Each helper expects it already positioned by the
    /// previous step, so they must run in the order the load methods call them.
    /// </summary>
    private XmlTextReader reader;
    /// <summary>
    /// Created only by LoadFromBackupFile; ReadItem appends to it and GetUrls/JoinUrls read it, so
    /// those need LoadFromBackupFile to have run first.
    /// </summary>
    private List<string> urls;
    /// <summary>
    /// The live collection passed to the constructor. WriteQueueFile indexes into it to save
    /// entries that precede the current item.
    /// </summary>
    private DliItemCollection itemCollection;
    /// <summary>
    /// Taken by Load, LoadFromBackupFile and WriteQueueFile. LoadFromBackupFile calls
    /// WriteQueueFile while holding it, which works because C# lock is reentrant on the same
    /// thread.
    /// </summary>
    private object fileLock = new object();
    /// <summary>
    /// Marks where WriteQueueFile starts walking itemCollection backwards; null means start from
    /// the last entry.
    /// </summary>
    private DliItem currentItem;
    
    public DliItem GetCurrentItem() {
      return currentItem;
    }
    
    public void SetCurrentItem(DliItem item) {
      currentItem = item;
    }
    
    /// <summary>
    /// True when there are unsaved changes or at least one root item; a null rootItems counts as no
    /// items.
    /// </summary>
    public bool HasItemsOrChanges() {
      if (changed) {
        return true;
      }
      else {
        if (rootItems != null) {
          if (rootItems.Count > 0) {
            return true;
          }
        }
      }
      return false;
    }
    
    public void SetChangedFlag(bool value) {
      changed = value;
    }
    
    /// <summary>
    /// Looks for any Completed root item first. If none is found, the result falls back to the
    /// changed flag, so an empty list with changed set still returns true.
    /// </summary>
    public bool HasCompletedItems() {
      if (rootItems != null && rootItems.Count > 0) {
        foreach (DliItem item in rootItems) {
          if (item.State == DliItem.ItemState.Completed) {
            return true;
          }
        }
      }
      return changed;
    }
    
    /// <summary>
    /// Same effect as SetChangedFlag; both only assign the flag.
    /// </summary>
    public void SetChangedState(bool value) {
      changed = value;
    }
    
    /// <summary>
    /// Builds three file paths inside the storage folder: the file Save2 writes, the popular-list
    /// file and the file Load reads. If the first or second file is missing, it tries to adopt an
    /// older storage folder from an application-data location.
    /// </summary>
    public DownloadListStorage(DliItemCollection items, string baseFolder) {
      if (log == null) {
        log = Logger.GetLogger(typeof(DownloadListStorage).Name);
      }
      itemCollection = items;
      // storageFolder is baseFolder plus StorageFolderName, and every file and saved thumbnail
      // lives inside it.
      storageFolder = Path.Combine(baseFolder, StorageFolderName);
      backupFilePath = Path.Combine(storageFolder, StorageFolderName + StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69212));
      tempFilePath = Path.Combine(storageFolder, TempFilePrefix + StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69224));
      currentFilePath = Path.Combine(storageFolder, StorageFolderName + StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69236));
      // Runs only when the file Save2 writes is absent, so an existing queue is never replaced by
      // the older folder.
      if (!File.Exists(backupFilePath)) {
        try {
          string oldRoot = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69256)) + StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69272);
          // Strips trailing separator characters before Path.GetFileName, because a path ending in
          // a separator would give an empty last segment.
          string baseName = Path.GetFileName(baseFolder.EndsWith(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69278)) ? baseFolder.TrimEnd(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69284).ToCharArray()) : baseFolder);
          string oldFolder = Path.Combine(Path.Combine(oldRoot, baseName), StorageFolderName);
          string oldFile = Path.Combine(oldFolder, StorageFolderName + StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69290));
          if (File.Exists(oldFile)) {
            // Moves the whole older folder, not just the file, and any failure here is logged and
            // construction continues.
            Directory.Move(oldFolder, storageFolder);
          }
        } catch (Exception ex) {
          log.Error(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69302) + ex.Message);
        }
      }
      // Same adoption step, keyed on the popular-list file instead, so a folder that holds only
      // that file is also picked up.
      if (!File.Exists(tempFilePath)) {
        try {
          string oldRoot = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69378)) + StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69394);
          string baseName = Path.GetFileName(baseFolder.EndsWith(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69400)) ? baseFolder.TrimEnd(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69406).ToCharArray()) : baseFolder);
          string oldFolder = Path.Combine(Path.Combine(oldRoot, baseName), StorageFolderName);
          string oldFile = Path.Combine(oldFolder, TempFilePrefix + StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69412));
          if (File.Exists(oldFile)) {
            Directory.Move(oldFolder, storageFolder);
          }
        } catch (Exception ex) {
          log.Error(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69424) + ex.Message);
        }
      }
    }
    
    public string GetTempFilePath() {
      return tempFilePath;
    }
    
    /// <summary>
    /// Read-only view over urls; throws if urls has not been created by LoadFromBackupFile.
    /// </summary>
    public IList<string> GetUrls() {
      return urls.AsReadOnly();
    }
    
    /// <summary>
    /// Joins urls with the resource separator, added only once result is non-empty. For ["a","b"]
    /// this gives "a", the separator, then "b"; an empty list returns null, not an empty string.
    /// </summary>
    public string JoinUrls() {
      string result = null;
      foreach (string url in urls) {
        if (!string.IsNullOrEmpty(result)) {
          result += StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69500);
        }
        result += url;
      }
      return result;
    }
    
    /// <summary>
    /// Resets in-memory state only; files on disk are untouched. EmptyStorageFolder is the
    /// counterpart that clears the disk.
    /// </summary>
    public void ClearState() {
      changed = false;
      rootItems.Clear();
      flatItems.Clear();
      SetCurrentItem(null);
    }
    
    public void EmptyStorageFolder() {
      if (log.IsInfoEnabled) {
        log.Info(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69506));
      }
      // Removes everything in the storage folder, including saved thumbnails, and then marks the
      // state unchanged.
      FileUtils.EmptyDirectory(storageFolder, null);
      changed = false;
    }
    
    /// <summary>
    /// Rebuilds flatItems from the file written by LoadFromBackupFile; returns at once if that file
    /// does not exist.
    /// </summary>
    public void Load() {
      if (log.IsDebugEnabled) {
        log.Debug(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69548));
      }
      if (!File.Exists(currentFilePath)) {
        return;
      }
      lock (fileLock) {
        try {
          // Prohibiting DTDs makes a file that declares one fail while reading instead of being
          // processed.
          reader = new XmlTextReader(currentFilePath) { DtdProcessing = DtdProcessing.Prohibit };
        } catch (Exception ex) {
          if (log.IsWarningEnabled) {
            log.Warning(string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69600), ex.Message));
          }
        }
        try {
          try {
            // The file must start with an XML declaration, then the queue root element, then its
            // items; each helper throws XmlException when its part is out of place.
            ReadXmlDeclaration();
            ReadStartElement(QueueElementName);
            ReadItems();
          } catch (XmlException ex) {
            if (log.IsWarningEnabled) {
              log.Warning(string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69758), ex.Message));
            }
            // Items read before the error are dropped, so a partly broken file loads as empty
            // rather than half-filled.
            flatItems.Clear();
          } catch (Exception ex) {
            if (log.IsWarningEnabled) {
              log.Warning(string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(69916), ex.Message));
            }
            flatItems.Clear();
          }
        } finally {
          // Always closes the reader, whether the read succeeded or failed.
          reader.Close();
        }
      }
    }
    
    /// <summary>
    /// Refills popularItems from the popular-list file. Unlike the queue loaders it does not take
    /// fileLock.
    /// </summary>
    public void LoadFromTempFile() {
      if (log.IsDebugEnabled) {
        log.Debug(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70038));
      }
      if (!File.Exists(tempFilePath)) {
        return;
      }
      try {
        reader = new XmlTextReader(tempFilePath) { DtdProcessing = DtdProcessing.Prohibit };
      } catch (Exception ex) {
        if (log.IsWarningEnabled) {
          log.Warning(string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70090), ex.Message));
        }
      }
      try {
        try {
          popularItems.Clear();
          ReadXmlDeclaration();
          // The root and each entry share ItemElementName, matching what SavePopularItems writes.
          ReadStartElement(ItemElementName);
          while (reader.Read()) {
            XmlNodeType nodeType = reader.NodeType;
            if (nodeType == XmlNodeType.Element) {
              // Any other element name aborts the whole load; end elements and text-free nodes are
              // passed over by the loop.
              if (reader.Name.Equals(ItemElementName)) {
                ReadPopularItem();
              }
              else {
                throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70248) + reader.Name);
              }
            }
          }
        } catch (XmlException ex) {
          if (log.IsWarningEnabled) {
            log.Warning(string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70302), ex.Message));
          }
          // On failure, whatever was read of popularItems before the error is dropped.
          popularItems.Clear();
        } catch (Exception ex) {
          if (log.IsWarningEnabled) {
            log.Warning(string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70460), ex.Message));
          }
          popularItems.Clear();
        }
      } finally {
        reader.Close();
      }
    }
    
    /// <summary>
    /// Reads the file Save2 writes and splits it: URLs of Ready items go to a fresh urls list, and
    /// Completed items go to flatItems. It then writes those completed items to the file Load reads
    /// and clears flatItems.
    /// </summary>
    public void LoadFromBackupFile() {
      if (log.IsDebugEnabled) {
        log.Debug(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70582));
      }
      lock (fileLock) {
        try {
          // No existence check here, unlike Load; a missing file makes the reader fail on its
          // first read, which is then caught below.
          reader = new XmlTextReader(backupFilePath) { DtdProcessing = DtdProcessing.Prohibit };
        } catch (Exception ex) {
          if (log.IsErrorEnabled) {
            log.Error(string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70634), ex.Message));
          }
        }
        try {
          try {
            urls = new List<string>();
            flatItems.Clear();
            ReadXmlDeclaration();
            ReadStartElement(QueueElementName);
            ReadItems();
            // toCurrentFile=true writes only flatItems, skipping rootItems and itemCollection, so
            // the target file ends up with exactly the completed entries just read.
            WriteQueueFile(true);
            // Cleared after writing so the later Load call fills flatItems again from the new file
            // without duplicates.
            flatItems.Clear();
          } catch (XmlException ex) {
            if (log.IsWarningEnabled) {
              log.Warning(string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70792), ex.Message));
            }
            flatItems.Clear();
          } catch {
            if (log.IsWarningEnabled) {
              log.Warning(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(70950));
            }
            flatItems.Clear();
          }
        } finally {
          reader.Close();
        }
      }
    }
    
    /// <summary>
    /// Reads the very first node; anything but an XML declaration there rejects the file.
    /// </summary>
    void ReadXmlDeclaration() {
      reader.Read();
      if (reader.NodeType != XmlNodeType.XmlDeclaration) {
        throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71032));
      }
    }
    
    /// <summary>
    /// IsStartElement calls MoveToContent, which skips whitespace and comments, so formatting
    /// between the declaration and the root does not cause a rejection.
    /// </summary>
    void ReadStartElement(string name) {
      reader.Read();
      if (!reader.IsStartElement(name)) {
        throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71094) + name);
      }
    }
    
    /// <summary>
    /// Walks every node up to the end of the file. Known item elements go to ReadItem, which may
    /// consume their children. An element named ItemElementName is accepted without action, and the
    /// closing queue element only sets endFound.
    /// </summary>
    void ReadItems() {
      bool endFound = false;
      while (reader.Read()) {
        XmlNodeType nodeType = reader.NodeType;
        if (nodeType == XmlNodeType.Element) {
          if (IsKnownElement(reader.Name)) {
            int kind;
            // A missing or non-numeric kind becomes 0 (see ParseInt), so such an entry is read as
            // a single video.
            ParseInt(reader.GetAttribute(KindAttributeName), out kind);
            ReadItem(kind);
          }
          else if (!reader.Name.Equals(ItemElementName)) {
            throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71164) + reader.Name);
          }
        }
        else if (nodeType == XmlNodeType.EndElement) {
          if (!IsKnownElement(reader.Name) && !reader.Name.Equals(ItemElementName)) {
            if (!reader.Name.Equals(QueueElementName)) {
              throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71218) + reader.Name);
            }
            // Reading continues past the closing queue element until the reader reaches end of
            // file; endFound only records that it was seen.
            endFound = true;
          }
        }
        else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace) {
          // Text, CDATA and other node types are not part of the format and abort the read.
          throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71268) + reader.NodeType.ToString());
        }
        // Pumps the Windows Forms message queue once per node so the UI keeps responding while a
        // long file loads.
        Application.DoEvents();
      }
      // A file cut off before its closing queue element is rejected even if every item parsed.
      if (!endFound) {
        throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71314));
      }
    }
    
    /// <summary>
    /// Keeps items by state: Ready entries contribute only their URL, and Completed entries become
    /// DliItems in flatItems. Failed and Cancelled entries, and unknown states that ParseItemState
    /// maps to Ready, follow these same rules.
    /// </summary>
    void ReadItem(int kind) {
      DliItem.ItemState state = ParseItemState(reader.GetAttribute(StateAttributeName));
      if (state == DliItem.ItemState.Ready) {
        urls.Add(reader.GetAttribute(UrlAttributeName));
        if (kind > 0) {
          // Consumes the playlist's child elements so ReadItems does not treat them as top-level
          // items.
          SkipPlaylist();
        }
        return;
      }
      // Failed and Cancelled entries are dropped here without reading their attributes.
      if (state != DliItem.ItemState.Completed) {
        return;
      }
      // Loading any completed item marks the state as changed, which HasItemsOrChanges and
      // HasCompletedItems report.
      SetChangedFlag(true);
      string url = reader.GetAttribute(UrlAttributeName);
      DliItem item = new DliItem(url);
      item.State = state;
      // kind 0 is a single video and kind 1 a playlist; any other kind keeps only its URL and
      // state.
      if (kind == 0) {
        ReadItemAttributes(item, false);
      }
      else if (kind == 1) {
        ReadPlaylistItems(item);
      }
      flatItems.Add(item);
    }
    
    /// <summary>
    /// Builds one popular entry from the current element. Entries whose lower-cased title contains
    /// the resource string are skipped.
    /// </summary>
    void ReadPopularItem() {
      string url = reader.GetAttribute(UrlAttributeName);
      string title = reader.GetAttribute(TitleAttributeName);
      if (title.ToLower().Contains(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71412))) {
        return;
      }
      string groupIdText = reader.GetAttribute(GroupIdAttributeName);
      string imageResourceName = reader.GetAttribute(ImageResourceAttributeName);
      string categoryText = reader.GetAttribute(CategoryAttributeName);
      uint groupId = 0;
      // TryParse leaves 0 when the attribute is missing or not a number, so such entries get group
      // 0 and the category whose value is 0.
      uint.TryParse(groupIdText, out groupId);
      uint category = 0;
      uint.TryParse(categoryText, out category);
      MediaFormatHelper.PopularListItem popularItem = new MediaFormatHelper.PopularListItem(url, title, groupId, (MediaFormatHelper.PopularListCategory)category, imageResourceName);
      popularItems.Add(popularItem);
    }
    
    /// <summary>
    /// Returns DateTime.Now when the text is empty or fails to parse, so a completed item always
    /// gets some download date.
    /// </summary>
    DateTime ParseDate(string text) {
      if (string.IsNullOrEmpty(text)) {
        log.Debug(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71434));
        return DateTime.Now;
      }
      DateTime dateTime = DateTime.Now;
      CultureInfo cultureInfo = CultureInfo.InvariantCulture;
      // These five replacements rewrite the stored text before ParseExact, which matches
      // DateFormat exactly with the invariant culture.
      text = text.Replace(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71538), StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71544));
      text = text.Replace(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71550), StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71556));
      text = text.Replace(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71562), StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71568));
      text = text.Replace(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71574), StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71580));
      text = text.Replace(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71586), StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71592));
      try {
        // On failure dateTime keeps the DateTime.Now assigned above, and the exception is only
        // logged at debug level.
        dateTime = DateTime.ParseExact(text, DateFormat, cultureInfo);
      } catch (Exception ex) {
        log.Debug(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71598) + text + StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71660) + ex.ToString());
      }
      return dateTime;
    }
    
    /// <summary>
    /// Copies the current element's attributes into item and attaches a new DliItemInfo as
    /// UserData. The culture attribute is read but its value is discarded.
    /// </summary>
    void ReadItemAttributes(DliItem item, bool belongsToPlaylist) {
      string title = reader.GetAttribute(TitleAttributeName);
      string duration = reader.GetAttribute(DurationAttributeName);
      string format = reader.GetAttribute(SelectedFormatAttributeName);
      string downloadDate = reader.GetAttribute(DownloadDateAttributeName);
      reader.GetAttribute(CultureAttributeName);
      string imagePath = reader.GetAttribute(ImagePathAttributeName);
      string status = reader.GetAttribute(StatusAttributeName);
      string outputFile = reader.GetAttribute(OutputFileAttributeName);
      string lastErrorMessage = reader.GetAttribute(LastErrorMessageAttributeName);
      string estimatedSize = reader.GetAttribute(EstimatedSizeAttributeName);
      uint lastError = 0;
      TimeSpan durationSpan = TimeSpan.FromSeconds(0.0);
      item.Title = title;
      item.EstimatedSize = estimatedSize;
      item.ImagePath = imagePath;
      try {
        uint.TryParse(reader.GetAttribute(LastErrorAttributeName), out lastError);
        // TimeSpan.TryParse yields zero on bad input, so an unreadable duration becomes 0 seconds.
        TimeSpan.TryParse(duration, out durationSpan);
      } catch {
      }
      // Truncated to whole seconds: a stored "00:01:30.7" becomes 90.
      item.Duration = (int)durationSpan.TotalSeconds;
      item.SelectedFormat = format;
      DliItemInfo info = new DliItemInfo();
      info.InfoDetectedSuccessfully = true;
      info.BelongsToPlaylist = belongsToPlaylist;
      info.OutputFileNameAfterDownloading = outputFile;
      info.DownloadDate = ParseDate(downloadDate);
      // Only playlist children carry their own checked flag and state; for a top-level video the
      // state set by ReadItem is kept.
      if (belongsToPlaylist) {
        int isChecked;
        ParseInt(reader.GetAttribute(CheckedAttributeName), out isChecked);
        // Only "1" counts as checked; a missing attribute parses to 0 and gives unchecked.
        item.Checked = isChecked == 1;
        item.State = ParseItemState(reader.GetAttribute(StateAttributeName));
      }
      item.Status = status;
      // A failed item with no status text gets the "no video" status, which the next check then
      // marks as fatal.
      if (item.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(item.Status)) {
        item.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
      }
      // Any of these three status texts marks the item as fatally failed, whatever its state.
      if (item.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload)
          || item.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError)
          || item.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError)) {
        item.IsFailedFatally = true;
      }
      info.LastError = lastError;
      info.LastErrorMessage = lastErrorMessage;
      item.UserData = info;
    }
    
    /// <summary>
    /// Fills a playlist from its element and then from its child elements. Every child must be a
    /// known element and becomes a sub-item with its own state and checked flag.
    /// </summary>
    void ReadPlaylistItems(DliItem playlist) {
      DliItemInfo info = ReadPlaylistInfo(playlist);
      // Checked after ReadPlaylistInfo, which only calls GetAttribute and so leaves the reader on
      // the playlist element; a self-closing playlist has no children to read.
      if (reader.IsEmptyElement) {
        return;
      }
      while (reader.Read()) {
        XmlNodeType nodeType = reader.NodeType;
        if (nodeType == XmlNodeType.Element) {
          if (!IsKnownElement(reader.Name)) {
            throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71676) + reader.Name);
          }
          // Sub-item URLs come from the attribute named by this resource string, not from
          // UrlAttributeName.
          DliItem subItem = new DliItem(reader.GetAttribute(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71666)));
          ReadItemAttributes(subItem, true);
          info.AddSubItem(subItem);
        }
        else if (nodeType == XmlNodeType.EndElement) {
          // Returning on the closing playlist element leaves the reader there, so ReadItems then
          // sees the next sibling.
          if (reader.Name == PlaylistElementName) {
            return;
          }
          if (reader.Name != VideoElementName) {
            throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71730) + reader.Name);
          }
        }
        else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace) {
          throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71780) + reader.NodeType.ToString());
        }
        Application.DoEvents();
      }
    }
    
    /// <summary>
    /// Sets the playlist's own fields from the current element and returns the DliItemInfo that its
    /// sub-items are added to.
    /// </summary>
    DliItemInfo ReadPlaylistInfo(DliItem playlist) {
      string title = reader.GetAttribute(TitleAttributeName);
      string imagePath = reader.GetAttribute(ImagePathAttributeName);
      string status = reader.GetAttribute(StatusAttributeName);
      string downloadDate = reader.GetAttribute(DownloadDateAttributeName);
      reader.GetAttribute(CultureAttributeName);
      string estimatedSize = reader.GetAttribute(EstimatedSizeAttributeName);
      string duration = reader.GetAttribute(DurationAttributeName);
      int videoCount = 0;
      int checkedVideoCount = 0;
      int defaultFormat = 0;
      string outputFile = reader.GetAttribute(OutputFileAttributeName);
      string format = reader.GetAttribute(SelectedFormatAttributeName);
      string lastErrorMessage = reader.GetAttribute(LastErrorMessageAttributeName);
      uint lastError = 0;
      TimeSpan durationSpan = TimeSpan.FromSeconds(0.0);
      try {
        uint.TryParse(reader.GetAttribute(LastErrorAttributeName), out lastError);
        int.TryParse(reader.GetAttribute(VideoCountAttributeName), out videoCount);
        int.TryParse(reader.GetAttribute(CheckedVideoCountAttributeName), out checkedVideoCount);
        int.TryParse(reader.GetAttribute(DefaultFormatAttributeName), out defaultFormat);
        TimeSpan.TryParse(duration, out durationSpan);
      } catch (Exception) {
      }
      // Kind is set here, so a playlist read back is marked as a playlist whichever known element
      // name it was stored under.
      playlist.Kind = DliItem.ItemKind.Playlist;
      playlist.Title = title;
      playlist.VideoCount = videoCount;
      playlist.CheckedVideoCount = checkedVideoCount;
      playlist.Duration = (int)durationSpan.TotalSeconds;
      playlist.EstimatedSize = estimatedSize;
      playlist.SelectedFormat = format;
      playlist.ImagePath = imagePath;
      playlist.State = ParseItemState(reader.GetAttribute(StateAttributeName));
      playlist.Status = status;
      if (playlist.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(playlist.Status)) {
        playlist.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
      }
      if (playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload)
          || playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError)
          || playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError)) {
        playlist.IsFailedFatally = true;
      }
      DliItemInfo info = new DliItemInfo();
      info.InfoDetectedSuccessfully = true;
      info.BelongsToPlaylist = false;
      info.ItemsReadyToDownload = true;
      // The same stored attribute is used as both output folder and output file name; WriteItem
      // saves info.OutputFileNameAfterDownloading into it.
      info.OutputFolder = outputFile;
      info.OutputFileNameAfterDownloading = outputFile;
      info.LastErrorMessage = lastErrorMessage;
      info.LastError = lastError;
      info.DefaultFormatForPlaylist = defaultFormat;
      info.DownloadDate = ParseDate(downloadDate);
      playlist.UserData = info;
      return info;
    }
    
    /// <summary>
    /// Reads past a Ready playlist's children, accepting only video start and end elements. It
    /// stops at the end element named by the resource string, and any other name aborts the load.
    /// </summary>
    void SkipPlaylist() {
      while (reader.Read()) {
        XmlNodeType nodeType = reader.NodeType;
        if (nodeType == XmlNodeType.Element) {
          if (reader.Name != VideoElementName) {
            throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71826) + reader.Name);
          }
        }
        else if (nodeType == XmlNodeType.EndElement) {
          if (reader.Name != VideoElementName) {
            if (reader.Name != StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71892)) {
              throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71912) + reader.Name);
            }
            return;
          }
        }
        else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace) {
          throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(71978) + reader.NodeType.ToString());
        }
      }
    }
    
    /// <summary>
    /// Compares against enum names case-sensitively. Null, unknown text and any state not listed
    /// here, such as Opening, all come back as Ready.
    /// </summary>
    DliItem.ItemState ParseItemState(string text) {
      if (DliItem.ItemState.Ready.ToString().Equals(text)) {
        return DliItem.ItemState.Ready;
      }
      else {
        if (DliItem.ItemState.Completed.ToString().Equals(text)) {
          return DliItem.ItemState.Completed;
        }
        else {
          if (DliItem.ItemState.Failed.ToString().Equals(text)) {
            return DliItem.ItemState.Failed;
          }
          else {
            if (DliItem.ItemState.Cancelled.ToString().Equals(text)) {
              return DliItem.ItemState.Cancelled;
            }
          }
        }
      }
      return DliItem.ItemState.Ready;
    }
    
    /// <summary>
    /// The seven element names that count as an item; the array and list are rebuilt on every call.
    /// </summary>
    bool IsKnownElement(string name) {
      string[] names = new string[]{PlaylistElementName, KnownElementName2, KnownElementName3, KnownElementName4, KnownElementName5, KnownElementName6, VideoElementName};
      List<string> list = new List<string>(names);
      return list.IndexOf(name) != -1;
    }
    
    /// <summary>
    /// value starts at -1, but int.TryParse overwrites it with 0 on failure, so null or "abc"
    /// yields 0 and "7" yields 7.
    /// </summary>
    void ParseInt(string text, out int value) {
      value = -1;
      try {
        int.TryParse(text, out value);
      } catch (Exception) {
        throw new XmlException(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72024) + text);
      }
    }
    
    /// <summary>
    /// Writes the full queue: completed flat and root items plus earlier collection entries, into
    /// the file LoadFromBackupFile reads.
    /// </summary>
    public void Save2() {
      WriteQueueFile(false);
    }
    
    /// <summary>
    /// File.Delete does not throw for a missing file, so this only logs when the file exists but
    /// cannot be removed.
    /// </summary>
    public void DeleteCurrentFile() {
      try {
        File.Delete(currentFilePath);
      } catch (Exception) {
        if (log.IsErrorEnabled) {
          log.Error(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72062) + currentFilePath);
        }
      }
    }
    
    /// <summary>
    /// Writes popularItems to the popular-list file, creating the storage folder first; folder or
    /// write failures are logged and not rethrown.
    /// </summary>
    public void SavePopularItems() {
      if (log.IsInfoEnabled) {
        log.Info(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72114));
      }
      if (!Directory.Exists(storageFolder)) {
        try {
          Directory.CreateDirectory(storageFolder);
        } catch (Exception) {
          if (log.IsErrorEnabled) {
            log.Error(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72156) + storageFolder);
          }
          return;
        }
      }
      try {
        // Passing null encoding makes XmlTextWriter write UTF-8 and overwrite any existing file.
        using (XmlTextWriter writer = new XmlTextWriter(tempFilePath, null)) {
          writer.WriteStartDocument();
          writer.WriteStartElement(ItemElementName);
          writer.WriteAttributeString(RootAttributeName, FormatVersion);
          foreach (MediaFormatHelper.PopularListItem popularItem in popularItems) {
            writer.WriteStartElement(ItemElementName);
            writer.WriteAttributeString(UrlAttributeName, popularItem.Url);
            writer.WriteAttributeString(TitleAttributeName, popularItem.Title);
            writer.WriteAttributeString(GroupIdAttributeName, popularItem.GroupId.ToString());
            writer.WriteAttributeString(ImageResourceAttributeName, popularItem.ImageResourceName);
            // Category is stored as its integer value, which ReadPopularItem parses back with
            // uint.TryParse.
            writer.WriteAttributeString(CategoryAttributeName, ((int)popularItem.Category).ToString());
            writer.WriteFullEndElement();
          }
          writer.WriteFullEndElement();
          writer.Flush();
          writer.Close();
        }
      } catch (Exception ex) {
        if (log.IsErrorEnabled) {
          log.Error(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72188) + ex.Message);
        }
      }
      if (log.IsInfoEnabled) {
        log.Info(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72248));
      }
    }
    
    /// <summary>
    /// Writes queue items in three passes: completed items in flatItems first, then, unless
    /// toCurrentFile is set, completed rootItems, then itemCollection entries before the current
    /// item, newest index first.
    /// </summary>
    public void WriteQueueFile(bool toCurrentFile = false) {
      if (log.IsInfoEnabled) {
        log.Info(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72290));
      }
      if (!Directory.Exists(storageFolder)) {
        try {
          Directory.CreateDirectory(storageFolder);
        } catch (Exception) {
          if (log.IsErrorEnabled) {
            log.Error(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72310) + storageFolder);
          }
          return;
        }
      }
      try {
        lock (fileLock) {
          using (XmlTextWriter writer = new XmlTextWriter(toCurrentFile ? currentFilePath : backupFilePath, null)) {
            writer.WriteStartDocument();
            writer.WriteStartElement(QueueElementName);
            writer.WriteAttributeString(RootAttributeName, FormatVersion);
            for (int i = 0; i < flatItems.Count; i++) {
              DliItem item = flatItems[i];
              // WriteItem leaves the element open, so it is closed only when WriteItem returned
              // true; a false return wrote nothing at all.
              if (item.State == DliItem.ItemState.Completed && WriteItem(writer, item)) {
                writer.WriteFullEndElement();
              }
            }
            if (!toCurrentFile) {
              for (int i = 0; i < rootItems.Count; i++) {
                DliItem item = rootItems[i];
                if (item.State == DliItem.ItemState.Completed && WriteItem(writer, item)) {
                  writer.WriteFullEndElement();
                }
              }
              int index;
              if (GetCurrentItem() != null) {
                // Starts just before the current item. With 5 entries and the current item at
                // index 3, indexes 2, 1 and 0 are written; an item not found gives IndexOf -1 and
                // start -2, so nothing is written.
                index = itemCollection.IndexOf(GetCurrentItem()) - 1;
              } else {
                index = itemCollection.Count - 1;
              }
              while (index >= 0) {
                DliItem item = itemCollection[index];
                // Skips entries already saved from rootItems. Collection entries are written
                // whatever their state, unlike the two earlier passes.
                if (rootItems.Count <= 0 || rootItems.IndexOf(item) < 0) {
                  if (WriteItem(writer, item)) {
                    writer.WriteFullEndElement();
                  }
                }
                index--;
              }
            }
            writer.WriteFullEndElement();
            writer.Flush();
            writer.Close();
          }
        }
      } catch (Exception ex) {
        if (log.IsErrorEnabled) {
          log.Error(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72342) + ex.Message);
        }
      }
      if (log.IsInfoEnabled) {
        log.Info(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72402));
      }
    }
    
    /// <summary>
    /// Opens one element for the item and writes its attributes, returning true so the caller can
    /// close it. Returns false, writing nothing, when no DliItemInfo is available.
    /// </summary>
    bool WriteItem(XmlTextWriter writer, DliItem item) {
      // An item still opening is saved as a Ready video with empty image, status and output, so
      // the next load re-queues its URL.
      if (item.State == DliItem.ItemState.Opening) {
        writer.WriteStartElement(VideoElementName);
        writer.WriteAttributeString(KindAttributeName, StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72546));
        writer.WriteAttributeString(StateAttributeName, DliItem.ItemState.Ready.ToString());
        writer.WriteAttributeString(UrlAttributeName, item.Url);
        writer.WriteAttributeString(TitleAttributeName, item.Title);
        writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
        writer.WriteAttributeString(SelectedFormatAttributeName, item.SelectedFormat);
        writer.WriteAttributeString(ImagePathAttributeName, string.Empty);
        writer.WriteAttributeString(StatusAttributeName, string.Empty);
        writer.WriteAttributeString(OutputFileAttributeName, string.Empty);
        return true;
      }
      DliItemInfo info;
      if (!DownloadHelpers.TryGetItemInfo(item, out info)) {
        return false;
      }
      // Playlists are written with only their own attributes and no child video elements.
      writer.WriteStartElement(item.IsMultiItem ? PlaylistElementName : VideoElementName);
      writer.WriteAttributeString(KindAttributeName, item.IsMultiItem ? StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72558) : StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72552));
      writer.WriteAttributeString(StateAttributeName, item.State.ToString());
      writer.WriteAttributeString(UrlAttributeName, item.Url);
      writer.WriteAttributeString(TitleAttributeName, item.Title);
      writer.WriteAttributeString(EstimatedSizeAttributeName, item.EstimatedSize);
      if (item.IsMultiItem) {
        writer.WriteAttributeString(VideoCountAttributeName, item.VideoCount.ToString());
        // The live count of checked sub-items, when present, takes precedence over the stored
        // CheckedVideoCount.
        if (info.CheckedSubItems != null) {
          writer.WriteAttributeString(CheckedVideoCountAttributeName, info.CheckedSubItems.Count.ToString());
        } else {
          writer.WriteAttributeString(CheckedVideoCountAttributeName, item.CheckedVideoCount.ToString());
        }
        // Written as TimeSpan text, which ReadItemAttributes and ReadPlaylistInfo parse back with
        // TimeSpan.TryParse.
        writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
        writer.WriteAttributeString(DefaultFormatAttributeName, info.DefaultFormatForPlaylist.ToString());
      }
      else {
        writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
        writer.WriteAttributeString(SelectedFormatAttributeName, item.SelectedFormat);
      }
      // Without a usable image file on disk, the in-memory thumbnail is saved into the storage
      // folder and its new path recorded on the item.
      if ((string.IsNullOrEmpty(item.ImagePath) || !File.Exists(item.ImagePath)) && item.Thumbnail != null) {
        string fileName = string.Format(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72564), FileUtils.MakeSafeName(item.Title), StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72580));
        string imagePath = Path.Combine(storageFolder, fileName);
        if (File.Exists(imagePath)) {
          // Keeps an existing image with the same title-based name from being overwritten.
          imagePath = FileUtils.AppendIndexToFileName(imagePath);
        }
        try {
          item.Thumbnail.Save(imagePath);
          writer.WriteAttributeString(ImagePathAttributeName, imagePath);
          item.ImagePath = imagePath;
        } catch (Exception ex) {
          log.Error(StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72592) + ex.ToString());
        }
      }
      else {
        writer.WriteAttributeString(ImagePathAttributeName, item.ImagePath);
      }
      writer.WriteAttributeString(StatusAttributeName, item.Status);
      writer.WriteAttributeString(OutputFileAttributeName, info.OutputFileNameAfterDownloading);
      // Error details are stored only for failed items, and download date and culture only for
      // completed ones; the date uses DateFormat, which ParseDate expects.
      if (item.State == DliItem.ItemState.Failed) {
        writer.WriteAttributeString(LastErrorAttributeName, info.LastError.ToString());
        writer.WriteAttributeString(LastErrorMessageAttributeName, info.LastErrorMessage);
      }
      if (item.State == DliItem.ItemState.Completed) {
        writer.WriteAttributeString(DownloadDateAttributeName, info.DownloadDate.ToString(DateFormat));
        writer.WriteAttributeString(CultureAttributeName, Thread.CurrentThread.CurrentUICulture.Name);
      }
      return true;
    }
    
    /// <summary>
    /// Runs once before first use of the class and fills every name and format string from the
    /// resource table.
    /// </summary>
    static DownloadListStorage() {
      QueueElementName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72642);
      RootAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72660);
      ItemElementName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72678);
      VideoElementName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72704);
      PlaylistElementName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72718);
      KnownElementName2 = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72738);
      KnownElementName3 = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72764);
      KnownElementName4 = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72794);
      KnownElementName5 = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72820);
      KnownElementName6 = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72836);
      ReservedAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72858);
      VideoCountAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72874);
      CheckedVideoCountAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72912);
      EstimatedSizeAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72952);
      DefaultFormatAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(72982);
      KindAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73038);
      StateAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73050);
      StatusAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73064);
      UrlAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73080);
      TitleAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73090);
      DurationAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73104);
      SelectedFormatAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73124);
      ImagePathAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73140);
      OutputFileAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73162);
      CheckedAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73186);
      LastErrorAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73204);
      LastErrorMessageAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73226);
      DownloadDateAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73254);
      CultureAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73282);
      GroupIdAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73314);
      ImageResourceAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73332);
      CategoryAttributeName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73364);
      StorageFolderName = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73406);
      TempFilePrefix = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73424);
      FormatVersion = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73442);
      DateFormat = StringResources.ygFB6F6E1B84Fee8ri.SGU5Rmg5W6(73452);
    }
  }
}
