using AlnoZa.SubscriptionMgr2;

namespace FreeAllDownload
{
	/// <summary>
	/// The options dialog of the main window: one dialog, made when first asked for and kept, so a tab chosen
	/// through SetNecessaryTab before showing it is the one it opens on.
	/// </summary>
	public partial class Main
	{
		public const int MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION = 16;
		public const string SUBSCRIPTION_PRICE = "19.95 USD";

		OptionsForm optionsForm;

		public OptionsForm GetOptionsForm()
		{
			if (optionsForm == null || optionsForm.IsDisposed)
				optionsForm = new OptionsForm(this, qualityPresets.Presets, ActivateSubscription, null);
			return optionsForm;
		}
	}
}
