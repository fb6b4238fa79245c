namespace AlnoZa.Utils
{
	/// <summary>Video links of the video site: a playlist entry gives a video's id, or for these link types the whole link.</summary>
	public static class yt
	{
		/// <summary>Link types (DliItemInfo.UrlType) whose playlist entries are whole links; the engine's own types are below 7600.</summary>
		public static class UrlType
		{
			public const int googleVideo = 7610, googlePlus = 7611, vkPlaylist = 7612;
		}

		/// <summary>The watch link of a video id.</summary>
		public static string makeVideoUrl(string id, bool secure)
		{
			return (secure ? "https" : "http") + "://www.youtube.com/watch?v=" + id;
		}
	}
}
