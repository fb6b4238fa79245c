namespace FreeAllDownload
{
	/// <summary>
	/// Stand-ins for the Main members that InitializeMainView (Main.2) calls and whose files are still out of the
	/// build. Each one goes when its file comes in: LayoutControls2 and UpdateProgramUi with Main.12,
	/// RebuildPresetMenu with Main.10, SetComboEnabled with Main.14, LayoutControls with MainForm.cs.
	/// </summary>
	public partial class Main
	{
		void LayoutControls2() { }

		void UpdateProgramUi() { }

		void RebuildPresetMenu() { }

		void SetComboEnabled(bool enabled = true) { BephyQi9j9.Enabled = enabled; }

		void LayoutControls() { }
	}
}
