namespace AlnoZa.Utils
{
	/// <summary>A file's conversion: the file it writes and the tags (a ConversionInfo) to write into it.</summary>
	public class ConversionItem
	{
		public ConversionItem(string inFilePath, string outFilePath, ConversionInfo info, TrackSet tracks, TagsFormStateData stateData)
		{
			OutFilePath = outFilePath;
			Info = info;
			StateData = stateData;
		}

		public string OutFilePath { get; set; }
		public object Info { get; set; }
		public TagsFormStateData StateData { get; set; }
	}
}
