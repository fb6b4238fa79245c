using System.Drawing;

namespace FreeAllDownload.Properties
{
	internal static class Resources
	{
		static Icon s_mainIcon;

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
