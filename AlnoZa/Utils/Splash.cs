using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
	/// <summary>The start-up picture shown while the main window is created.</summary>
	public class Splash : Form
	{
		public Splash(string title, Bitmap image)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			BackgroundImage = image;
			ClientSize = image.Size;
		}

		public static Splash ShowSplash(string title, Bitmap image)
		{
			Splash splash = new Splash(title, image);
			splash.Show();
			splash.Update();
			return splash;
		}
	}
}
