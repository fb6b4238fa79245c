namespace AlnoZa.Utils
{
	public class MediaFormatHelper
	{
		public enum PopularListCategory { Latest, LatestFunny }

		public enum SortType { ById, ByTitle, ByDuration, BySize, ByUploadDate, ByDownloadDate }

		/// <summary>An entry of the popular menu: a link to a list of videos.</summary>
		public class PopularListItem
		{
			public PopularListItem(string url, string title, uint groupId, PopularListCategory category, string imageResourceName)
			{
				Url = url; Title = title; GroupId = groupId; Category = category; ImageResourceName = imageResourceName;
			}

			public string Url { get; private set; }
			public string Title { get; private set; }
			public uint GroupId { get; private set; }
			public PopularListCategory Category { get; private set; }
			public string ImageResourceName { get; private set; }
		}
	}
}
