namespace AlnoZa.Utils
{
	/// <summary>An action asked for an item of a playlist: the playlist's item and the engine id of the video.</summary>
	public delegate void TaskActionClickDelegate(DliItem item, ulong id);
}
