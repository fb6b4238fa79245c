namespace AlnoZa.Presets
{
	/// <summary>A download or conversion format. Its other settings come with the presets.</summary>
	public class Preset
	{
		/// <summary>Bit rates in kbit/s; 0 when the format has no such stream.</summary>
		public int AudioBitrate { get; set; }
		public int VideoBitrate { get; set; }
		/// <summary>Frame size in pixels; 0 for a sound-only format.</summary>
		public int VideoWidth { get; set; }
		public int VideoHeight { get; set; }
		/// <summary>Extension of the files the preset makes, e.g. "mp4".</summary>
		public string Extension { get; set; }
		public string Category { get; set; }
		public string AdditionalParams { get; set; } = "";
		/// <summary>Sound of the converted file: format (-2: keep the downloaded sound), sample rate, channels.</summary>
		public int AudioFormat { get; set; }
		public int AudioSampleRate { get; set; }
		public int AudioChannels { get; set; }
		public string VideoCodec { get; set; }
		public string Container { get; set; }
		public int VideoFrameRate { get; set; }

		/// <summary>The settings as one line, for the log.</summary>
		public string AsString()
		{
			return string.Format("audio {0} kbit/s, video {1} kbit/s", AudioBitrate, VideoBitrate);
		}
	}
}
