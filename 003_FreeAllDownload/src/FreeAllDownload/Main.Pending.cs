namespace FreeAllDownload
{
	/// <summary>
	/// Stand-ins for the two Main members that Main.ItemCommands's RequeueFirstItem calls and no file declares; nothing subscribes
	/// RequeueFirstItem, so they never run.
	/// </summary>
	public partial class Main
	{
		bool CanStartNextItem() { return false; }

		void ProcessNextItem() { }
	}
}
