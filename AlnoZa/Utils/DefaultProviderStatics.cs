namespace AlnoZa.Utils
{
	public static class DefaultProviderStatics
	{
		/// <summary>The program's executable files; the first is the one that runs.</summary>
		public static string[] AppExecutableFilesPaths
		{
			get { return new[] { System.Reflection.Assembly.GetEntryAssembly()?.Location ?? System.AppDomain.CurrentDomain.BaseDirectory }; }
		}
	}
}
