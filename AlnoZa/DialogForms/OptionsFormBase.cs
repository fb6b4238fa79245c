using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
	/// <summary>
	/// Base of the options dialogs. Each bound control shows one setting: a check box a bool, an up-down or a list
	/// box's index an int, a text box a string. Showing fills them from the settings; only OK writes them back and
	/// saves the settings, so Cancel leaves the settings as they were.
	/// </summary>
	public class OptionsFormBase : Form
	{
		protected PropsProvider provider;
		readonly List<KeyValuePair<Control, string>> bindings = new List<KeyValuePair<Control, string>>();
		Graphics graphics;

		/// <summary>Fills the dialog from the settings, shows it, and on OK writes the settings back and saves them.</summary>
		public DialogResult ShowModal(PropsProvider provider)
		{
			LoadValues(provider);
			DialogResult result = ShowDialog();
			if (result == DialogResult.OK)
				SaveValues();
			return result;
		}

		public void LoadValues(PropsProvider provider)
		{
			this.provider = provider;
			OnLoadingValues();
			foreach (KeyValuePair<Control, string> binding in bindings)
				LoadValue(binding.Key, binding.Value);
			OnValuesLoaded();
		}

		public void SaveValues()
		{
			OnSavingValues();
			foreach (KeyValuePair<Control, string> binding in bindings)
				provider.set(binding.Value, GetValue(binding.Key));
			try { provider.Save(); }
			catch (Exception ex) { DvsMain.Log.Error("Saving settings failed: " + ex.Message); }
		}

		protected void Bind(Control control, string key)
		{
			bindings.Add(new KeyValuePair<Control, string>(control, key));
		}

		/// <summary>Runs before the bound controls are filled.</summary>
		protected virtual void OnLoadingValues() { }

		/// <summary>Runs after the bound controls are filled.</summary>
		protected virtual void OnValuesLoaded() { }

		/// <summary>Runs on OK before the bound controls are written.</summary>
		protected virtual void OnSavingValues() { }

		void LoadValue(Control control, string key)
		{
			if (control is CheckBox)
				((CheckBox)control).Checked = provider.get<bool>(key);
			else if (control is NumericUpDown)
			{
				// A stored value out of the control's range is shown at the nearest end.
				NumericUpDown upDown = (NumericUpDown)control;
				upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, provider.get<int>(key, (int)upDown.Value)));
			}
			else if (control is ComboBox)
			{
				ComboBox combo = (ComboBox)control;
				combo.SelectedIndex = Math.Min(combo.Items.Count - 1, Math.Max(0, provider.get<int>(key)));
			}
			else
				control.Text = provider.get<string>(key, "");
		}

		static object GetValue(Control control)
		{
			if (control is CheckBox)
				return ((CheckBox)control).Checked;
			if (control is NumericUpDown)
				return (int)((NumericUpDown)control).Value;
			if (control is ComboBox)
				return ((ComboBox)control).SelectedIndex;
			return control.Text;
		}

		/// <summary>A Graphics of the dialog for measuring texts; kept until the dialog is disposed.</summary>
		protected Graphics GetGraphics()
		{
			if (graphics == null)
				graphics = CreateGraphics();
			return graphics;
		}

		/// <summary>The plain text of the framework under this name (the name itself when there is none).</summary>
		protected string GetLocalizedString(string key)
		{
			return Strings.GetString(key);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && graphics != null)
				graphics.Dispose();
			base.Dispose(disposing);
		}
	}
}
