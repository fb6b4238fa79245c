using System.Windows.Forms;

namespace AlnoZa.AppFx
{
	/// <summary>Base of the family's dialogs: their texts and layout come from the dialog's resources (InitializeComponent).</summary>
	public class LocalizableForm : Form
	{
	}
}
