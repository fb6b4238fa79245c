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
