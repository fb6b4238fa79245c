using System.Resources;

namespace AlnoZa.AppFx
{
	/// <summary>Plain (not hidden) texts of the framework, by name. A name with no text gives the name back.</summary>
	public static class Strings
	{
		static readonly ResourceManager s_rm = new ResourceManager("AlnoZa.Strings", typeof(Strings).Assembly);

		public static string GetString(string key)
		{
			try { return s_rm.GetString(key) ?? key; }
			catch (MissingManifestResourceException) { return key; }
		}
	}
}
