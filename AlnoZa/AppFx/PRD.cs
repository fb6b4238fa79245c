namespace AlnoZa.AppFx
{
	/// <summary>The product's texts of the popular menu: formats with the list's title as {0}.</summary>
	public static class PRD
	{
		public static string GetMyMenuItemLatestText() { return "Latest {0}"; }

		public static string GetMyMenuItemLatestFunniestText() { return "Latest funniest {0}"; }
	}
}
