// Stand-in for the subscription manager's activation callback: the program's own activation (key, hardware id, product).
namespace AlnoZa.SubscriptionMgr2
{
    public delegate ActivationResult ActivationCallback(ActivationData data);
}
