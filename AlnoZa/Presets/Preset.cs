namespace AlnoZa.Presets
{
	/// <summary>A download or conversion format. Its settings come with the presets.</summary>
	public class Preset
	{
		/// <summary>Extension of the files the preset makes, e.g. "mp4".</summary>
		public string Extension;
	}
}
