using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Resources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

namespace FreeAllDownload
{
	/// <summary>
	/// Main members that no partial declares, called by Main.AfterDownload (playlists and shutdown after download), Main.ItemMenu (the item
	/// menu), Main.ActivationAndConversions (activation and exit), Main.PlaylistDialog (the playlist dialog), Main.Download and MainForm.cs, whose
	/// obfuscated one-line helpers are written here from their callers.
	/// </summary>
	public partial class Main : DvsMain
	{
		// Main.AfterDownload: the items of earlier batches, the M3U playlist, the lock of the iTunes playlist worker.
		readonly List<DliItem> handledItems = new List<DliItem>();
		M3U playlist;
		readonly object lockObject = new object();
		// Main.Download: the lock of the playlist detection threads.
		readonly object pendingState = new object();
		// Main.ActivationAndConversions: set once the program is closing; the update-check thread; the subscription manager.
		bool isStopRequested;
		Thread workerThread;
		SSManager ssManager;
		/// <summary>The other download helper of the builds that have two; this one downloads with secondaryHelper only.</summary>
		VideoDownloadHelper primaryHelper;
		/// <summary>The program's name in the list of programs started with the system.</summary>
		string appAsmName { get { return Id; } }
		// Main.ItemMenu: the names of the preset menu's items, numbered from 1.
		const string partLabelFormat = "presetMenuItem{0}";

		object GetFileNameFromPath(string path) { return Path.GetFileName(path); }

		void StartThread(Thread thread, object argument) { thread.Start(argument); }

		void AppendFormatted(StringBuilder builder, string format, object value) { builder.AppendFormat(format, value); }

		object GetUnsupportedItunesFilesMessage() { return Strings.GetString("UnsupportedItunesFiles"); }

		string GetDontAskAgainText() { return Strings.GetString("DontAskAgain"); }

		// Main.ItemMenu: the caption of the command that opens one downloaded file, for a video file and for an audio file; the text of a links file.
		object GetPlayVideoText() { return Strings.GetString("PlayVideo"); }

		object GetPlayAudioText() { return Strings.GetString("PlayAudio"); }

		object ReadFileText(string path) { return File.ReadAllText(path); }

		// Main.ActivationAndConversions.
		/// <summary>Activation is asked for in the options dialog, never silently, so its result is shown.</summary>
		bool IsSilentActivation() { return false; }

		SSManager getSSManager() { return ssManager ?? (ssManager = new SSManager()); }

		/// <summary>The services that run beside the downloads: the converter's tasks stop.</summary>
		void ReleaseServices()
		{
			if (mediaConverter != null)
				mediaConverter.removeAllTasks();
		}

		// Main.PlaylistDialog.
		/// <summary>The premium offer is the store's page.</summary>
		void LaunchPremiumMembershipOffer()
		{
			if (NetUtils.OpenStoreUrl() != 0)
				Log.Error("Could not open the store page");
		}

		// Main.Download: NotifyIfNoActiveItems' call once no item is downloading: the toolbar shows it.
		void OnNoActiveItems() { RefreshToolbarState(); }

		// MainForm.cs.
		int GetDliItemCount(IList<DliItem> items) { return items.Count; }

		bool FileExists(string path) { return File.Exists(path); }

		DialogResult ShowMessageWithButtons(string text, string caption, MessageBoxButtons buttons) { return MessageBoxEx.Show(this, text, caption, buttons); }

		string GetBeAbleSetTagsAfterDownloadCompleteText() { return CommonData.BeAbleSetTagsAfterDownloadComplete; }

		/// <summary>Row 0 of the preset combo: its own text.</summary>
		void DrawPresetComboFirstRow(DrawItemEventArgs e)
		{
			e.Graphics.DrawString(comboBoxPresets.Items.Count > 0 ? comboBoxPresets.Items[0].ToString() : "", e.Font, new SolidBrush(e.ForeColor), e.Bounds);
		}

		object GetControlFont(Control control) { return control.Font; }

		/// <summary>The help: the site's guides.</summary>
		void OpenHelpGuides()
		{
			if (NetUtils.OpenUrlInBrowser(BrareniaUrls.CompanyWwwRoot + BrareniaUrls.GuidesUrlPart) != 0)
				Log.Error("Could not open the help");
		}

		/// <summary>The progress of the downloading and converting items together, in percent; -1 when none is.</summary>
		float GetActiveItemsProgress()
		{
			float sum = 0;
			int count = 0;
			foreach (DliItem item in downloadView.Items)
			{
				if (item.State == DliItem.ItemState.Downloading || item.State == DliItem.ItemState.Converting || item.State == DliItem.ItemState.Processing)
				{
					sum += item.Progress;
					count++;
				}
			}
			return count == 0 ? -1 : sum / count;
		}

		/// <summary>The task bar's progress; there is no task bar button here, so its state is kept.</summary>
		void displayProgress(float percent, int done, int total) { progressState = UIProgressState.Normal; }

		bool IsControlVisible(Control control) { return control.Visible; }

		void SetControlLocation(Control control, Point location) { control.Location = location; }

		Point GetControlLocation(Control control) { return control.Location; }

		void SetControlLeft(Control control, int left) { control.Left = left; }

		int GetControlLeft(Control control) { return control.Left; }

		int GetControlWidth(Control control) { return control.Width; }

		int GetControlTop(Control control) { return control.Top; }

		void SetControlTop(Control control, int top) { control.Top = top; }

		Size GetFormClientSize(Form form) { return form.ClientSize; }

		Thread GetCurrentThread() { return Thread.CurrentThread; }

		CultureInfo GetThreadUICulture(object thread) { return ((Thread)thread).CurrentUICulture; }

		object GetCultureName(object culture) { return ((CultureInfo)culture).Name; }
	}
}
