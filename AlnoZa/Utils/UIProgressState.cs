namespace AlnoZa.Utils
{
	/// <summary>The state of the progress shown on a window's task bar button.</summary>
	public enum UIProgressState { NoProgress, Indeterminate, Normal, Error, Paused }
}
