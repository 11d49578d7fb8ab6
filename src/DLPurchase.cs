// One in-app purchase as billing reported it: the product and the store's receipt (null when the
// purchase was cancelled).
public class DLPurchase
{
	public string productId;
	public string receipt;

	public DLPurchase(string productId, string receipt)
	{
		this.productId = productId;
		this.receipt = receipt;
	}
}
