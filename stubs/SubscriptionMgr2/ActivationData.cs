// Stand-in for the subscription manager's ActivationData: what an activation request sends.
namespace AlnoZa.SubscriptionMgr2
{
    public class ActivationData
    {
        public string sActivationKey, sHardwareId, sEmail, sFingerprint, sProductId, sFirstName, sLastName;

        public ActivationData(string activationKey, string hardwareId, string email, string fingerprint, string productId,
            string firstName, string lastName)
        {
            sActivationKey = activationKey;
            sHardwareId = hardwareId;
            sEmail = email;
            sFingerprint = fingerprint;
            sProductId = productId;
            sFirstName = firstName;
            sLastName = lastName;
        }
    }
}
