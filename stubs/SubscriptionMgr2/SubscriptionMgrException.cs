// Stand-in for the subscription manager's exception: a failure with its system and own error codes.
using System;

namespace AlnoZa.SubscriptionMgr2
{
    public class SubscriptionMgrException : Exception
    {
        public int SystemError;
        public int CustomError;

        public SubscriptionMgrException(int systemError, int customError)
            : base("Subscription manager error " + systemError + "/" + customError)
        {
            SystemError = systemError;
            CustomError = customError;
        }
    }
}
