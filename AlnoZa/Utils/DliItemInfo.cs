using System;
using System.Collections.Generic;

namespace AlnoZa.Utils
{
	/// <summary>What was found out about a link: its output, dates, errors and, for a playlist, its videos.</summary>
	public class DliItemInfo
	{
		/// <summary>The engine's ids of the item's download and of its conversion.</summary>
		public ulong Id, ConversionId;
		public bool InfoDetectedSuccessfully, BelongsToPlaylist, ItemsReadyToDownload;
		public string OutputFileNameAfterDownloading, OutputFolder, LastErrorMessage;
		/// <summary>The converted file, and the tags to write into it.</summary>
		public string OutputFileNameAfterConversion;
		public ConversionItem ConvItem;
		public uint LastError;
		public int DefaultFormatForPlaylist;
		/// <summary>Seconds of a playlist's checked videos.</summary>
		public double SelectedVideosDuration;
		public DateTime DownloadDate { get; set; }
		public List<DliItem> SubItems;
		public List<DliItem> CheckedSubItems;
		/// <summary>The video's streams, the one chosen, its place in its playlist and its upload date.</summary>
		public List<VssHelpers.StreamDef> StreamDefs;
		public ulong SelectedItemFileId;
		public int VideoIndex;
		public DateTime UploadDate;

		public VssHelpers.StreamDef GetSelectedFormat() { return StreamDefs == null ? null : StreamDefs.Find(s => s.Id == SelectedItemFileId); }

		/// <summary>The largest audio-only stream, or null.</summary>
		public VssHelpers.StreamDef GetBestAudioStream()
		{
			VssHelpers.StreamDef best = null;
			foreach (VssHelpers.StreamDef s in StreamDefs ?? new List<VssHelpers.StreamDef>())
				if (s.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO && (best == null || s.Size > best.Size))
					best = s;
			return best;
		}

		public void AddSubItem(DliItem item)
		{
			if (SubItems == null)
				SubItems = new List<DliItem>();
			SubItems.Add(item);
			if (item.Checked)
			{
				if (CheckedSubItems == null)
					CheckedSubItems = new List<DliItem>();
				CheckedSubItems.Add(item);
			}
		}
	}
}
