namespace AlnoZa.Utils
{
	/// <summary>What the tags dialog keeps between its openings for one item.</summary>
	public class TagsFormStateData
	{
		public TagsFormStateData() { }

		public TagsFormStateData(TagsFormStateData other)
		{
			if (other != null)
				SelectedTrack = other.SelectedTrack;
		}

		public int SelectedTrack { get; set; }
	}
}
