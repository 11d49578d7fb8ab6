// Stand-in for Unity IAP's product catalogue builder (headless billing: the Unibill stand-in knows every id, so nothing is kept; see README).
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIds)
        {
            return this;
        }
    }
}
