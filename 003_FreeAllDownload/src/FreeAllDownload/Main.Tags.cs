using System;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.RockIdHelper;
using AlnoZa.TagAdapter;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// Main members around the converter and the tags that no partial declares: the targets of the converter's
	/// handlers (Main.DownloadCompleted's GetMediaConverter), the writing of an item's tags into its converted file, the tags dialog
	/// and what the tag look-up (Main.TagLookup) calls.
	/// </summary>
	public partial class Main : DvsMain
	{
		delegate void TagsApplyCallback(TagsInfo info, int res, DictHelper dict, bool forceApply);

		TagsForm tagsDialog;
		readonly MediaTagsWriter tagsWriter = new MediaTagsWriter();

		/// <summary>The tags dialog, made once.</summary>
		TagsForm GetTagsForm()
		{
			if (tagsDialog == null || tagsDialog.IsDisposed)
				tagsDialog = new TagsForm();
			return tagsDialog;
		}

		/// <summary>The program's main window, the owner of the tag look-up's messages.</summary>
		Main GetMainForm() { return this; }

		/// <summary>
		/// Whether this window shows a file's tags for editing while they are looked up. It doesn't (the tags are edited
		/// in the tags dialog), so the tags found go straight into the file's tags.
		/// </summary>
		bool IsLoaded { get { return false; } }

		/// <summary>Shows tags in the window's tag fields; it has none (see IsLoaded).</summary>
		void Update(TagsInfo info) { }

		string GetTagsNotFoundText() { return Strings.GetString("TagsNotFound"); }

		string GetTagsServiceErrorText() { return Strings.GetString("TagsServiceError"); }

		/// <summary>Writes the conversion's tags (its ConversionInfo) into its output file, when that is there.</summary>
		void WriteConversionTags(ConversionItem ci)
		{
			ConversionInfo info = ci.Info as ConversionInfo;
			if (info == null || string.IsNullOrEmpty(ci.OutFilePath) || !File.Exists(ci.OutFilePath))
				return;
			try
			{
				tagsWriter.Write(ci.OutFilePath, info);
			}
			catch (Exception ex)
			{
				Log.Error("Writing the tags of " + ci.OutFilePath + " failed: " + ex.Message);
			}
		}

		/// <summary>The item (or playlist video) that the converter's task with this id belongs to.</summary>
		DliItem FindConvertedItem(ulong id)
		{
			DliItem item, subItem;
			if (!TryGetItemByConversionId(id, out item, out subItem))
				return null;
			return subItem ?? item;
		}

		/// <summary>A conversion is done: the item's tags go into the converted file and the item is complete.</summary>
		void converterCompletedCallback(ulong id, object userData)
		{
			if (InvokeRequired)
			{
				Invoke(new AlnoZa.VideoUtils.MediaConverter.OnCompletedEventHandler(converterCompletedCallback), id, userData);
				return;
			}
			DliItemInfo info = userData as DliItemInfo;
			DliItem item = FindConvertedItem(id);
			if (info == null || item == null)
				return;
			if (info.ConvItem != null)
			{
				info.ConvItem.OutFilePath = info.OutputFileNameAfterConversion;
				WriteConversionTags(info.ConvItem);
			}
			item.Progress = 100;
			item.State = DliItem.ItemState.Completed;
			downloadView.Refresh(true);
			RefreshToolbarState();
		}

		void OnProgress(ulong id, object userData, double progress)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new AlnoZa.VideoUtils.MediaConverter.OnProgressEventHandler(OnProgress), id, userData, progress);
				return;
			}
			DliItem item = FindConvertedItem(id);
			if (item == null || item.State == DliItem.ItemState.Completed)
				return;
			item.State = DliItem.ItemState.Converting;
			item.Progress = (float)progress;
			downloadView.Refresh(true);
		}

		void OnError(ulong id, object userData, int error)
		{
			if (InvokeRequired)
			{
				Invoke(new AlnoZa.VideoUtils.MediaConverter.OnErrorEventHandler(OnError), id, userData, error);
				return;
			}
			DliItem item = FindConvertedItem(id);
			if (item == null)
				return;
			(userData as DliItemInfo).LastError = (uint)error;
			item.State = DliItem.ItemState.Failed;
			item.Status = AlnoZa.YouTubeResources.Strings.ConversionError;
			downloadView.Refresh(true);
			RefreshToolbarState();
		}
	}
}
