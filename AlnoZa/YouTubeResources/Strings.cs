namespace AlnoZa.YouTubeResources
{
	/// <summary>Status texts that the download list shows and stores with an item.</summary>
	public static class Strings
	{
		public static string NoVideoToDownload { get { return AppFx.Strings.GetString("NoVideoToDownload"); } }
		public static string DownloadingError { get { return AppFx.Strings.GetString("DownloadingError"); } }
		public static string ConversionError { get { return AppFx.Strings.GetString("ConversionError"); } }
		public static string URLNotSupported { get { return AppFx.Strings.GetString("URLNotSupported"); } }
		public static string RTMPSupportedInPremium { get { return AppFx.Strings.GetString("RTMPSupportedInPremium"); } }
		public static string VideoRequiresVerification { get { return AppFx.Strings.GetString("VideoRequiresVerification"); } }
		public static string SignInTouTubeAndPasteLinkAgain { get { return AppFx.Strings.GetString("SignInTouTubeAndPasteLinkAgain"); } }
		public static string TryProxyFromOtherCountries { get { return AppFx.Strings.GetString("TryProxyFromOtherCountries"); } }
		public static string ConfigureProxyServer { get { return AppFx.Strings.GetString("ConfigureProxyServer"); } }
		public static string VerificationCodeShallBeEnteredInTheBrowser { get { return AppFx.Strings.GetString("VerificationCodeShallBeEnteredInTheBrowser"); } }
		public static string VerifyAgeAndRedownloadLink { get { return AppFx.Strings.GetString("VerifyAgeAndRedownloadLink"); } }
		public static string ThisVideoIsPrivate { get { return AppFx.Strings.GetString("ThisVideoIsPrivate"); } }
		public static string InternetConnectionError { get { return AppFx.Strings.GetString("InternetConnectionError"); } }
		public static string NetworkConnectionRefused { get { return AppFx.Strings.GetString("NetworkConnectionRefused"); } }
		public static string ThisVideoHasNoVideoStream { get { return AppFx.Strings.GetString("ThisVideoHasNoVideoStream"); } }
		public static string VideoHasAgeRestrictions { get { return AppFx.Strings.GetString("VideoHasAgeRestrictions"); } }
		public static string ThisVideoIsNoLongerAvailable { get { return AppFx.Strings.GetString("ThisVideoIsNoLongerAvailable"); } }
		public static string RequesetedVideoNotAvailable { get { return AppFx.Strings.GetString("RequesetedVideoNotAvailable"); } }
		public static string VideoHasBeenRemovedByUser { get { return AppFx.Strings.GetString("VideoHasBeenRemovedByUser"); } }
		public static string VideoNotAvailableInCountry { get { return AppFx.Strings.GetString("VideoNotAvailableInCountry"); } }
		/// <summary>Popular-menu captions: formats with the list's title as {0}.</summary>
		public static string LatestFrom { get { return AppFx.Strings.GetString("LatestFrom"); } }
		public static string LatestFunnyFrom { get { return AppFx.Strings.GetString("LatestFunnyFrom"); } }
		public static string YouTubeLoginIsRequired { get { return AppFx.Strings.GetString("YouTubeLoginIsRequired"); } }
	}
}
