// Stand-in for the subscription manager's definitions: why the licence server did not activate a key.
namespace AlnoZa.SubscriptionMgr2
{
    public static class SubscriptionMgrDefs
    {
        public enum SActivationInfo
        {
            None,
            WrongKey,
            HidLimit,
            Expired
        }
    }
}
