namespace FreeAllDownload
{
	/// <summary>
	/// Ranges of the error codes an item can carry: HTTP status codes, the engine's own codes (from 1000: 1001 login
	/// needed, 1002 not available, 1005 address not supported, ...) and, from 12000, network-layer codes.
	/// </summary>
	public static class VssErrCodes
	{
		public const uint HttpErrorCodeBase = 100;
		public const uint BrareniaErrorCodeBase = 1000;
		public const uint WinInetErrorCodeBase = 12000;

		/// <summary>The item's code for an engine result; the engine's codes are used as they are.</summary>
		public static uint ComponentErrorToInternalError(uint componentError)
		{
			return componentError;
		}
	}
}
