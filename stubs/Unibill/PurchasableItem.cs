// Stand-in for Unibill's store product (headless billing: a placeholder price; see README).
public class PurchasableItem
{
    public const string placeholderPrice = "$0.99";

    public readonly string Id;
    public string localizedPriceString = placeholderPrice;

    public PurchasableItem(string id)
    {
        Id = id;
    }
}
