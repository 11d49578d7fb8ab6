// Stand-in for Unity IAP's product kinds (headless billing; see README).
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
