/*
 * Keeps a download list and a list of popular formats as XML files in one subfolder, and moves an
 * older folder into place when the files are absent. ImportList reads the list file: entries in
 * the Ready state add their URL to the known tags, and Completed entries become objects in
 * CompletedItems, which are written to the saved history file. LoadFromXml reads that history
 * back, and WriteToFile writes the list from CompletedItems, Items and the model. The private Read
 * helpers all work on the single m_reader field, so they depend on whichever load method opened it
 * last. Reads and writes of the list and history files hold m_lock, which Stop waits on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using static AlnoZa.Controls.Dl2View;
using AlnoZa.Utils;
using DownloadHelpers;
using TextTable = StringTable.StringTable;
using PopularListItem = AlnoZa.Utils.MediaFormatHelper.PopularListItem;
using PopularListCategory = AlnoZa.Utils.MediaFormatHelper.PopularListCategory;


namespace DownloadListStorage
{
	/// <summary>
	/// Each instance works on one folder, but the log writer is static: the first instance to be
	/// constructed creates it and every later instance shares it.
	/// </summary>
	internal class DownloadListStore
	{
		/// <summary>
		/// The element and attribute names are read from the string table once, when the class
		/// loads. The reader and the writer both use these fields, so changing one entry changes
		/// both the format that is written and the format that is accepted.
		/// </summary>
		public static readonly string RootElement = TextTable.Get(69902);
		public static readonly string VersionAttribute = TextTable.Get(69920);
		/// <summary>
		/// This name is both the root and each entry of the popular file. In the list file,
		/// ReadItems accepts an element with this name and otherwise ignores it.
		/// </summary>
		public static readonly string ItemElement = TextTable.Get(69938);
		public static readonly string VideoElement = TextTable.Get(69964);
		public static readonly string PlaylistElement = TextTable.Get(69978);
		public static readonly string SubItemsElement = TextTable.Get(69998);
		public static readonly string ImageElement = TextTable.Get(70024);
		public static readonly string ThumbnailElement = TextTable.Get(70054);
		public static readonly string FormatElement = TextTable.Get(70080);
		public static readonly string ChildElement = TextTable.Get(70096);
		public static readonly string DescriptionElement = TextTable.Get(70118);
		public static readonly string VideoCountAttribute = TextTable.Get(70134);
		public static readonly string CheckedCountAttribute = TextTable.Get(70172);
		public static readonly string EstimatedSizeAttribute = TextTable.Get(70212);
		public static readonly string DefaultFormatAttribute = TextTable.Get(70242);
		/// <summary>
		/// ReadListItem treats a parsed value of 0 as a single video and 1 as a playlist. A missing
		/// or non-numeric value parses to 0.
		/// </summary>
		public static readonly string ItemTypeAttribute = TextTable.Get(70298);
		public static readonly string StateAttribute = TextTable.Get(70310);
		public static readonly string StatusAttribute = TextTable.Get(70324);
		public static readonly string UrlAttribute = TextTable.Get(70340);
		public static readonly string TitleAttribute = TextTable.Get(70350);
		public static readonly string DurationAttribute = TextTable.Get(70364);
		public static readonly string FormatAttribute = TextTable.Get(70384);
		public static readonly string ImagePathAttribute = TextTable.Get(70400);
		public static readonly string OutputFileAttribute = TextTable.Get(70422);
		public static readonly string CheckedAttribute = TextTable.Get(70446);
		public static readonly string LastErrorAttribute = TextTable.Get(70464);
		public static readonly string LastErrorMessageAttribute = TextTable.Get(70486);
		public static readonly string DownloadDateAttribute = TextTable.Get(70514);
		public static readonly string CultureAttribute = TextTable.Get(70542);
		public static readonly string GroupIdAttribute = TextTable.Get(70574);
		public static readonly string ImageResourceAttribute = TextTable.Get(70592);
		public static readonly string CategoryAttribute = TextTable.Get(70624);

		/// <summary>
		/// Rows the caller supplies. HasChanges counts any non-empty list as a change, and
		/// WriteToFile writes only the entries that are Completed.
		/// </summary>
		public List<DliItem> Items;
		/// <summary>
		/// Filled by ReadListItem with the Completed entries of a file being read. ImportList and
		/// the error paths of the loaders clear it.
		/// </summary>
		public List<DliItem> CompletedItems;
		public List<PopularListItem> PopularFormats;

		/// <summary>
		/// Set by SetDirty and SetChangedFlag, and by ReadListItem for each Completed entry it
		/// reads. ResetItems and EmptyDownloadFolder clear it.
		/// </summary>
		private bool m_changed;
		private static ILogWriter p_log;
		private static readonly string ListName = TextTable.Get(70666);
		private static readonly string PopularListName = TextTable.Get(70684);
		private static readonly string FileVersion = TextTable.Get(70702);
		private static readonly string DateFormat = TextTable.Get(70712);
		/// <summary>
		/// m_folder is the given folder plus ListName. The list, popular and saved files are all
		/// inside it, and WriteItem also saves thumbnails there.
		/// </summary>
		private string m_folder;
		private string m_listFilePath;
		private string m_popularFilePath;
		private string m_savedFilePath;
		/// <summary>
		/// Shared cursor. Each load method assigns a new reader here before calling the private
		/// Read helpers, which expect it to be positioned on the current node.
		/// </summary>
		private XmlTextReader m_reader;
		/// <summary>
		/// Stays null until ImportList creates it, so GetKnownTags, JoinKnownTags and the Ready
		/// branch of ReadListItem need ImportList to have run first.
		/// </summary>
		private List<string> m_knownTags;
		/// <summary>
		/// WriteToFile walks this collection backwards, and HasItems and HasHistory read it.
		/// </summary>
		private DliItemCollection m_model;
		private object m_lock;
		/// <summary>
		/// WriteToFile starts writing model rows from the row just before this item.
		/// </summary>
		private DliItem m_currentItem;

		public DliItem GetCurrentItem()
		{
			return m_currentItem;
		}

		public void SetCurrentItem(DliItem value)
		{
			m_currentItem = value;
		}

		public bool HasChanges()
		{
			// A non-empty Items list reports a change even when the flag is false.
			return m_changed || (Items != null && Items.Count > 0);
		}

		public void SetDirty(bool value)
		{
			m_changed = value;
		}

		/// <summary>
		/// Returns true at the first Completed entry in Items. Otherwise it falls back to
		/// m_changed, which ReadListItem sets, so completed entries read from a file also count.
		/// </summary>
		public bool HasCompletedItems()
		{
			if (Items != null && Items.Count > 0)
			{
				foreach (var item in Items)
				{
					if (item.State == DliItem.ItemState.Completed)
					{
						return true;
					}
				}
			}
			return m_changed;
		}

		/// <summary>
		/// Has the same effect as SetDirty.
		/// </summary>
		public void SetChangedFlag(bool value)
		{
			m_changed = value;
		}

		public DownloadListStore(DliItemCollection model, string folder)
		{
			Items = new List<DliItem>();
			CompletedItems = new List<DliItem>();
			PopularFormats = new List<PopularListItem>();
			m_lock = new object();

			// Only the first instance creates the static log writer.
			if (p_log == null)
			{
				p_log = AlnoZa.AppFx.Logger.GetLogger(typeof(DownloadListStore).Name);
			}

			m_model = model;
			// For example, a folder of C:\data gives m_folder C:\data\ plus ListName. The three
			// file names add extensions from the string table to ListName or PopularListName.
			m_folder = Path.Combine(folder, ListName);
			m_listFilePath = Path.Combine(m_folder, ListName + TextTable.Get(66358));
			m_popularFilePath = Path.Combine(m_folder, PopularListName + TextTable.Get(66370));
			m_savedFilePath = Path.Combine(m_folder, ListName + TextTable.Get(66382));

			// When the list file is missing, an older folder is looked up. That folder sits under
			// an app-data root, in a subfolder named after the last segment of the given folder,
			// and then under ListName. If it holds a list file, the whole folder is moved to
			// m_folder, and any failure, such as an existing target, is only logged.
			if (!File.Exists(m_listFilePath))
			{
				try
				{
					var oldRoot = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, TextTable.Get(66402)) + TextTable.Get(66418);
					// Path.GetFileName of the trimmed base folder picks the subfolder under the
					// old root.
					var baseFolder = folder.EndsWith(TextTable.Get(66424))
						? folder.TrimEnd(TextTable.Get(66430).ToCharArray())
						: folder;
					var oldFolder = Path.Combine(Path.Combine(oldRoot, Path.GetFileName(baseFolder)), ListName);
					var oldListFile = Path.Combine(oldFolder, ListName + TextTable.Get(66436));
					if (File.Exists(oldListFile))
					{
						Directory.Move(oldFolder, m_folder);
					}
				}
				catch (Exception ex)
				{
					p_log.Error(TextTable.Get(66448) + ex.Message);
				}
			}

			// This runs after the block above. If that block already moved a folder that held a
			// popular file, this check is false and nothing is moved a second time.
			if (!File.Exists(m_popularFilePath))
			{
				try
				{
					var oldRoot = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, TextTable.Get(66524)) + TextTable.Get(66540);
					var baseFolder = folder.EndsWith(TextTable.Get(66546))
						? folder.TrimEnd(TextTable.Get(66552).ToCharArray())
						: folder;
					var oldFolder = Path.Combine(Path.Combine(oldRoot, Path.GetFileName(baseFolder)), ListName);
					var oldPopularFile = Path.Combine(oldFolder, PopularListName + TextTable.Get(66558));
					if (File.Exists(oldPopularFile))
					{
						Directory.Move(oldFolder, m_folder);
					}
				}
				catch (Exception ex)
				{
					p_log.Error(TextTable.Get(66570) + ex.Message);
				}
			}
		}

		/// <summary>
		/// Returns the path of the popular file, not the list file.
		/// </summary>
		public string GetFilePath()
		{
			return m_popularFilePath;
		}

		public IList<string> GetKnownTags()
		{
			return m_knownTags.AsReadOnly();
		}

		/// <summary>
		/// Returns null when there are no tags, and otherwise joins them with a separator from the
		/// table. For example, ["a","b"] gives "a", the separator, then "b". The separator is added
		/// only after non-empty text, so ["","b"] gives just "b".
		/// </summary>
		public string JoinKnownTags()
		{
			string result = null;
			foreach (var tag in m_knownTags)
			{
				if (!string.IsNullOrEmpty(result))
				{
					result = result + TextTable.Get(66646);
				}
				result = result + tag;
			}
			return result;
		}

		public void ResetItems()
		{
			// Clears both lists, the current item and the change flag, but leaves the files on
			// disk.
			Items.Clear();
			CompletedItems.Clear();
			SetCurrentItem(null);
			m_changed = false;
		}

		public void EmptyDownloadFolder()
		{
			if (p_log.IsInfoEnabled) p_log.Info(TextTable.Get(66652));

			// Hands over the folder that holds all three files and the saved thumbnails.
			FileUtils.EmptyDirectory(m_folder, null);
			m_changed = false;
		}

		/// <summary>
		/// Reads the saved history file into CompletedItems without clearing it first, which is why
		/// Refresh clears it. A missing file is a silent no-op.
		/// </summary>
		public void LoadFromXml()
		{
			if (p_log.IsDebugEnabled) p_log.Debug(TextTable.Get(66694));

			if (!File.Exists(m_savedFilePath))
			{
				return;
			}

			lock (m_lock)
			{
				try
				{
					m_reader = new XmlTextReader(m_savedFilePath);
					// A document that holds a DTD raises an XmlException, which the catch blocks
					// below handle.
					m_reader.DtdProcessing = DtdProcessing.Prohibit;
				}
				catch (Exception ex)
				{
					if (p_log.IsWarningEnabled) p_log.Warning(string.Format(TextTable.Get(66746), ex.Message));
				}

				try
				{
					try
					{
						// The XML declaration must be the first node and the root element the next
						// content node. ReadItems then consumes everything up to the root's end
						// tag.
						ReadDeclaration();
						ReadStartElement(RootElement);
						ReadItems();
					}
					catch (XmlException ex)
					{
						if (p_log.IsWarningEnabled) p_log.Warning(string.Format(TextTable.Get(66904), ex.Message));
						// Clearing drops any entries read before the error, so a damaged file
						// yields no history instead of a partial one.
						CompletedItems.Clear();
					}
					catch (Exception ex)
					{
						if (p_log.IsWarningEnabled) p_log.Warning(string.Format(TextTable.Get(67062), ex.Message));
						CompletedItems.Clear();
					}
				}
				finally
				{
					// Closing here releases the file whether or not parsing succeeded.
					m_reader.Close();
				}
			}
		}

		/// <summary>
		/// Reads the popular file, whose root and entries share ItemElement, into a freshly cleared
		/// PopularFormats. This method does not take m_lock.
		/// </summary>
		public void LoadFromFile()
		{
			if (p_log.IsDebugEnabled) p_log.Debug(TextTable.Get(67184));

			if (!File.Exists(m_popularFilePath))
			{
				return;
			}

			try
			{
				m_reader = new XmlTextReader(m_popularFilePath);
				m_reader.DtdProcessing = DtdProcessing.Prohibit;
			}
			catch (Exception ex)
			{
				if (p_log.IsWarningEnabled) p_log.Warning(string.Format(TextTable.Get(67236), ex.Message));
			}

			try
			{
				try
				{
					PopularFormats.Clear();
					ReadDeclaration();
					ReadStartElement(ItemElement);
					// Only start elements are examined, so end tags, whitespace and the root's own
					// end all pass through.
					while (m_reader.Read())
					{
						if (m_reader.NodeType == XmlNodeType.Element)
						{
							if (m_reader.Name.Equals(ItemElement))
							{
								ReadPopularItem();
							}
							else
							{
								// Any child with another name aborts the read, and the catch below
								// empties the whole list.
								throw new XmlException(TextTable.Get(67394) + m_reader.Name);
							}
						}
					}
				}
				catch (XmlException ex)
				{
					if (p_log.IsWarningEnabled) p_log.Warning(string.Format(TextTable.Get(67448), ex.Message));
					PopularFormats.Clear();
				}
				catch (Exception ex)
				{
					if (p_log.IsWarningEnabled) p_log.Warning(string.Format(TextTable.Get(67606), ex.Message));
					PopularFormats.Clear();
				}
			}
			finally
			{
				m_reader.Close();
			}
		}

		/// <summary>
		/// Reads the list file and keeps its Completed entries as history by writing them to the
		/// saved file. It then clears CompletedItems, while m_knownTags ends up holding the URLs of
		/// the Ready entries.
		/// </summary>
		public void ImportList()
		{
			if (p_log.IsDebugEnabled) p_log.Debug(TextTable.Get(67728));

			// WriteToFile takes m_lock again while this lock is held. A C# lock lets the same
			// thread re-enter, so this does not block.
			lock (m_lock)
			{
				try
				{
					m_reader = new XmlTextReader(m_listFilePath);
					m_reader.DtdProcessing = DtdProcessing.Prohibit;
				}
				catch (Exception ex)
				{
					if (p_log.IsErrorEnabled) p_log.Error(string.Format(TextTable.Get(67780), ex.Message));
				}

				try
				{
					try
					{
						m_knownTags = new List<string>();
						CompletedItems.Clear();
						ReadDeclaration();
						ReadStartElement(RootElement);
						ReadItems();
						// The history write must come before the clear below. With true it writes
						// only CompletedItems and replaces the saved file's contents.
						WriteToFile(true);
						CompletedItems.Clear();
					}
					catch (XmlException ex)
					{
						if (p_log.IsWarningEnabled) p_log.Warning(string.Format(TextTable.Get(67938), ex.Message));
						CompletedItems.Clear();
					}
					catch
					{
						if (p_log.IsWarningEnabled) p_log.Warning(TextTable.Get(68096));
						CompletedItems.Clear();
					}
				}
				finally
				{
					m_reader.Close();
				}
			}
		}

		private void ReadDeclaration()
		{
			// Advances exactly one node, so anything before the declaration fails the check.
			m_reader.Read();
			if (m_reader.NodeType != XmlNodeType.XmlDeclaration)
			{
				throw new XmlException(TextTable.Get(68178));
			}
		}

		private void ReadStartElement(string name)
		{
			// IsStartElement moves past whitespace and comments before it compares the name.
			m_reader.Read();
			if (!m_reader.IsStartElement(name))
			{
				throw new XmlException(TextTable.Get(68240) + name);
			}
		}

		/// <summary>
		/// Walks every node after the root start tag. It dispatches known elements to ReadListItem
		/// and requires the root's end tag before the document ends.
		/// </summary>
		private void ReadItems()
		{
			var rootClosed = false;
			while (m_reader.Read())
			{
				var nodeType = m_reader.NodeType;
				switch (nodeType)
				{
					case XmlNodeType.Element:
						if (IsKnownElement(m_reader.Name))
						{
							int itemType;
							// An item type that is missing or not a number becomes 0, so the entry
							// is read as a single video.
							ParseInt(m_reader.GetAttribute(ItemTypeAttribute), out itemType);
							ReadListItem(itemType);
						}
						else if (!m_reader.Name.Equals(ItemElement))
						{
							throw new XmlException(TextTable.Get(68310) + m_reader.Name);
						}
						break;
					case XmlNodeType.Comment:
					case XmlNodeType.Whitespace:
						break;
					case XmlNodeType.EndElement:
						// End tags of known elements and of ItemElement pass through. Only the
						// root's end tag sets rootClosed, and any other end tag aborts the read.
						if (!IsKnownElement(m_reader.Name) && !m_reader.Name.Equals(ItemElement))
						{
							if (!m_reader.Name.Equals(RootElement))
							{
								throw new XmlException(TextTable.Get(68364) + m_reader.Name);
							}
							rootClosed = true;
						}
						break;
					default:
						// Text, CDATA, processing instructions and any other node type abort the
						// read.
						throw new XmlException(TextTable.Get(68414) + m_reader.NodeType.ToString());
				}
				// Processes pending window messages after each node, so the UI keeps responding
				// while a long file is read.
				System.Windows.Forms.Application.DoEvents();
			}

			if (!rootClosed)
			{
				throw new XmlException(TextTable.Get(68460));
			}
		}

		/// <summary>
		/// ParseState maps a missing or unrecognised state to Ready, so such entries also add their
		/// URL to the known tags. A Ready playlist has its child elements skipped. Failed and
		/// Cancelled entries return without skipping, so ReadItems then meets their child elements
		/// as entries of their own.
		/// </summary>
		private void ReadListItem(int itemType)
		{
			var state = ParseState(m_reader.GetAttribute(StateAttribute));
			if (state == DliItem.ItemState.Ready)
			{
				m_knownTags.Add(m_reader.GetAttribute(UrlAttribute));
				if (itemType > 0)
				{
					SkipElement();
				}
				return;
			}

			if (state != DliItem.ItemState.Completed)
			{
				return;
			}

			// Marking the store dirty lets HasCompletedItems report the history that was read.
			SetDirty(true);
			var item = new DliItem(m_reader.GetAttribute(UrlAttribute));
			item.State = state;
			// An item type other than 0 or 1 is still added, carrying only its URL and state.
			if (itemType == 0)
			{
				ReadItemAttributes(item, false);
			}
			else if (itemType == 1)
			{
				ReadSubItems(item);
			}
			CompletedItems.Add(item);
		}

		private void ReadPopularItem()
		{
			var url = m_reader.GetAttribute(UrlAttribute);
			var title = m_reader.GetAttribute(TitleAttribute);
			// The title attribute is required. If it is absent, ToLower throws, and LoadFromFile
			// then empties the whole list. Entries whose lower-cased title contains the table text
			// are dropped.
			if (title.ToLower().Contains(TextTable.Get(68558)))
			{
				return;
			}

			var groupIdText = m_reader.GetAttribute(GroupIdAttribute);
			var imageResource = m_reader.GetAttribute(ImageResourceAttribute);
			var categoryText = m_reader.GetAttribute(CategoryAttribute);

			uint groupId = 0;
			// TryParse writes 0 on failure, so a missing or bad group id or category becomes 0.
			// The category is cast to the enum without a range check.
			uint.TryParse(groupIdText, out groupId);
			uint category = 0;
			uint.TryParse(categoryText, out category);

			var popularItem = new PopularListItem(url, title, groupId, (PopularListCategory)category, imageResource);
			PopularFormats.Add(popularItem);
		}

		/// <summary>
		/// Returns the current time for empty text or for text that fails to parse. Before parsing,
		/// five table-driven replacements are applied in order, and the result is matched against
		/// DateFormat in the invariant culture, the same format and culture WriteItem writes with.
		/// </summary>
		private DateTime ParseDownloadDate(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				p_log.Debug(TextTable.Get(68580));
				return DateTime.Now;
			}

			var result = DateTime.Now;
			var culture = System.Globalization.CultureInfo.InvariantCulture;
			text = text.Replace(TextTable.Get(68684), TextTable.Get(68690));
			text = text.Replace(TextTable.Get(68696), TextTable.Get(68702));
			text = text.Replace(TextTable.Get(68708), TextTable.Get(68714));
			text = text.Replace(TextTable.Get(68720), TextTable.Get(68726));
			text = text.Replace(TextTable.Get(68732), TextTable.Get(68738));
			try
			{
				result = DateTime.ParseExact(text, DateFormat, culture);
			}
			catch (Exception ex)
			{
				p_log.Debug(TextTable.Get(68744) + text + TextTable.Get(68806) + ex.ToString());
			}
			return result;
		}

		/// <summary>
		/// Fills a video entry from the current element. For playlist children it also reads the
		/// checked flag and the entry's own state; a top-level entry keeps the state that
		/// ReadListItem set.
		/// </summary>
		private void ReadItemAttributes(DliItem item, bool belongsToPlaylist)
		{
			var title = m_reader.GetAttribute(TitleAttribute);
			var duration = m_reader.GetAttribute(DurationAttribute);
			var format = m_reader.GetAttribute(FormatAttribute);
			var downloadDate = m_reader.GetAttribute(DownloadDateAttribute);
			var imagePath = m_reader.GetAttribute(ImagePathAttribute);
			var status = m_reader.GetAttribute(StatusAttribute);
			var outputFile = m_reader.GetAttribute(OutputFileAttribute);
			var lastErrorMessage = m_reader.GetAttribute(LastErrorMessageAttribute);
			var estimatedSize = m_reader.GetAttribute(EstimatedSizeAttribute);
			uint lastError = 0;
			var durationSpan = TimeSpan.FromSeconds(0.0);

			item.Title = title;
			item.EstimatedSize = estimatedSize;
			item.ImagePath = imagePath;
			try
			{
				uint.TryParse(m_reader.GetAttribute(LastErrorAttribute), out lastError);
				// WriteItem stores durations with TimeSpan.ToString, so 125 seconds is written as
				// 00:02:05 and reads back as 125. A bad value leaves zero, and a bad error code
				// leaves 0.
				TimeSpan.TryParse(duration, out durationSpan);
			}
			catch
			{
			}
			item.Duration = (int)durationSpan.TotalSeconds;
			item.SelectedFormat = format;

			var info = new DliItemInfo();
			info.InfoDetectedSuccessfully = true;
			info.BelongsToPlaylist = belongsToPlaylist;
			info.OutputFileNameAfterDownloading = outputFile;
			info.DownloadDate = ParseDownloadDate(downloadDate);

			if (belongsToPlaylist)
			{
				int isChecked;
				ParseInt(m_reader.GetAttribute(CheckedAttribute), out isChecked);
				// Only the exact value 1 counts as checked.
				item.Checked = isChecked == 1;
				item.State = ParseState(m_reader.GetAttribute(StateAttribute));
			}
			item.Status = status;

			// A Failed entry with no status gets the no-video message. That message, or either
			// error message, marks the item as failed fatally.
			if (item.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(item.Status))
			{
				item.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
			}
			if (item.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload) ||
				item.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError) ||
				item.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError))
			{
				item.IsFailedFatally = true;
			}

			info.LastError = lastError;
			info.LastErrorMessage = lastErrorMessage;
			item.UserData = info;
		}

		/// <summary>
		/// Fills the playlist entry, then turns each child element into a sub-item until the
		/// playlist's end tag, which it consumes, so ReadItems never sees that tag. A self-closing
		/// playlist has no children and no end tag, so the method returns at once.
		/// </summary>
		private void ReadSubItems(DliItem item)
		{
			var info = ReadPlaylistAttributes(item);
			if (m_reader.IsEmptyElement)
			{
				return;
			}

			while (m_reader.Read())
			{
				var nodeType = m_reader.NodeType;
				switch (nodeType)
				{
					case XmlNodeType.Element:
						// Every known element name is accepted as a sub-item, not only the video
						// element.
						if (!IsKnownElement(m_reader.Name))
						{
							throw new XmlException(TextTable.Get(68822) + m_reader.Name);
						}
						var subItem = new DliItem(m_reader.GetAttribute(TextTable.Get(68812)));
						ReadItemAttributes(subItem, true);
						info.AddSubItem(subItem);
						break;
					case XmlNodeType.Comment:
					case XmlNodeType.Whitespace:
						break;
					case XmlNodeType.EndElement:
						if (m_reader.Name == PlaylistElement)
						{
							return;
						}
						// Video end tags pass through. Any other end tag aborts the read.
						if (m_reader.Name != VideoElement)
						{
							throw new XmlException(TextTable.Get(68876) + m_reader.Name);
						}
						break;
					default:
						throw new XmlException(TextTable.Get(68926) + m_reader.NodeType.ToString());
				}
				System.Windows.Forms.Application.DoEvents();
			}
		}

		/// <summary>
		/// Reads the playlist's own attributes the same way ReadItemAttributes does, plus the
		/// video, checked and default-format counts, which stay 0 when missing. It returns the info
		/// object that collects the sub-items.
		/// </summary>
		private DliItemInfo ReadPlaylistAttributes(DliItem item)
		{
			var title = m_reader.GetAttribute(TitleAttribute);
			var imagePath = m_reader.GetAttribute(ImagePathAttribute);
			var status = m_reader.GetAttribute(StatusAttribute);
			var downloadDate = m_reader.GetAttribute(DownloadDateAttribute);
			var estimatedSize = m_reader.GetAttribute(EstimatedSizeAttribute);
			var duration = m_reader.GetAttribute(DurationAttribute);
			var videoCount = 0;
			var checkedCount = 0;
			var defaultFormat = 0;
			var outputFile = m_reader.GetAttribute(OutputFileAttribute);
			var format = m_reader.GetAttribute(FormatAttribute);
			var lastErrorMessage = m_reader.GetAttribute(LastErrorMessageAttribute);
			uint lastError = 0;
			var durationSpan = TimeSpan.FromSeconds(0.0);

			try
			{
				uint.TryParse(m_reader.GetAttribute(LastErrorAttribute), out lastError);
				int.TryParse(m_reader.GetAttribute(VideoCountAttribute), out videoCount);
				int.TryParse(m_reader.GetAttribute(CheckedCountAttribute), out checkedCount);
				int.TryParse(m_reader.GetAttribute(DefaultFormatAttribute), out defaultFormat);
				TimeSpan.TryParse(duration, out durationSpan);
			}
			catch (Exception)
			{
			}

			item.Kind = DliItem.ItemKind.Playlist;
			item.Title = title;
			item.VideoCount = videoCount;
			item.CheckedVideoCount = checkedCount;
			item.Duration = (int)durationSpan.TotalSeconds;
			item.EstimatedSize = estimatedSize;
			item.SelectedFormat = format;
			item.ImagePath = imagePath;
			item.State = ParseState(m_reader.GetAttribute(StateAttribute));
			item.Status = status;

			if (item.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(item.Status))
			{
				item.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
			}
			if (item.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload) ||
				item.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError) ||
				item.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError))
			{
				item.IsFailedFatally = true;
			}

			var info = new DliItemInfo();
			info.InfoDetectedSuccessfully = true;
			info.BelongsToPlaylist = false;
			info.ItemsReadyToDownload = true;
			// The single output-file attribute serves as both the output folder and the output
			// file name.
			info.OutputFolder = outputFile;
			info.OutputFileNameAfterDownloading = outputFile;
			info.LastErrorMessage = lastErrorMessage;
			info.LastError = lastError;
			info.DefaultFormatForPlaylist = defaultFormat;
			info.DownloadDate = ParseDownloadDate(downloadDate);
			item.UserData = info;
			return info;
		}

		/// <summary>
		/// Skips a Ready playlist's children. Child video start and end tags are allowed, and it
		/// stops at the end tag named by the table entry. Any other element or end tag aborts the
		/// read.
		/// </summary>
		private void SkipElement()
		{
			while (m_reader.Read())
			{
				var nodeType = m_reader.NodeType;
				switch (nodeType)
				{
					case XmlNodeType.Element:
						if (m_reader.Name != VideoElement)
						{
							throw new XmlException(TextTable.Get(68972) + m_reader.Name);
						}
						break;
					case XmlNodeType.Comment:
					case XmlNodeType.Whitespace:
						break;
					case XmlNodeType.EndElement:
						if (m_reader.Name == VideoElement)
						{
							// This break leaves only the switch, so the loop keeps reading.
							break;
						}
						if (m_reader.Name == TextTable.Get(69038))
						{
							return;
						}
						throw new XmlException(TextTable.Get(69058) + m_reader.Name);
					default:
						throw new XmlException(TextTable.Get(69124) + m_reader.NodeType.ToString());
				}
			}
		}

		/// <summary>
		/// Compares the text against the enum names, case-sensitive. Null or any other text gives
		/// Ready, and Opening is never returned because WriteItem writes Opening items as Ready.
		/// </summary>
		private DliItem.ItemState ParseState(string text)
		{
			if (DliItem.ItemState.Ready.ToString().Equals(text))
			{
				return DliItem.ItemState.Ready;
			}
			if (DliItem.ItemState.Completed.ToString().Equals(text))
			{
				return DliItem.ItemState.Completed;
			}
			if (DliItem.ItemState.Failed.ToString().Equals(text))
			{
				return DliItem.ItemState.Failed;
			}
			if (DliItem.ItemState.Cancelled.ToString().Equals(text))
			{
				return DliItem.ItemState.Cancelled;
			}
			return DliItem.ItemState.Ready;
		}

		/// <summary>
		/// The seven names are rebuilt on every call and compared exactly.
		/// </summary>
		private bool IsKnownElement(string name)
		{
			var names = new string[7];
			names[0] = PlaylistElement;
			names[1] = SubItemsElement;
			names[2] = ImageElement;
			names[3] = ThumbnailElement;
			names[4] = FormatElement;
			names[5] = ChildElement;
			names[6] = VideoElement;
			var list = new List<string>(names);
			return list.IndexOf(name) != -1;
		}

		/// <summary>
		/// TryParse writes 0 when it fails, so the -1 set first is always replaced. For example,
		/// "abc" and null both give 0.
		/// </summary>
		private void ParseInt(string text, out int value)
		{
			value = -1;
			try
			{
				int.TryParse(text, out value);
			}
			catch (Exception)
			{
				throw new XmlException(TextTable.Get(69170) + text);
			}
		}

		public void SaveList()
		{
			p_log.Debug(TextTable.Get(69208));
			// Writes the full list file, not the history file.
			WriteToFile(false);
			p_log.Debug(TextTable.Get(69264));
		}

		public void DeleteSavedFile()
		{
			try
			{
				// File.Delete does nothing for a missing file, so only real failures reach the
				// log.
				File.Delete(m_savedFilePath);
			}
			catch (Exception)
			{
				if (p_log.IsErrorEnabled) p_log.Error(TextTable.Get(69322) + m_savedFilePath);
			}
		}

		/// <summary>
		/// Writes PopularFormats in the layout that LoadFromFile expects. The category is stored as
		/// its integer value, and the folder is created first if it is missing.
		/// </summary>
		public void SaveItems()
		{
			if (p_log.IsInfoEnabled) p_log.Info(TextTable.Get(69374));

			if (!Directory.Exists(m_folder))
			{
				try
				{
					Directory.CreateDirectory(m_folder);
				}
				catch (Exception)
				{
					if (p_log.IsErrorEnabled) p_log.Error(TextTable.Get(69416) + m_folder);
					return;
				}
			}

			try
			{
				// A null encoding makes XmlTextWriter write UTF-8, and creating the writer
				// replaces any existing file.
				using (var xmlWriter = new XmlTextWriter(m_popularFilePath, null))
				{
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement(ItemElement);
					xmlWriter.WriteAttributeString(VersionAttribute, FileVersion);

					foreach (var popularItem in PopularFormats)
					{
						xmlWriter.WriteStartElement(ItemElement);
						xmlWriter.WriteAttributeString(UrlAttribute, popularItem.Url);
						xmlWriter.WriteAttributeString(TitleAttribute, popularItem.Title);
						xmlWriter.WriteAttributeString(GroupIdAttribute, popularItem.GroupId.ToString());
						xmlWriter.WriteAttributeString(ImageResourceAttribute, popularItem.ImageResourceName);
						xmlWriter.WriteAttributeString(CategoryAttribute, ((int)popularItem.Category).ToString());
						// WriteFullEndElement always writes an explicit end tag, even for elements
						// with no content.
						xmlWriter.WriteFullEndElement();
					}

					xmlWriter.WriteFullEndElement();
					xmlWriter.Flush();
					xmlWriter.Close();
				}
			}
			catch (Exception ex)
			{
				if (p_log.IsErrorEnabled) p_log.Error(TextTable.Get(69448) + ex.Message);
			}

			if (p_log.IsInfoEnabled) p_log.Info(TextTable.Get(69508));
		}

		/// <summary>
		/// With history set, it writes only the Completed entries of CompletedItems to the saved
		/// file. Otherwise it writes the list file: those entries, then the Completed entries of
		/// Items, then model rows walking backwards from just before the current item. Model rows
		/// are written in any state, but rows that are also in Items are skipped.
		/// </summary>
		public void WriteToFile(bool history = false)
		{
			if (p_log.IsInfoEnabled) p_log.Info(TextTable.Get(69550));

			if (!Directory.Exists(m_folder))
			{
				try
				{
					Directory.CreateDirectory(m_folder);
				}
				catch (Exception)
				{
					if (p_log.IsErrorEnabled) p_log.Error(TextTable.Get(69570) + m_folder);
					// If the folder cannot be created, nothing is written.
					return;
				}
			}

			try
			{
				lock (m_lock)
				{
					using (var xmlWriter = new XmlTextWriter(history ? m_savedFilePath : m_listFilePath, null))
					{
						xmlWriter.WriteStartDocument();
						xmlWriter.WriteStartElement(RootElement);
						xmlWriter.WriteAttributeString(VersionAttribute, FileVersion);

						for (var i = 0; i < CompletedItems.Count; i++)
						{
							var item = CompletedItems[i];
							// WriteItem opens exactly one element only when it returns true, so
							// the end element is written only in that case.
							if (item.State == DliItem.ItemState.Completed && WriteItem(xmlWriter, item))
							{
								xmlWriter.WriteFullEndElement();
							}
						}

						if (!history)
						{
							for (var i = 0; i < Items.Count; i++)
							{
								var item = Items[i];
								if (item.State == DliItem.ItemState.Completed && WriteItem(xmlWriter, item))
								{
									xmlWriter.WriteFullEndElement();
								}
							}

							// With 5 rows and the current item at index 3, this writes indices 2,
							// 1 and 0. With no current item it writes 4 down to 0. A current item
							// that is not in the model gives -2, so no model rows are written.
							var index = GetCurrentItem() != null
								? m_model.IndexOf(GetCurrentItem()) - 1
								: m_model.Count - 1;
							for (; index >= 0; index--)
							{
								DliItem item = m_model[index];
								if ((Items.Count <= 0 || Items.IndexOf(item) < 0) && WriteItem(xmlWriter, item))
								{
									xmlWriter.WriteFullEndElement();
								}
							}
						}

						xmlWriter.WriteFullEndElement();
						xmlWriter.Flush();
						xmlWriter.Close();
					}
				}
			}
			catch (Exception ex)
			{
				if (p_log.IsErrorEnabled) p_log.Error(TextTable.Get(69602) + ex.Message);
			}

			if (p_log.IsInfoEnabled) p_log.Info(TextTable.Get(69662));
		}

		/// <summary>
		/// Opens one element for the item, writes its attributes and leaves the element open for
		/// the caller to close. It writes no child elements, so a playlist read back has an
		/// explicit end tag and no sub-items.
		/// </summary>
		private bool WriteItem(XmlTextWriter xmlWriter, DliItem item)
		{
			DliItemInfo info;

			// An item that is still Opening is saved as a Ready single video with empty paths, so
			// the next import only records its URL.
			if (item.State == DliItem.ItemState.Opening)
			{
				xmlWriter.WriteStartElement(VideoElement);
				xmlWriter.WriteAttributeString(ItemTypeAttribute, TextTable.Get(69806));
				xmlWriter.WriteAttributeString(StateAttribute, DliItem.ItemState.Ready.ToString());
				xmlWriter.WriteAttributeString(UrlAttribute, item.Url);
				xmlWriter.WriteAttributeString(TitleAttribute, item.Title);
				xmlWriter.WriteAttributeString(DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
				xmlWriter.WriteAttributeString(FormatAttribute, item.SelectedFormat);
				xmlWriter.WriteAttributeString(ImagePathAttribute, string.Empty);
				xmlWriter.WriteAttributeString(StatusAttribute, string.Empty);
				xmlWriter.WriteAttributeString(OutputFileAttribute, string.Empty);
				return true;
			}

			// Items without detected info are left out, and false tells the caller not to close an
			// element.
			if (!DownloadHelper.TryGetItemInfo(item, out info))
			{
				return false;
			}

			xmlWriter.WriteStartElement(item.IsMultiItem ? PlaylistElement : VideoElement);
			xmlWriter.WriteAttributeString(ItemTypeAttribute, item.IsMultiItem ? TextTable.Get(69818) : TextTable.Get(69812));
			xmlWriter.WriteAttributeString(StateAttribute, item.State.ToString());
			xmlWriter.WriteAttributeString(UrlAttribute, item.Url);
			xmlWriter.WriteAttributeString(TitleAttribute, item.Title);
			xmlWriter.WriteAttributeString(EstimatedSizeAttribute, item.EstimatedSize);

			if (item.IsMultiItem)
			{
				xmlWriter.WriteAttributeString(VideoCountAttribute, item.VideoCount.ToString());
				// The checked count comes from the info's checked sub-items when that list is
				// present, and otherwise from the item itself.
				xmlWriter.WriteAttributeString(CheckedCountAttribute, info.CheckedSubItems != null ? info.CheckedSubItems.Count.ToString() : item.CheckedVideoCount.ToString());
				xmlWriter.WriteAttributeString(DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
				xmlWriter.WriteAttributeString(DefaultFormatAttribute, info.DefaultFormatForPlaylist.ToString());
			}
			else
			{
				xmlWriter.WriteAttributeString(DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
				xmlWriter.WriteAttributeString(FormatAttribute, item.SelectedFormat);
			}

			// When the image path is missing or points to no file, a held thumbnail is saved into
			// m_folder under a safe form of the title. If that name is taken, an index is added.
			// If the save fails, no image-path attribute is written.
			if ((string.IsNullOrEmpty(item.ImagePath) || !File.Exists(item.ImagePath)) && item.Thumbnail != null)
			{
				var strFileName = string.Format(TextTable.Get(69824), FileUtils.MakeSafeName(item.Title), TextTable.Get(69840));
				var strFileNameToUse = Path.Combine(m_folder, strFileName);
				if (File.Exists(strFileNameToUse))
				{
					strFileNameToUse = FileUtils.AppendIndexToFileName(strFileNameToUse);
				}

				try
				{
					item.Thumbnail.Save(strFileNameToUse);
					xmlWriter.WriteAttributeString(ImagePathAttribute, strFileNameToUse);
					item.ImagePath = strFileNameToUse;
				}
				catch (Exception e)
				{
					p_log.Error(TextTable.Get(69852) + e.ToString());
				}
			}
			else
			{
				xmlWriter.WriteAttributeString(ImagePathAttribute, item.ImagePath);
			}

			xmlWriter.WriteAttributeString(StatusAttribute, item.Status);
			xmlWriter.WriteAttributeString(OutputFileAttribute, info.OutputFileNameAfterDownloading);

			// Error details are stored only for Failed items, and the download date and UI culture
			// only for Completed ones.
			if (item.State == DliItem.ItemState.Failed)
			{
				xmlWriter.WriteAttributeString(LastErrorAttribute, info.LastError.ToString());
				xmlWriter.WriteAttributeString(LastErrorMessageAttribute, info.LastErrorMessage);
			}

			if (item.State == DliItem.ItemState.Completed)
			{
				xmlWriter.WriteAttributeString(DownloadDateAttribute, info.DownloadDate.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture));
				xmlWriter.WriteAttributeString(CultureAttribute, Thread.CurrentThread.CurrentUICulture.Name);
			}

			return true;
		}

		// The names Main calls the store by.

		/// <summary>Reads the popular list.</summary>
		public void Load()
		{
			LoadFromFile();
		}

		/// <summary>Writes the popular list.</summary>
		public void Save()
		{
			SaveItems();
		}

		/// <summary>Reads the history file again into CompletedItems.</summary>
		public void Refresh()
		{
			// LoadFromXml adds to CompletedItems without clearing it, so clearing here keeps
			// entries from being duplicated.
			CompletedItems.Clear();
			LoadFromXml();
		}

		/// <summary>Waits for a read or write of the list that is under way to end.</summary>
		public void Stop()
		{
			// The empty body blocks until another thread releases m_lock. Because the lock is
			// re-entrant, a call on the thread that already holds it returns at once.
			lock (m_lock)
			{
			}
		}

		/// <summary>The list holds a row.</summary>
		public bool HasItems
		{
			get { return m_model.Count > 0; }
		}

		/// <summary>A download has ended: a finished row on the list, or one in the history read back.</summary>
		public bool HasHistory
		{
			get { return CompletedItems.Count > 0 || m_model.Exists(item => item.State == DliItem.ItemState.Completed); }
		}

		public bool HasFailedItems
		{
			// Checks only Items, not the model or CompletedItems.
			get { return Items.Exists(item => item.State == DliItem.ItemState.Failed); }
		}
	}
}
