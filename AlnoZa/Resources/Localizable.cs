namespace AlnoZa.Resources
{
	/// <summary>Texts of the common dialogs: {0} the link, {1} the program's name, {2} the download manager's short name.</summary>
	public static class Localizable
	{
		public static string TextAskAboutPlaylist { get { return AppFx.Strings.GetString("TextAskAboutPlaylist"); } }
		public static string TextDoNotShowThisDialogAgain { get { return AppFx.Strings.GetString("TextDoNotShowThisDialogAgain"); } }
	}
}
