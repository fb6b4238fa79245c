using System.Windows.Forms;

namespace AlnoZa.Controls
{
	/// <summary>The search field above a list: a one-line text box.</summary>
	public class SearchTextBox : TextBox
	{
	}
}
