namespace AlnoZa.AppFxApi
{
	public static class Defs
	{
		/// <summary>A window's place as it is stored: "x,y".</summary>
		public const string FormR = "{0},{1}";

		/// <summary>Names of the settings shared by the programs of the family.</summary>
		public enum PN
		{
			AddArtwork, AppTitle, AutoCompleteTags, AutoNumberTracks, AutoPasteUrl, AutoStart, CheckForUpdatesIndex,
			CreateITunesPlaylist, CreateM3UPlaylist, DefaultComment, DesiredVideoQuality, DontShowSubscriptionExpiredMsg,
			EnableM3UOption, EnableSounds, ForbidITunesOption, FormSize, IncludeDownloadDate, IncludeOriginalFileName,
			IncludeUploadDate, LastCategoryIndex, LastPresetIndex, NamePostfix, NamePrefix, OutputFolder, SaveOriginalFiles,
			AccelerateEncoding, ExpiryDate, ForbidAccelerateEncodingOption, IsActivated, ProxyAddress, ProxyPassword, ProxyPort,
			ProxyUserName, TranscoderAvailability, TranscoderAvailableType,
			SeparatorIndex, ShutDown, TagsEditingEnabled, WriteCurrentYearToTags,
			Cancel, RecentlyActivated, SystemProxyAddress, SystemProxyPassword, SystemProxyPort, SystemProxyUserName,
			AppTitleWithVersion, CheckUpdateResult, Logger, LogLevel
		}

		/// <summary>Names of the settings kept for the whole family in the shared registry key.</summary>
		public enum CommonPN
		{
			UseCookies, UseProxy
		}

		/// <summary>Actions a program extender is asked to do.</summary>
		public enum ACT
		{
			UpdateSize, OnPresetChanged, OnShown, OnMainAction
		}
	}
}
