// Stand-in for Unity IAP's store module interface (headless billing; see README).
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}
