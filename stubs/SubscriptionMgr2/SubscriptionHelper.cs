// Stand-in for the subscription manager's helper: the licence server's address (a neutral one, which the
// stand-in never calls) and the text of an error code.
namespace AlnoZa.SubscriptionMgr2
{
    public static class SubscriptionHelper
    {
        public static string ActivationAddress = "https://licence.example.com/activate";

        /// <summary>The name of the local subscription file, in the program data folder.</summary>
        public static string NewSubscriptionFileName = "subscription.dat";

        public static string GetRegistrationResultString(int errorCode)
        {
            return errorCode == 0 ? "No error" : "Activation failed (error " + errorCode + ")";
        }
    }
}
