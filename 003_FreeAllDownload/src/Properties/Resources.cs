using System.Drawing;

namespace FreeAllDownload.Properties
{
	internal static class Resources
	{
		static Icon s_mainIcon;

		/// <summary>Text of the convert-after-download option; {0} is the format's name.</summary>
		internal static string ConvertToFormat { get { return "Convert to {0} after downloading"; } }

		/// <summary>The program icon: a blank placeholder, as the original image is not in the repository.</summary>
		internal static Icon main_icon
		{
			get
			{
				if (s_mainIcon == null)
				{
					using (Bitmap blank = new Bitmap(32, 32))
						s_mainIcon = Icon.FromHandle(blank.GetHicon());
				}
				return s_mainIcon;
			}
		}
	}
}
