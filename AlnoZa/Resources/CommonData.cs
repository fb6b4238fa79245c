namespace AlnoZa.Resources
{
	/// <summary>Texts common to the programs. Its assembly also holds the framework's embedded pictures.</summary>
	public static class CommonData
	{
		public static string SystemError { get { return "System error"; } }
	}
}
