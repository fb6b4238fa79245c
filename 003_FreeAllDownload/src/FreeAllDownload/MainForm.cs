/*
 * Handles the main window's actions on the selected download items: writing tags once downloads
 * finish, opening the output location, choosing an output folder, showing statistics, drawing
 * preset rows, reporting progress and laying out the toolbar. For tags, OnTagsButtonClick first
 * checks that every selected item is Completed. It then collects conversion data, shows the tags
 * form modally and applies the result. Finally it hands the selection to ProcessItemsInBackground
 * on a new thread. The folder handlers read the first selected item's DliItemInfo and fall back to
 * the configured output folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;


namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Runs on the worker thread started by OnTagsButtonClick. The argument must be an
		/// IList&lt;DliItem&gt;: anything else makes convItems null and the loop throws.
		/// </summary>
		private void ProcessItemsInBackground(object state)
		{
			IList<DliItem> convItems = state as IList<DliItem>;

			if (Log.IsDebugEnabled)
				Log.Debug(@"зззззззззззззззззззз ззззззззззззззззззз");

			foreach (DliItem item in convItems)
			{
				// Multi-items write tags for every entry in SubItems, not only the checked ones
				// that UpdateProgress counts; entries without a ConvItem are skipped.
				if (item.IsMultiItem)
				{
					foreach (DliItem subItem in (item.UserData as DliItemInfo).SubItems)
					{
						ConversionItem ci = (subItem.UserData as DliItemInfo).ConvItem;
						if (null != ci)
							WriteConversionTags(ci);
					}
				}
				else
				{
					ConversionItem ci = (item.UserData as DliItemInfo).ConvItem;
					if (null != ci)
						WriteConversionTags(ci);
				}
			}

			if (Log.IsDebugEnabled)
				Log.Debug(@"ззззззззззззззззззз ззззззззззззззззззз");
		}

		private void OnTagsButtonClick(object sender, EventArgs e)
		{
			if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
			{
				AlnoZa.AppFx.DvsMain.Log.Debug(@"Starting conversion.");
			}

			// The loop stops at the first selected item that is not Completed; an empty selection
			// leaves done true and the tags form still opens.
			bool done = true;
			foreach (DliItem item in downloadView.SelectedItems)
			{
				if (item.State == AlnoZa.Utils.DliItem.ItemState.Completed)
					continue;

				done = false;

				break;
			}

			if (!done)
			{
				ShowMessageWithButtons(GetBeAbleSetTagsAfterDownloadCompleteText(), GetInformationText(), MessageBoxButtons.OK);
				return;
			}

			AlnoZa.Utils.TagsFormStateData tagFormData;
			// CollectConversions also returns the current tag state, which seeds the form as its
			// initial values.
			IList<ConversionInfo> convInfos = CollectConversions(downloadView.SelectedItems, out tagFormData);

			AlnoZa.Utils.TagsFormStateData newTagFormData;
			// Cancelling the form returns before anything is applied or any thread starts.
			if (!GetTagsForm().ShowModal(this, convInfos, out newTagFormData, tagFormData, true))
			{
				return;
			}

			ApplyConversionInfos(convInfos, newTagFormData);

			Thread thr = new Thread(ProcessItemsInBackground);
			// The selection object itself becomes the thread argument, so it must be an
			// IList<DliItem> for ProcessItemsInBackground to work.
			StartThread(thr, downloadView.SelectedItems);
		}

		private void OnOpenOutputClick(object sender, EventArgs e)
		{
			if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
				AlnoZa.AppFx.DvsMain.Log.Debug(@"Opening output folder.");

			// With nothing selected, the configured output folder is opened.
			if (GetDliItemCount(downloadView.SelectedItems) == 0)
			{
				FileUtils.OpenDirectory(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()));
				return;
			}

			AlnoZa.Utils.DliItem item = downloadView.SelectedItems[0];

			AlnoZa.Utils.DliItemInfo info;
			if (DownloadHelpers.DownloadHelper.TryGetItemInfo(item, out info) == false)
			{
				return;
			}

			// The converted file is preferred, then the downloaded file; if neither exists, the
			// folder fallback below is used.
			string output = info.OutputFileNameAfterConversion;

			if (false == FileExists(output))
			{
				output = info.OutputFileNameAfterDownloading;
			}

			bool opened = FileExists(output);

			if (opened)
			{
				try
				{
					AlnoZa.Utils.FileUtils.OpenContainingFolder(output);
				}
				catch (Exception ex)
				{
					AlnoZa.AppFx.DvsMain.Log.Error(@"OpenContainingFolder failed" + output + @"Exception.ToString():" + ex.ToString());
					// The failure is logged and the flag cleared so the folder fallback still
					// opens something.
					opened = false;
				}
			}

			if (!opened)
			{
				// The item's own folder is used only if it exists on disk, otherwise the
				// configured folder.
				string folder = Directory.Exists(info.OutputFolder)
					? info.OutputFolder
					: GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());

				FileUtils.OpenDirectory(folder);
			}
		}

		private void OnChooseFolderClick(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
				Log.Debug(@"Starting change folder.");

			FolderBrowserDialog dlg = new FolderBrowserDialog();
			DliItemInfo info;

			// The dialog starts at the first selected item's folder only when that folder is set
			// and exists.
			if (GetDliItemCount(downloadView.SelectedItems) > 0 && (info = downloadView.SelectedItems[0].UserData as DliItemInfo) != null && info.OutputFolder != null && Directory.Exists(info.OutputFolder))
			{
				dlg.SelectedPath = info.OutputFolder;
			}

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// The chosen path goes to every selected item through PrepareItemFolder.
				SetOutputFolder(downloadView.SelectedItems, dlg.SelectedPath);
			}
			dlg.Dispose();
		}

		private void OnStatisticsClick(object sender, EventArgs e)
		{
			using (StatisticsForm sf = new StatisticsForm(this))
			{
				sf.ShowForm(GetStatistics());
			}
		}
	}



	public partial class Main : DvsMain
	{
		private void OnDrawPresetItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();

			int itemIndex = e.Index;
			// Row 0 has its own drawing; row n shows presets.Presets[n - 1], so row 3 draws
			// Presets[2].
			if (0 == itemIndex)
			{
				DrawPresetComboFirstRow(e);
			}
			else
			{
				string strText = (string)FormatFourValues(@"Download2", @"_", presets.Presets[itemIndex - 1].Category, presets.Presets[itemIndex - 1].Name);

				using (SolidBrush brush = new SolidBrush(e.ForeColor))
					e.Graphics.DrawString(strText, (Font)GetControlFont(this), brush, e.Bounds);
			}
		}

		private void OnMeasurePresetItem(object sender, MeasureItemEventArgs e)
		{
			// Every preset row gets the same fixed height of 21 pixels.
			e.ItemHeight = 21;
		}

		private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenHelpGuides();
		}

		private void UpdateProgress(bool needInvoke = false)
		{
			float currentProgress = GetActiveItemsProgress();
			int iItemsProcessed = 0, iItemsSummary = 0;

			foreach (DliItem current in downloadView.Items)
			{
				// An item counts toward totals if it is selected or in downloadItems.
				if (IsItemSelected(current) || downloadItems.Contains(current))
				{
					if (current.IsMultiItem)
					{
						DliItemInfo info = current.UserData as DliItemInfo;

						if (null != info)
						{
							// For a multi-item, the total adds its checked sub-items and processed
							// counts those Failed or Completed; with 4 checked, 1 completed and 1
							// failed, this adds 2 processed of 4.
							iItemsSummary += info.CheckedSubItems.Count;

							foreach (DliItem subItem in info.CheckedSubItems)
							{
								if (subItem.State != AlnoZa.Utils.DliItem.ItemState.Failed && subItem.State != AlnoZa.Utils.DliItem.ItemState.Completed)
								{
									continue;
								}

								iItemsProcessed++;
							}
						}
					}
					else
					{
						iItemsSummary++;

						if (current.State == AlnoZa.Utils.DliItem.ItemState.Completed || current.State == AlnoZa.Utils.DliItem.ItemState.Failed)
						{
							iItemsProcessed++;
						}
					}
				}
			}

			// Progress above 100 is clamped; a negative value falls to the no-progress state
			// below.
			if (currentProgress > 100)
				currentProgress = 100;

			// A hidden pause button means nothing is running, so progress is cleared whatever the
			// computed value.
			if (!IsControlVisible(pauseButton))
			{
				changeProgressState(AlnoZa.Utils.UIProgressState.NoProgress);
			}
			else if (currentProgress >= 0)
			{
				displayProgress(currentProgress, iItemsProcessed, iItemsSummary);
			}
			else
			{
				changeProgressState(AlnoZa.Utils.UIProgressState.NoProgress);
			}
		}

		private void SetOutputFolder(IEnumerable<AlnoZa.Utils.DliItem> items, string outputFolder)
		{
			if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
			{
				AlnoZa.AppFx.DvsMain.Log.Debug(@"SET FOLDER: " + outputFolder);
			}

			IEnumerable enm = items;
			if (null == enm) enm = downloadView.Items;

			foreach (DliItem item in enm)
			{
				PrepareItemFolder(item, outputFolder);
			}

			if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
				AlnoZa.AppFx.DvsMain.Log.Debug(@"MOVED!");
		}

		private void LayoutControls()
		{
			if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
				AlnoZa.AppFx.DvsMain.Log.Debug(@"CheckResolutionAndResizeToolstrip2();");

			// With the dummy extender the preset selection is loaded locally; otherwise the
			// extender handles the preset-changed action.
			if (appExtender is AlnoZa.AppFxApi.DummyExtender)
			{
				LoadPresetSelection();
			}
			else
			{
				appExtender.DoAction(AlnoZa.AppFxApi.Defs.ACT.OnPresetChanged, this, presets, null, null);
			}

			// The pause button takes the action button's location so the two share one spot.
			SetControlLocation(pauseButton, GetControlLocation(actionButton));

			// Controls are right-aligned in a chain: helpLink2 sits 17 px from the client edge,
			// and each earlier control sits left of the next with gaps of 17, 6 and 6; in an 800
			// px client, a 60 px helpLink2 gets left 723.
			SetControlLeft(helpLink2, GetFormClientSize(this).Width - GetControlWidth(helpLink2) - 17);

			SetControlLeft(helpButton, GetControlLeft(helpLink2) - GetControlWidth(helpButton) - 17);

			SetControlLeft(tagsButton, GetControlLeft(helpButton) - GetControlWidth(tagsButton) - 6);

			SetControlLeft(menuButton, GetControlLeft(tagsButton) - GetControlWidth(menuButton) - 6);

			SetControlTop(accountLink, GetControlTop(helpLink));
		}

		private void ShowPausedProgress()
		{
			changeProgressState(AlnoZa.Utils.UIProgressState.Paused);
		}

		private void OnSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string caption = @"Download2";

			// A culture-specific suffix is added to the caption only for cultures in the supported
			// list.
			if (AlnoZa.Utils.LocaleUtils.CulturesSupportedOnSite.Contains(locMgr.CurrentCulture))
			{
				caption = (string)ConcatText(caption, AlnoZa.Utils.LocaleUtils.FormatBrareniaStringWithCultureID(@"", (string)GetCultureName(GetThreadUICulture(GetCurrentThread())), false, 0, false));
			}

			string url = (string)DownloadHelpers.DownloadHelper.ConcatThreeStrings(AlnoZa.Utils.DvsUrls.CompanyWwwRoot, caption, AlnoZa.Utils.DvsUrls.FromDvsAppPart);

			// A nonzero result is only logged; the user sees no message.
			if (AlnoZa.Utils.NetUtils.OpenUrlInBrowser(url) != 0)
			{
				AlnoZa.AppFx.DvsMain.Log.Error((string)DownloadHelpers.DownloadHelper.ConcatThreeStrings(@"Could not open URL: '", url, @"'"));
			}
		}
	}
}
