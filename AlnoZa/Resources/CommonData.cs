namespace AlnoZa.Resources
{
	/// <summary>Texts common to the programs. Its assembly also holds the framework's embedded pictures.</summary>
	public static class CommonData
	{
		public static string SystemError { get { return "System error"; } }
		public static string Information { get { return "Information"; } }
		public static string RegistrationIsComplete { get { return AppFx.Strings.GetString("RegistrationIsComplete"); } }
		public static string RegLimitExceeded { get { return AppFx.Strings.GetString("RegLimitExceeded"); } }
		public static string LicenseHasExpired { get { return AppFx.Strings.GetString("LicenseHasExpired"); } }
		public static string WrongActivationKey { get { return AppFx.Strings.GetString("WrongActivationKey"); } }
		public static string BeAbleSetTagsAfterDownloadComplete { get { return AppFx.Strings.GetString("BeAbleSetTagsAfterDownloadComplete"); } }
		public static string PremiumMembership { get { return AppFx.Strings.GetString("PremiumMembership"); } }
	}
}
