using System.Drawing;
using System.IO;

namespace AlnoZa.Resources
{
	public static class ResourceMgr
	{
		/// <summary>A picture embedded in the framework assembly under this name, or null when there is none.</summary>
		public static Image GetImage(string name)
		{
			Stream stream = typeof(CommonData).Assembly.GetManifestResourceStream(name);
			return stream == null ? null : Image.FromStream(stream);
		}
	}
}
