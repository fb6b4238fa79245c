/*
 * Menu event handlers for the main window, built on members of Main defined elsewhere. Settings
 * items mirror boolean preferences read through GetProvider(). Selection and list items are
 * enabled or disabled from the state of downloadView and downloadQueue. Most page items pass a
 * fixed string-table URL to AddUrlsToQueue. The support and help links build a localized address
 * from the current UI culture and open it in the browser. Besides locals, the handlers only read
 * and write shared members such as minimizeToTray, m_bActivated, historyItems and the view and
 * queue controls.
 */
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Controls;
namespace FreeAllDownload
{
	using StringTable = global::StringTable.StringTable;
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Each check mark is re-read from the preference provider every time this runs, so the
		/// menu shows the stored values rather than earlier clicks; each key is an enum member name
		/// turned into a string.
		/// </summary>
		private void RefreshSettingsMenu(object sender, EventArgs e)
		{
			this.menuItemAutoDownload.Checked = GetProvider().getBool(PreferenceKeys.AutoDownload.ToString());
			this.menuItemShutDown.Checked = GetProvider().getBool(Defs.PN.ShutDown.ToString());
			this.menuItemDownloadSubtitles.Checked = GetProvider().getBool(PreferenceKeys.DownloadSubtitles.ToString());
			this.menuItemFullDetection.Checked = GetProvider().getBool(PreferenceKeys.FullDetection.ToString());
			this.menuItemSkipDownloading.Checked = GetProvider().getBool(PreferenceKeys.SkipDownloading.ToString());
		}

		private void OpenStorePage(object sender, EventArgs e)
		{
			// A nonzero return from OpenStoreUrl counts as failure and is only logged; no dialog
			// is shown here.
			if (NetUtils.OpenStoreUrl() != 0)
			{
				Log.Error(StringTable.Get(21650));
			}
		}

		private void OpenHomePage(object sender, EventArgs e)
		{
			// Queues one table string with all five flags false, in the same way as the page
			// handlers further down.
			AddUrlsToQueue(StringTable.Get(21722), false, false, false, false, false);
		}

		private void OnExitClick(object sender, EventArgs e)
		{
			// The minimize-to-tray flag (the MinimizeToSystemTray option) is cleared before
			// exiting.
			minimizeToTray = false;
			// The flag is cleared before ExitApplication runs, so that call already sees it as
			// false.
			ExitApplication();
		}

		private void OpenOutputFolder(object sender, EventArgs e)
		{
			// The folder is taken from getOutputFolder at click time, so a changed output setting
			// is picked up on the next click.
			FileUtils.OpenDirectory(getOutputFolder());
		}

		private void UpdateMenuEnabled(object sender, EventArgs e)
		{
			// Once activated, the Activated entry is checked but disabled and Buy is hidden; Clear
			// list is enabled whenever the view holds at least one item, whatever its state.
			this.menuItemActivated.Enabled = !m_bActivated;
			this.menuItemActivated.Checked = m_bActivated;
			this.menuItemBuy.Visible = !m_bActivated;
			this.menuItemClearList.Enabled = this.downloadView.Items.Count > 0;
		}

