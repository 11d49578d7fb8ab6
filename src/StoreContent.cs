/*
 * The store popup. Its coins tab (the only one) is the hard coin pack list with its in-app
 * purchases, so it is that popup content with a tab; the purchase events and the
 * ItemPurchaseSuccessfully / ItemPurchaseFailed hand-over come from CoinBuyPopupContent. The soft
 * coin packs, bought with hard coins, are listed beside them by their own content, which shares
 * this popup.
 */
public class StoreContent : HardCoinBuyPopupContent
{
    public static string TAB_COINS = "Coins";

    public SoftCoinBuyPopupContent softCoinContent;

    /// <summary>
    /// The coins tab is the only one, so any tab (or none) opens it.
    /// </summary>
    public void Init(string refererInfo, string tab)
    {
        Init(refererInfo, 0);
        softCoinContent.Init(refererInfo);
    }
}
