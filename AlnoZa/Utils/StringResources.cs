namespace AlnoZa.Utils
{
	/// <summary>Plain texts of the subscription part of the options dialogs.</summary>
	public static class StringResources
	{
		public static string OriginalName = "Download manager";
		public static string SubscriptionDaysLeftFormat = "Subscription: {0} days left";
		public static string SubscriptionExpired = "Subscription expired";
		/// <summary>'|' marks where the link begins; {0} is the price.</summary>
		public static string BuySubscriptionFormat = "More connections and faster downloads with a subscription. | Buy for {0}";
		public static string ActivationCompleted = "The program is activated.";
		public static string ActivationRefused = "The activation key was not accepted.";
	}
}
