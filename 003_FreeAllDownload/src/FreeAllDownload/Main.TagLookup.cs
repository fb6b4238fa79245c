/*
 * Handles two chores of the main window: switching the interface language and looking up music
 * tags for a converted file. A language switch moves the check mark in the language menu, applies
 * the culture to localized controls, relabels the popular-list items and saves the choice. Tag
 * lookup starts a worker thread that analyzes the output file while a modal progress form blocks
 * the window. The worker marshals the result onto the UI thread, copies the found artist, title,
 * album, genre, year, track and artwork into a TagsInfo, shows any failure message and then closes
 * the form. The tagsForm field is the state the two threads share.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.RockIdHelper;
using AlnoZa.RockId_EXTERN;
using AlnoZa.Utils;
using BrareniaMain = AlnoZa.AppFx.DvsMain;

namespace FreeAllDownload
{
	/// <summary>
	///     This is the main class
	/// </summary>
	public partial class Main : BrareniaMain
	{
		/// <summary>
		/// Created on the UI thread by StartTagAnalysis and closed from the worker thread by
		/// CheckShowTagsForm.
		/// </summary>
		private GettingTagsForm tagsForm;
		private Dl2View downloadView;
		/// <summary>
		/// Each item's Tag holds a culture name in the same form as CultureInfo.Name, which
		/// ApplyLanguage compares against.
		/// </summary>
		private ToolStripMenuItem languageMenu;
		/// <summary>
		/// Only items whose Tag is a PopularListItem are relabelled when the language changes; the
		/// others are skipped.
		/// </summary>
		private ToolStripMenuItem popularMenu;

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void ApplyLanguage(string culture)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace("ReSortDownloads=" + culture);
			}
			// If the requested culture is already the current UI culture, the method returns at
			// once and neither the menu nor the saved setting changes.
			string selectedCulture = Thread.CurrentThread.CurrentUICulture.Name;
			if (culture == selectedCulture)
			{
				return;
			}
			int i;
			int selectedIndex = -1;
			int curSelectedIndex = -1;
			// Both indices are found in one pass; an index stays -1 when no item's Tag matches,
			// and that check mark is then left alone.
			for (i = 0; i < languageMenu.DropDownItems.Count; i++)
			{
				if ((languageMenu.DropDownItems[i].Tag as string) == selectedCulture)
				{
					selectedIndex = i;
				}
				if ((languageMenu.DropDownItems[i].Tag as string) == culture)
				{
					curSelectedIndex = i;
				}
			}
			if (selectedIndex >= 0)
			{
				(languageMenu.DropDownItems[selectedIndex] as ToolStripMenuItem).Checked = false;
			}
			if (curSelectedIndex >= 0)
			{
				(languageMenu.DropDownItems[curSelectedIndex] as ToolStripMenuItem).Checked = true;
			}
			// RefreshPopularMenu also applies the culture through locMgr, so the culture is
			// applied before it is written out.
			RefreshPopularMenu(culture);
			locMgr.WriteCurrentCulture();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void RefreshPopularMenu(string culture)
		{
			locMgr.ApplyCultureForAll(culture);
			foreach (ToolStripItem subItem in popularMenu.DropDownItems)
			{
				var itt = subItem.Tag as MediaFormatHelper.PopularListItem;
				if (itt == null)
					continue;
				// LatestFunny and Latest use localized format strings, while any other category
				// uses the fixed English "Popular {0}" with the title filled in.
				subItem.Text = String.Format((itt.Category == MediaFormatHelper.PopularListCategory.LatestFunny ? PRD.GetMyMenuItemLatestFunniestText() : (itt.Category == MediaFormatHelper.PopularListCategory.Latest ? PRD.GetMyMenuItemLatestText() : "Popular {0}")), itt.Title);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void RunAnalysisThread(object convItm)
		{
			Log.Debug("BEGIN GettingTagsFormStarter");
			// Worker thread entry point; Thread.Start passes the ConversionItem in as an object.
			CheckShowTagsForm(convItm as ConversionItem);
			Log.Debug("END GettingTagsFormStarter");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void StartTagAnalysis(ConversionItem convItm)
		{
			if (!File.Exists(convItm.OutFilePath))
			{
				return;
			}
			// The worker starts before the form exists, and ShowModal blocks the UI thread until
			// the worker calls CloseForm.
			Thread thr = new Thread(RunAnalysisThread);
			thr.Start(convItm);
			tagsForm = new GettingTagsForm(GetMainForm());
			tagsForm.ShowModal(Path.GetFileName(convItm.OutFilePath));
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void CheckShowTagsForm(ConversionItem convItm)
		{
			if (!File.Exists(convItm.OutFilePath))
			{
				return;
			}
			var dict = new DictHelper();
			var rockIdHelper = new RockIdHelper();
			// Analyze fills dict with the entries it finds and returns a result code that
			// UpdateTagsInfoData interprets, where 0 shows no message.
			var res = rockIdHelper.Analyze(convItm.OutFilePath, dict);
			
			try
			{
				// Exceptions from tag filling, such as a failed artwork download, are logged and
				// go no further, so the progress form still closes.
				UpdateTagsInfoData(convItm.Info as TagsInfo, res, dict, false);
			}
			catch (Exception ex)
			{
				Log.Error("Failed to fill tags for " + convItm.OutFilePath + ": " + ex.Message);
			}

			// Closing the modal form ends the wait in StartTagAnalysis.
			if (tagsForm != null)
				tagsForm.CloseForm();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void UpdateTagsInfoData(TagsInfo info, int res, DictHelper dict, bool forceApply)
		{
			if (InvokeRequired)
			{
				// Invoke is synchronous, so the worker waits until the tags are applied and any
				// message box is dismissed before it closes the progress form.
				Invoke(new TagsApplyCallback(UpdateTagsInfoData), new object[] { info, res, dict, forceApply });
				return;
			}
			// Found entries are applied whatever the result code, so partial results still reach
			// the tags.
			PrepareTagsForWrite(info, dict);
			if ((res == 0) || (forceApply == true))
			{
				return;
			}
			// Code 1287 shows the service error text, 1288 and 1289 show nothing, and any other
			// nonzero code shows the not-found text; every nonzero code is logged.
			if (res == 1287)
			{
				MessageBox.Show(GetMainForm(), GetTagsServiceErrorText(), GetInformationText());
			}
			else if ((res != 1289) && (res != 1288))
			{
				MessageBox.Show(GetMainForm(), GetTagsNotFoundText(), GetInformationText());
			}
			Log.Error("Failed to get tags for " + info.Title + ", result: " + res);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void PrepareTagsForWrite(TagsInfo info, DictHelper dict)
		{
			if ((dict == null) || (info == null))
			{
				return;
			}
			// When the main form is loaded, a copy is filled and handed to its Update, which
			// leaves the conversion item's own TagsInfo untouched; otherwise the original is
			// filled in place.
			if (GetMainForm().IsLoaded)
			{
				info = new TagsInfo(info);
			}
			FillTagsFromEntries(dict, info);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void FillTagsFromEntries(DictHelper dict, TagsInfo info)
		{
			if (dict == null)
			{
				return;
			}
			// Each field is overwritten only when its entry has text, so an empty lookup keeps the
			// earlier value.
			var artist = dict.FindEntry(RockIdEntryIds.Artist.ToString()).GetValue();
			if (!String.IsNullOrEmpty(artist))
			{
				info.Artist = (artist);
			}
			var title = dict.FindEntry(RockIdEntryIds.Track.ToString()).GetValue();
			if (!String.IsNullOrEmpty(title))
			{
				info.Title = (title);
			}
			var album = dict.FindEntry(RockIdEntryIds.Release.ToString()).GetValue();
			if (!String.IsNullOrEmpty(album))
			{
				info.Album = (album);
			}
			var genre = dict.FindEntry(RockIdEntryIds.ReleaseGenre.ToString()).GetValue();
			if (!String.IsNullOrEmpty(genre))
			{
				info.Genre = genre;
			}
			var date = dict.FindEntry(RockIdEntryIds.ReleaseDate.ToString()).GetValue();
			if (!String.IsNullOrEmpty(date))
			{
				// A bare year is kept as it is; a date is read in the invariant culture, and text
				// that is neither leaves the year unchanged. Only the year is kept.
				DateTime dt;
				int year;
				if (Int32.TryParse(date, out year))
					info.Year = (year.ToString());
				else if (DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
					info.Year = (dt.Year.ToString());
			}
			var trackNumber = dict.FindEntry(RockIdEntryIds.TrackNumber.ToString()).GetValue();
			int track = 0;
			// "7" sets track 7, while "0", a negative number or non-numeric text leaves Track
			// unchanged.
			if (Int32.TryParse(trackNumber, out track))
			{
				if (track > 0)
					info.Track = track;
			}
			var artworkUrl = dict.FindEntry(RockIdEntryIds.ReleaseArtworkUrl.ToString()).GetValue();
			if (!String.IsNullOrEmpty(artworkUrl))
			{
				var artworkImage = new PictureBox();
				// Load fetches the image synchronously, and because this runs inside Invoke it
				// holds the UI thread until the download finishes.
				artworkImage.Load(artworkUrl);
				var artworkFilePath = SaveArtworkToFile(artworkImage.Image);
				if (artworkImage.Image != null)
					artworkImage.Image.Dispose();
				artworkImage.Dispose();
				// File.Exists returns false for a null path, so a failed save adds no artwork.
				if (File.Exists(artworkFilePath))
				{
					info.Artworks.Add(ArtworkType.Original, artworkFilePath);
					info.Artworks.UsableArtwork = ArtworkType.Original;
					info.ArtworkFileName = artworkFilePath;
				}
			}
			if (GetMainForm().IsLoaded)
			{
				GetMainForm().Update(info);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private TagsInfo FindTagsByPath(string convOutFilePath)
		{
			// The search matches on the converted output path, and a multi-item is searched only
			// through its sub-items; the first match is returned, or null if none is found.
			foreach (DliItem dli in downloadView.Items)
			{
				var dii = dli.UserData as DliItemInfo;
				if (dli.IsMultiItem)
				{
					foreach (DliItem item in dii.SubItems)
					{
						var subItemInfo = item.UserData as DliItemInfo;
						if (subItemInfo.ConvItem != null)
						{
							if (subItemInfo.ConvItem.OutFilePath == convOutFilePath)
							{
								return subItemInfo.ConvItem.Info as TagsInfo;
							}
						}
					}
					continue;
				}
				if (dii.ConvItem != null)
				{
					if (dii.ConvItem.OutFilePath == convOutFilePath)
					{
						return dii.ConvItem.Info as TagsInfo;
					}
				}
			}
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string SaveArtworkToFile(Image img)
		{
			if (img == null)
			{
				return null;
			}
			// The output folder comes from the settings provider and is created if it is missing.
			String dir = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());
			try
			{
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}
			}
			catch
			{
				// If creating the folder throws, the method falls back to the folder given by
				// FileUtils.GetMyVideoFolderPath.
				dir = FileUtils.GetMyVideoFolderPath();
			}
			if (String.IsNullOrEmpty(dir) || !Directory.Exists(dir))
			{
				return null;
			}
			// The target is dir\artwork.png passed through AppendIndexToFileName, and its path is
			// returned only if the save succeeds, else null.
			String fileName = FileUtils.AppendIndexToFileName(String.Format("{0}\\artwork.png", dir));
			String back;
			try
			{
				img.Save(fileName);
				back = fileName;
			}
			catch
			{
				back = null;
			}
			return back;
		}
	}
}
