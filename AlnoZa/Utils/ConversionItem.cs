namespace AlnoZa.Utils
{
	/// <summary>A file to convert, with the tags to write into it and the tags dialog's state for it.</summary>
	public class ConversionItem
	{
		public ConversionItem(string sourcePath, string outputPath, ConversionInfo info, TrackSet tracks, TagsFormStateData stateData)
		{
			SourcePath = sourcePath; OutputPath = outputPath; Info = info; Tracks = tracks; StateData = stateData;
		}

		public string SourcePath { get; set; }
		public string OutputPath { get; set; }
		public ConversionInfo Info { get; set; }
		/// <summary>The tracks found for the file by song recognition; null when none was asked.</summary>
		public TrackSet Tracks { get; set; }
		public TagsFormStateData StateData { get; set; }
	}
}
