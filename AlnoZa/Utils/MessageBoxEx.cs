using System.Windows.Forms;

namespace AlnoZa.Utils
{
	/// <summary>Message boxes centred on their owner.</summary>
	public static class MessageBoxEx
	{
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
			MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
		}
	}
}