		private void PauseSelectedItems(object sender, EventArgs e)
		{
			DliItem dliItem;
			// Each selected item is paused one at a time through PauseItem.
			using (IEnumerator<DliItem> enumerator = this.downloadView.SelectedItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					dliItem = enumerator.Current;
					PauseItem(dliItem);
				}
			}
		}

		private void ResumeSelectedItems(object sender, EventArgs e)
		{
			DliItem dliItem;
			// Each selected item is resumed one at a time; nothing is removed from the view.
			using (IEnumerator<DliItem> enumerator = this.downloadView.SelectedItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					dliItem = enumerator.Current;
					ResumeItem(dliItem);
				}
			}
		}

		/// <summary>
		/// Returns true at the first selected item whose State is Completed, so an empty selection
		/// gives false; for selected states Paused, Completed, Downloading it returns true on the
		/// second item.
		/// </summary>
		private bool AreAnySelectedItemsInCompletedState()
		{
			using (IEnumerator<DliItem> enumerator = this.downloadView.SelectedItems.GetEnumerator())
			{
				DliItem dliItem;
				while (enumerator.MoveNext())
				{
					dliItem = enumerator.Current;
					if (dliItem.State == DliItem.ItemState.Completed)
					{
						return true;
					}
				}
				return false;
			}
		}

		private void UpdateSelectionMenus(object sender, EventArgs e)
		{
			UpdateMenuStates();
			// Delete needs active items, and Select all needs at least one selected row.
			// Folder and history follow the queue's state.
			this.menuItemDelete.Enabled = HasActiveItems();
			this.menuItemSelectAll.Enabled = this.downloadView.SelectedItems.Count > 0;
			this.menuItemOpenFolder.Enabled = this.downloadQueue.HasItems;
			this.menuItemHistory.Enabled = this.downloadQueue.HasHistory;
		}

		private void OnMenuDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// Each time a dropdown closes, the view is notified with ParentEvent.Activated.
			this.downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
		}

		private void ShowDownloadHistory(object sender, EventArgs e)
		{
			// The queue is refreshed first so that CompletedItems is current before it is copied.
			this.downloadQueue.Refresh();
			// The combined list puts the earlier history items first, then the completed queue
			// items; the form receives this new list rather than either source collection.
			List<DliItem> historyList = new List<DliItem>();
			foreach (DliItem dliItem in this.historyItems)
			{
				historyList.Add(dliItem);
			}
			foreach (DliItem dliItem in this.downloadQueue.CompletedItems)
			{
				historyList.Add(dliItem);
			}
			GetHistoryForm().FormClosing += this.OnHistoryFormClosing;
			GetHistoryForm().ShowHistory(historyList, GetProvider());
		}

		private void OpenFeaturedPage(object sender, EventArgs e)
		{
			// The featured, weekly top and Billboard pages pass true as the third flag to
			// AddUrlsToQueue, while the matching tab handlers below leave every flag false.
			AddUrlsToQueue(StringTable.Get(21794), false, false, true, false, false);
		}

		private void OpenWeeklyTopPage(object sender, EventArgs e)
		{
			// The table string is followed by the string GetYouTubeTopListsDateString returns for
			// WeeklyTop, so the queued URL depends on what that helper computes at click time.
			AddUrlsToQueue(StringTable.Get(21880) + YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.WeeklyTop), false, false, true, false, false);
		}

		private void OpenBillboardPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(21968) + YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.Billboard20), false, false, true, false, false);
		}

		private void RunTroubleshooter(object sender, EventArgs e)
		{
			AlnoZa.Troubleshooter.Troubleshooter troubleshooter;
			// The troubleshooter gets the same preference provider and log as the main window, and
			// runs ApplyProxySettings whenever it raises CustomSettingChecked.
			troubleshooter = new AlnoZa.Troubleshooter.Troubleshooter(GetProvider(), DvsMain.Log);
			troubleshooter.CustomSettingChecked += new VoidDelegate(this.ApplyProxySettings);
			troubleshooter.Run(this);
		}

		private void ApplyProxySettings()
		{
			// Settings are written to the registry before UpdateProxySettings runs, and the two
			// calls keep that order.
			WriteProxySettingsToRegistry();
			UpdateProxySettings();
		}

		private void OpenSupportLink(object sender, EventArgs e)
		{
			string urlCultureName;
			string rootUrl;
			string pageUrl;
			string cultureName;
			// Both variables start as the UI culture name; only urlCultureName may be replaced,
			// while cultureName is kept for the comparison.
			urlCultureName = Thread.CurrentThread.CurrentUICulture.Name;
			cultureName = Thread.CurrentThread.CurrentUICulture.Name;
			if (cultureName != null)
			{
				// If the culture equals any of three table strings, the URL uses a fourth table
				// string as its culture name; every other culture passes through unchanged.
				if (StringTable.Get(22050).Equals(cultureName) || StringTable.Get(22064).Equals(cultureName) || StringTable.Get(22078).Equals(cultureName))
				{
					urlCultureName = StringTable.Get(22092);
				}
			}
			rootUrl = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.CompanyWwwRootUrlLangTemplate, urlCultureName, false, 0);
			// A table string is appended only when the formatted root lacks the checked ending,
			// and the page part is added after that.
			if (!rootUrl.EndsWith(StringTable.Get(22106)))
			{
				rootUrl = rootUrl + StringTable.Get(22112);
			}
			pageUrl = rootUrl + StringTable.Get(22118);
			// A nonzero return from OpenUrlInBrowser counts as failure, and the full page address
			// is written into the error message.
			if (NetUtils.OpenUrlInBrowser(pageUrl) != 0)
			{
				DvsMain.Log.Error(StringTable.Get(22136) + pageUrl + StringTable.Get(22178));
			}
		}

		/// <summary>
		/// Builds its address in the same steps as OpenSupportLink and differs only in the
		/// string-table entries it uses for the culture list, the ending and the page.
		/// </summary>
		private void OpenHelpLink(object sender, EventArgs e)
		{
			string urlCultureName;
			string rootUrl;
			string pageUrl;
			string cultureName;
			urlCultureName = Thread.CurrentThread.CurrentUICulture.Name;
			cultureName = Thread.CurrentThread.CurrentUICulture.Name;
			if (cultureName != null)
			{
				if (StringTable.Get(22206).Equals(cultureName) || StringTable.Get(22220).Equals(cultureName) || StringTable.Get(22234).Equals(cultureName))
				{
					urlCultureName = StringTable.Get(22248);
				}
			}
			rootUrl = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.CompanyWwwRootUrlLangTemplate, urlCultureName, false, 0);
			if (!rootUrl.EndsWith(StringTable.Get(22262)))
			{
				rootUrl = rootUrl + StringTable.Get(22268);
			}
			pageUrl = rootUrl + StringTable.Get(22274);
			if (NetUtils.OpenUrlInBrowser(pageUrl) != 0)
			{
				DvsMain.Log.Error(StringTable.Get(22350) + pageUrl + StringTable.Get(22392));
			}
		}

		private void EditSelectedTitle(object sender, EventArgs e)
		{
			// Only the first selected item is edited, so SelectedItems must hold at least one
			// entry when this runs.
			this.downloadView.SelectedItems[0].EditTitle();
		}

		private void OpenPlaylistPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(22420), false, false, false, false, false);
		}

		private void OpenWeeklyTopsTab(object sender, EventArgs e)
		{
			// Uses the same address form as OpenWeeklyTopPage, but passes every AddUrlsToQueue
			// flag as false.
			AddUrlsToQueue(StringTable.Get(22506) + YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.WeeklyTop), false, false, false, false, false);
		}

		private void OpenBillboardTab(object sender, EventArgs e)
		{
			// Uses the same address form as OpenBillboardPage, with every flag false.
			AddUrlsToQueue(StringTable.Get(22594) + YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.Billboard20), false, false, false, false, false);
		}

		/// <summary>
		/// This handler and those after it each queue a single fixed table string with all five
		/// flags false.
		/// </summary>
		private void OpenTrendingPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(22676), false, false, false, false, false);
		}

		private void OpenPopularPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(22738), false, false, false, false, false);
		}

		private void OpenNewReleasesPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(22844), false, false, false, false, false);
		}

		private void OpenChartsPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(22938), false, false, false, false, false);
		}

		private void OpenGenresPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(23020), false, false, false, false, false);
		}

		private void OpenArtistsPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(23116), false, false, false, false, false);
		}

		private void OpenAlbumsPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(23222), false, false, false, false, false);
		}

		private void OpenVideosPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(23316), false, false, false, false, false);
		}

		private void OpenChannelsPage(object sender, EventArgs e)
		{
			AddUrlsToQueue(StringTable.Get(23412), false, false, false, false, false);
		}
	}
}
