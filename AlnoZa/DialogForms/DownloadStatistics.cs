namespace AlnoZa.DialogForms
{
	/// <summary>The counts the statistics dialog shows: single and multi (playlist) items, in the list and queued.</summary>
	public class DownloadStatistics
	{
		public int SingleCount { get; private set; }
		public int QueuedSingleCount { get; private set; }
		public int MultiCount { get; private set; }
		public int QueuedMultiCount { get; private set; }

		public DownloadStatistics(int single, int queuedSingle, int multi, int queuedMulti)
		{
			SingleCount = single;
			QueuedSingleCount = queuedSingle;
			MultiCount = multi;
			QueuedMultiCount = queuedMulti;
		}
	}
}
