namespace StringTable
{
	/// <summary>
	/// The obfuscator's hidden-string accessor. Its string data is not in the repository, so every id gives an opaque
	/// placeholder made from the id ("s" + id); no text is held and nothing is decoded.
	/// </summary>
	public static class StringTable
	{
		public static string Get(int id) { return "s" + id; }

		public static string GetString(int id) { return Get(id); }
	}
}
