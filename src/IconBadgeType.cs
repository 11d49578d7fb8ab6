// Badge of an item icon in the purchase result popup (see ItemBuyPopupIcon.SetBadge).
public enum IconBadgeType
{
    None = 0,
    ItemCount = 1,
    CoinCount = 2,
    Ok = 3,
    Failed = 4,
    Wait = 5
}
