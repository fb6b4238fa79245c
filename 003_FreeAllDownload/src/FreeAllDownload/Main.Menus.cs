using System;

namespace FreeAllDownload
{
	/// <summary>Main members that the menu handlers of Main.LinkMenus use and no partial declares.</summary>
	public partial class Main
	{
		// Captions of the quality submenu and of the item BuildOptionsMenu makes (their texts are not in the files).
		string subItemPriority() { return "Quality"; }

		string subItemJustBefore() { return "Just before"; }

		// The Click of BuildOptionsMenu's item; what it did is not in the files, so it does nothing.
		void miJustBefore_Click(object sender, EventArgs e) { }
	}
}
