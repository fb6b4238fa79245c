using System;

namespace AlnoZa.AppFxApi
{
	/// <summary>Thrown after an error has already been shown to the user; whoever catches it ends quietly.</summary>
	public class CaughtAndHandledException : Exception
	{
		public CaughtAndHandledException() { }

		public CaughtAndHandledException(string message) : base(message) { }
	}
}
