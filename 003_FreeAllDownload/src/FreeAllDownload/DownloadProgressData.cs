namespace FreeAllDownload
{
	/// <summary>A download's progress in percent with its speed in bytes a second, as the helper reports it.</summary>
	public class DownloadProgressData
	{
		public double dProgress;
		public double dSpeed;

		public DownloadProgressData(double progress, double speed)
		{
			dProgress = progress;
			dSpeed = speed;
		}
	}
}
