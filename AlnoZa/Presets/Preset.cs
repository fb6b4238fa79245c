namespace AlnoZa.Presets
{
	/// <summary>A download or conversion format. Its other settings come with the presets.</summary>
	public class Preset
	{
		/// <summary>The name shown in the lists, its category and a line about it.</summary>
		public string Name { get; set; }
		public string Category { get; set; }
		public string Description { get; set; }
		/// <summary>The output file's extension, with its dot (".mp3").</summary>
		public string Extension { get; set; }
		/// <summary>The converter's audio format; -2 keeps the source's audio as it is.</summary>
		public int AudioFormat { get; set; }
		/// <summary>Bit rates in kbit/s; 0 when the format has no such stream.</summary>
		public int AudioBitrate { get; set; }
		public int AudioSampleRate { get; set; }
		public int AudioChannels { get; set; }
		public string VideoCodec { get; set; }
		/// <summary>The converter's container name ("mp4"); empty for audio only.</summary>
		public string Container { get; set; }
		public int VideoBitrate { get; set; }
		public int VideoFrameRate { get; set; }
		public int VideoWidth { get; set; }
		/// <summary>Picture height in lines; 0 for audio only.</summary>
		public int VideoHeight { get; set; }
		public string AdditionalParams { get; set; } = "";

		/// <summary>The settings as one line, for the log.</summary>
		public string AsString()
		{
			return string.Format("audio {0} kbit/s, video {1} kbit/s", AudioBitrate, VideoBitrate);
		}
	}
}
