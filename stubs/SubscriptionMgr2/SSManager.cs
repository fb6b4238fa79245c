// Stand-in for the subscription manager's client of the licence server. The server can't be had here, so every
// activation is refused as the server refuses a key it does not know (WrongKey); nothing is sent or written.
namespace AlnoZa.SubscriptionMgr2
{
    public class SSManager
    {
        public ActivationResult activateSubscriptionOnServer(string address, string activationKey, string email, string hardwareId,
            string productId, string reserved, string subscriptionFilePath, string proxyAddress, int proxyPort,
            string proxyUserName, string proxyPassword)
        {
            return new ActivationResult
            {
                WebServerActivationState = 0,
                WebServerActivationInfo = (int)SubscriptionMgrDefs.SActivationInfo.WrongKey
            };
        }
    }
}
