namespace AlnoZa.Utils
{
	/// <summary>The browsers whose context menu and cookies the programs know.</summary>
	public enum BrowserType
	{
		Unknown, IEBrowser, Firefox, Chrome
	}
}
