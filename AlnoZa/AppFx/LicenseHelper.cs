namespace AlnoZa.AppFx
{
	public static class LicenseHelper
	{
		/// <summary>The licence state as stored in the program's properties (an int).</summary>
		public enum LicenseState
		{
		}
	}
}
