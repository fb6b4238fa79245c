namespace AlnoZa.Utils
{
	/// <summary>The choices of the tags dialog that apply to a whole playlist.</summary>
	public class TagsFormStateData
	{
		public TagsFormStateData() { }

		public TagsFormStateData(TagsFormStateData other)
		{
			if (other == null)
				return;
			AutoNumberTracks = other.AutoNumberTracks;
			UseYear = other.UseYear;
			UseTitle = other.UseTitle;
		}

		/// <summary>Tracks are numbered in list order.</summary>
		public bool AutoNumberTracks { get; set; }
		/// <summary>The current year goes into the year tag.</summary>
		public bool UseYear { get; set; }
		/// <summary>The video's title goes into the title tag.</summary>
		public bool UseTitle { get; set; }
	}
}
