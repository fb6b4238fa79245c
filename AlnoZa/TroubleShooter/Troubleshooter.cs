using System;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.Troubleshooter
{
	/// <summary>The connection troubleshooter: a dialog that offers custom proxy settings; choosing them raises CustomSettingChecked.</summary>
	public class Troubleshooter
	{
		readonly PropsProvider provider;
		readonly ILogWriter log;

		public event VoidDelegate CustomSettingChecked;

		public Troubleshooter(PropsProvider provider, ILogWriter log)
		{
			this.provider = provider;
			this.log = log;
		}

		public void Run(IWin32Window owner)
		{
			log.Info("Troubleshooter started");
			using (var form = new Form { Width = 360, Height = 120, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
			{
				var custom = new CheckBox { Text = "Proxy", Dock = DockStyle.Top };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				form.Controls.Add(custom);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				if (form.ShowDialog(owner) == DialogResult.OK && custom.Checked && CustomSettingChecked != null)
					CustomSettingChecked();
			}
		}
	}
}
