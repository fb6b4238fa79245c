namespace AlnoZa.Utils
{
	/// <summary>The audio language asked of a detection (the download helper's last AddTask argument).</summary>
	public static class DvdLang
	{
		/// <summary>Any language: the stream the site gives first.</summary>
		public const int Any = -1;
	}
}
