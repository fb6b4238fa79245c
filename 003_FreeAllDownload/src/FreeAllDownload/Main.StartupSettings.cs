/*
 * Runs the main window's startup sequence and builds and handles its popular-items menu.
 * ApplyStartupSettings loads the saved download queue, fills the menu from the stored popular list
 * or from BuildPopularLists, applies command-line presets, output folder and URLs, then enables
 * the paste button and runs the clipboard and AVG checks. FillPopularMenu tags each menu item with
 * its PopularListItem, which OnPopularItemClick reads back to queue that item's URL.
 * ApplyActivationResult consumes a one-time registry flag after activation and then closes ad
 * banners through CloseAdBanners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.AppFx;
using System.Runtime.CompilerServices;
using AlnoZa.Resources;
using AlnoZa.VideoUtils;
using AlnoZa.Presets;
using System.Threading;
using AlnoZa.DialogForms;
using AlnoZa.YouTubeResources;
using AlnoZa.SubscriptionMgr2;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		#region Base functionality
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyStartupSettings()
		{
			// The paste and action buttons stay disabled while the queue and command-line URLs
			// load; only the paste button is re-enabled further down.
			pasteButton.Enabled = false;
			actionButton.Enabled = false;
			AlnoZa.Utils.SysUtils.DisableClickSounds();
			UpdateProxySettings();

			Thread adsThread = new Thread(new ThreadStart(AlnoZa.Utils.AdsHelper.getAdsParams));
			// The ads thread is given the UI thread's culture so anything it formats or looks up
			// uses the same language as the window.
			adsThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			adsThread.Start();

			downloadQueue.Load();
			// A stored popular list is reused as is; a default list is built only when none was
			// saved or it is empty.
			if (downloadQueue.PopularFormats == null || downloadQueue.PopularFormats.Count == 0)
			{
				downloadQueue.PopularFormats = BuildPopularLists();
			}
			FillPopularMenu(downloadQueue.PopularFormats);
			downloadView.Refresh();

			if (CommandLineHelper.ReadCmdArgs())
			{
				// PresetDIndex is 1-based, so 1 selects preset 0 and the valid range is 1 to
				// Presets.Length. An out-of-range value falls back to the default preset, but only
				// when no quality is stored yet.
				if (CommandLineHelper.PresetDIndex > 0 && CommandLineHelper.PresetDIndex <= qualityPresets.Presets.Length)
				{
					GetProvider().@set(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString(), CommandLineHelper.PresetDIndex - 1);
				}
				else if (!GetProvider().containsKey(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString()))
				{
					GetProvider().@set(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString(), qualityPresets.DefaultPreset);
				}

				// PresetCIndex follows the same 1-based rule; a value of 0 selects the first combo
				// entry only when the extender is a DummyExtender.
				if (CommandLineHelper.PresetCIndex > 0 && CommandLineHelper.PresetCIndex <= presets.Presets.Length)
				{
					SelectPreset(CommandLineHelper.PresetCIndex - 1);
				}
				else if (CommandLineHelper.PresetCIndex == 0 && appExtender is AlnoZa.AppFxApi.DummyExtender)
				{
					comboBoxPresets.SelectedIndex = 0;
				}

				if (!string.IsNullOrEmpty(CommandLineHelper.OutputDir))
				{
					GetProvider().@set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), CommandLineHelper.OutputDir);
					DvsMain.Log.Debug("OutputDir from commandline: " + CommandLineHelper.OutputDir);
				}
			}

			// AskToPastePlaylist is switched off while command-line URLs are queued, so those adds
			// raise no playlist prompt, and the saved value is restored afterwards.
			bool askToPastePlaylist = GetProvider().getBool(PreferenceKeys.AskToPastePlaylist.ToString());
			GetProvider().@set(PreferenceKeys.AskToPastePlaylist.ToString(), false);
			if (!string.IsNullOrEmpty(CommandLineHelper.Urls))
			{
				AddUrlsToQueue(CommandLineHelper.Urls, true, false, true, false, false);
			}
			if (!string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath))
			{
				AddUrlToQueue(CommandLineHelper.UrlsFilePath, true, false);
			}
			GetProvider().@set(PreferenceKeys.AskToPastePlaylist.ToString(), askToPastePlaylist);

			if (GetProvider().getBool(PreferenceKeys.SaveHistory.ToString()))
			{
				// UpdateItemsView gets true only when neither a URL list nor a URL file came from
				// the command line.
				UpdateItemsView(string.IsNullOrEmpty(CommandLineHelper.Urls) && string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath));
			}

			pasteButton.Enabled = true;
			pasteButton.Focus();
			RefreshToolbarState();
			UpdateEmptyState();

			// Clipboard text is queued at startup only when AutoPasteUrl is on and the clipboard
			// holds text.
			if (GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AutoPasteUrl.ToString()) && Clipboard.ContainsText())
			{
				AddUrlsToQueue(GetClipboardText(), true, false, true, false, false);
			}

			if (GetProvider().getBool(PreferenceKeys.NotifyAboutRunningAvg.ToString()) && AlnoZa.Utils.Functions.checkForAVG())
			{
				ShowAvgNotificationDialog();
				// When AVG is found, the connection count is capped only if
				// LimitDownloadTo3threads is set; the dialog is shown first and may switch off
				// further notifications.
				if (GetProvider().getBool(PreferenceKeys.LimitDownloadTo3threads.ToString()))
				{
					GetProvider().@set(PreferenceKeys.NumberOfConnections.ToString(), NR_OF_CONNECTIONS_IF_AVG_RUNNING);
				}
			}
		}

		/// <summary>
		/// Builds the default popular list from three parallel tables indexed together, so titles
		/// and imageNames need at least as many entries as urls (six each here).
		/// </summary>
		private List<MediaFormatHelper.PopularListItem> BuildPopularLists()
		{
			List<string> urls = new List<string>()
			{
				StringTable.StringTable.Get(18334),
				StringTable.StringTable.Get(18352),
				StringTable.StringTable.Get(18382),
				StringTable.StringTable.Get(18394),
				StringTable.StringTable.Get(18410),
				StringTable.StringTable.Get(18426)
			};
			List<string> titles = new List<string>()
			{
				StringTable.StringTable.Get(18630),
				StringTable.StringTable.Get(18678),
				StringTable.StringTable.Get(18738),
				StringTable.StringTable.Get(18796),
				StringTable.StringTable.Get(18858),
				StringTable.StringTable.Get(18920)
			};
			List<string> imageNames = new List<string>()
			{
				StringTable.StringTable.Get(18982),
				StringTable.StringTable.Get(19006),
				StringTable.StringTable.Get(19036),
				StringTable.StringTable.Get(19064),
				StringTable.StringTable.Get(19096),
				StringTable.StringTable.Get(19128)
			};

			string[] alwaysExcluded = new string[]
			{
				StringTable.StringTable.Get(19160),
				StringTable.StringTable.Get(19188)
			};
			string[] excludedForClassic = new string[]
			{
				StringTable.StringTable.Get(19226),
				StringTable.StringTable.Get(19244),
				StringTable.StringTable.Get(19256),
				StringTable.StringTable.Get(19272),
				StringTable.StringTable.Get(19288),
				StringTable.StringTable.Get(19322),
				StringTable.StringTable.Get(19352),
				StringTable.StringTable.Get(19394),
				StringTable.StringTable.Get(19414),
				StringTable.StringTable.Get(19442),
				StringTable.StringTable.Get(19462),
				StringTable.StringTable.Get(19494),
				StringTable.StringTable.Get(19522),
				StringTable.StringTable.Get(19560)
			};
			string[] excludedForOthers = new string[]
			{
				StringTable.StringTable.Get(19588),
				StringTable.StringTable.Get(19618),
				StringTable.StringTable.Get(19646),
				StringTable.StringTable.Get(19678)
			};

			List<MediaFormatHelper.PopularListItem> items = new List<MediaFormatHelper.PopularListItem>();
			// Classic builds drop the URLs in excludedForClassic and all other programs drop those
			// in excludedForOthers; alwaysExcluded applies to both.
			bool isClassic = AlnoZa.Utils.Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeYouTubeToMP3ConverterClassic;

			for (int i = 0; i < urls.Count; i++)
			{
				if (Array.IndexOf(alwaysExcluded, urls[i]) >= 0)
					continue;
				if (isClassic && Array.IndexOf(excludedForClassic, urls[i]) >= 0)
					continue;
				if (!isClassic && Array.IndexOf(excludedForOthers, urls[i]) >= 0)
					continue;

				// Every built item gets group 0 and the default category, so FillPopularMenu adds
				// no separators between them.
				items.Add(new MediaFormatHelper.PopularListItem(urls[i], titles[i], 0u, default(MediaFormatHelper.PopularListCategory), imageNames[i]));
			}
			return items;
		}

		private void FillPopularMenu(IList<MediaFormatHelper.PopularListItem> items)
		{
			// popularMenuSeparator and footerMenuItem are reused instances that are added again
			// after each Clear.
			popularMenu.DropDownItems.Clear();
			// An empty or null list leaves only the footer, without the separator.
			if (items == null || items.Count == 0)
			{
				popularMenu.DropDownItems.Add(footerMenuItem);
				return;
			}

			// A separator goes in each time GroupId rises above the last group, e.g. groups 0,0,1
			// give two items, a separator, then one item. A lower GroupId adds none.
			uint groupId = items[0].GroupId;
			try
			{
				// If building an item throws, the items added so far stay and the separator and
				// footer are still appended.
				foreach (MediaFormatHelper.PopularListItem item in items)
				{
					ToolStripMenuItem menuItem = new ToolStripMenuItem();
					if (item.Category == MediaFormatHelper.PopularListCategory.Latest)
						menuItem.Text = string.Format(AlnoZa.YouTubeResources.Strings.LatestFrom, item.Title);
					else if (item.Category == MediaFormatHelper.PopularListCategory.LatestFunny)
						menuItem.Text = string.Format(AlnoZa.YouTubeResources.Strings.LatestFunnyFrom, item.Title);
					else
						menuItem.Text = item.Title;
					// The Tag holds the source item so the click handler can read its URL back.
					menuItem.Tag = item;
					if (!string.IsNullOrEmpty(item.ImageResourceName))
					{
						menuItem.Image = DownloadHelper.LoadYouTubeResourceImage(item.ImageResourceName);
					}
					menuItem.Click += new EventHandler(OnPopularItemClick);

					if (groupId < item.GroupId)
					{
						popularMenu.DropDownItems.Add(new ToolStripSeparator());
						groupId = item.GroupId;
					}
					popularMenu.DropDownItems.Add(menuItem);
				}
			}
			catch (Exception)
			{
			}

			popularMenu.DropDownItems.Add(popularMenuSeparator);
			popularMenu.DropDownItems.Add(footerMenuItem);
		}

		private void OnPopularItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
			// An item without a PopularListItem tag, such as the footer if it shares this handler,
			// queues nothing.
			MediaFormatHelper.PopularListItem item = menuItem.Tag as MediaFormatHelper.PopularListItem;
			if (item != null)
			{
				AddUrlsToQueue(item.Url, false, false, false, false, false);
			}
		}

		private void ShowAvgNotificationDialog()
		{
			AVGDialogForm dialog = CreateAvgDialogForm();
			// The stored flag means "notify", so it is inverted for the dialog's checkbox and
			// inverted back after it. E.g. notify true gives doNotShowAgain false; if the user
			// ticks it, true is returned and notify is saved as false.
			bool doNotShowAgain = !GetProvider().getBool(PreferenceKeys.NotifyAboutRunningAvg.ToString());
			dialog.ShowModal(ref doNotShowAgain);
			GetProvider().@set(PreferenceKeys.NotifyAboutRunningAvg.ToString(), !doNotShowAgain);
		}

		private void ApplyActivationResult(ActivationResult result)
		{
			// The parameter is not read. Nothing runs once m_bActivated is already set.
			if (m_bActivated)
				return;

			if (DvsMain.Log.IsDebugEnabled)
			{
				DvsMain.Log.Debug(StringTable.StringTable.Get(19704));
			}

			// An exception from any step, such as the registry key failing to open, silently skips
			// the remaining steps.
			try
			{
				Regedit regedit = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, AlnoZa.Utils.Programs.DVS_REG_KEY, true);
				regedit.Open(true);
				// RecentlyActivated works as a one-time marker: when present, the subscription is
				// re-read, accelerated download is enabled and the proxy connection count is
				// reset. Then the value is deleted so this block does not run again on later
				// calls.
				if (regedit.ValueExists(AlnoZa.AppFxApi.Defs.PN.RecentlyActivated.ToString()))
				{
					ReadSubscriptionInfo();
					GetProvider().@set(PreferenceKeys.EnableAcceleratedDownload.ToString(), true);
					GetProvider().@set(PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(), DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
					regedit.DeleteValue(AlnoZa.AppFxApi.Defs.PN.RecentlyActivated.ToString(), false);
					CloseAdBanners();
				}
			}
			catch (Exception)
			{
			}
		}

		private void CloseAdBanners()
		{
			// Each banner closes only when m_bActivated is set at this point and the control
			// exists and is visible.
			if (m_bActivated && webBanner != null && webBanner.Visible)
			{
				webBanner.CloseBanner();
			}

			if (m_bActivated && startupControl != null && startupControl.Visible)
			{
				OnStartupClosed();
			}
		}
		#endregion
	}
}
