namespace AlnoZa.Presets
{
	/// <summary>A download or conversion format. Its other settings come with the presets.</summary>
	public class Preset
	{
		/// <summary>Bit rates in kbit/s; 0 when the format has no such stream.</summary>
		public int AudioBitrate { get; set; }
		public int VideoBitrate { get; set; }

		/// <summary>The settings as one line, for the log.</summary>
		public string AsString()
		{
			return string.Format("audio {0} kbit/s, video {1} kbit/s", AudioBitrate, VideoBitrate);
		}

		/// <summary>Extension of the files the preset makes, e.g. "mp4".</summary>
		public string Extension;
	}
}
