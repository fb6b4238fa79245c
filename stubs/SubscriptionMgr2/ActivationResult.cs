// Stand-in for the subscription manager's ActivationResult: the licence server's answer. The key is accepted
// only with no error code and WebServerActivationState 1; WebServerActivationInfo then says why it was not.
namespace AlnoZa.SubscriptionMgr2
{
    public class ActivationResult
    {
        public int ErrorCode;
        public int ExtendedErrorCode;
        public int WebServerActivationState;
        public int WebServerActivationInfo;
        public int WebServerErrorCode;
    }
}
