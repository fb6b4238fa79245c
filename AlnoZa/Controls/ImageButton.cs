using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
	/// <summary>A flat button drawn with a picture.</summary>
	public class ImageButton : Button
	{
		Image imageNorm;

		public ImageButton()
		{
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderSize = 0;
		}

		/// <summary>The picture of the button in its normal state.</summary>
		public Image ImageNorm
		{
			get { return imageNorm; }
			set { imageNorm = value; Image = value; }
		}
	}
}
