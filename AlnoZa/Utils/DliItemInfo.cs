using System;
using System.Collections.Generic;

namespace AlnoZa.Utils
{
	/// <summary>What was found out about a link: its output, dates, errors and, for a playlist, its videos.</summary>
	public class DliItemInfo
	{
		/// <summary>The engine's ids of the item's download and of its conversion.</summary>
		public ulong Id, ConversionId, ParentId;
		public bool InfoDetectedSuccessfully, BelongsToPlaylist, ItemsReadyToDownload;
		public string OutputFileNameAfterDownloading, OutputFolder, LastErrorMessage;
		/// <summary>The converted file, and the tags to write into it.</summary>
		public string OutputFileNameAfterConversion;
		public ConversionItem ConvItem;
		public uint LastError;
		public int DefaultFormatForPlaylist;
		/// <summary>Seconds of a playlist's checked videos.</summary>
		public double SelectedVideosDuration;
		/// <summary>The length of the downloaded file in seconds (0 when not known).</summary>
		public double TotalDuration;
		public DateTime DownloadDate { get; set; }
		public List<DliItem> SubItems;
		public List<DliItem> CheckedSubItems;
		/// <summary>What the engine answered on opening the link: its kind and subtype (see dlhpr.addJob_raw).</summary>
		public int UrlType, UrlSubtype, OriginalUrlSubtype;
		public string OriginalUrl, Cookies, UploadDateStr;
		public DateTime UploadDate;
		/// <summary>Bytes a second of the running download.</summary>
		public double DownloadSpeed;
		public DateTime StartDownloadTime, StartConversionTime;
		public TimeSpan DownloadTime;
		/// <summary>The number added to the output file name; 0 for none yet.</summary>
		public int IndexToAddToFileName;
		/// <summary>The engine's ids of the running video and audio downloads (0: none).</summary>
		public uint DownloadVideoId, DownloadAudioId;
		public bool FullDownloadMode;
		public string[] CcUrls;
		/// <summary>The streams the engine offers, and the Id of the one to download.</summary>
		public List<VssHelpers.StreamDef> StreamDefs;
		public ulong SelectedItemFileId;
		/// <summary>The video's place in its playlist.</summary>
		public int VideoIndex;

		public VssHelpers.StreamDef GetSelectedFormat()
		{
			return StreamDefs == null || StreamDefs.Count == 0 ? null : VssHelpers.GetStreamDefById(StreamDefs, SelectedItemFileId);
		}

		/// <summary>The sound-only streams, largest first.</summary>
		public List<VssHelpers.StreamDef> GetAudioStreams()
		{
			var audio = new List<VssHelpers.StreamDef>();
			if (StreamDefs != null)
				audio = StreamDefs.FindAll(sd => sd.VideoFormat == dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO);
			audio.Sort((a, b) => b.Size.CompareTo(a.Size));
			return audio;
		}

		public VssHelpers.StreamDef GetBestAudioStream()
		{
			List<VssHelpers.StreamDef> audio = GetAudioStreams();
			return audio.Count > 0 ? audio[0] : null;
		}

		/// <summary>Bytes of the selected streams of a playlist's checked videos.</summary>
		public ulong SelectedVideosSize
		{
			get
			{
				ulong size = 0;
				if (CheckedSubItems != null)
					foreach (DliItem item in CheckedSubItems)
					{
						var info = item.UserData as DliItemInfo;
						VssHelpers.StreamDef sd = info == null ? null : info.GetSelectedFormat();
						if (sd != null)
							size += sd.Size;
					}
				return size;
			}
		}

		/// <summary>Whether every checked video of a playlist has been detected.</summary>
		public bool CheckedItemsReadyToDownload
		{
			get
			{
				if (CheckedSubItems != null)
					foreach (DliItem item in CheckedSubItems)
					{
						var info = item.UserData as DliItemInfo;
						if (info == null || !info.ItemsReadyToDownload)
							return false;
					}
				return true;
			}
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
