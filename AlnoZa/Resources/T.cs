namespace AlnoZa.Resources
{
	/// <summary>Gettext-style translation: the text is its own key; with no catalogue for the language it comes back as it is.</summary>
	public static class T
	{
		public static string _(string text)
		{
			return text;
		}
	}
}
