/*
 * The one-time coin starter pack: its store product and the text of its goods, from the coin
 * starter pack settings.
 */
using I2.Loc;

public static class CoinStarterPack
{
    public static string purchaseKey = "com.dalvelor.miraTo2.coinstarterpack";

    /// <summary>
    /// The coins of the pack in one line, e.g. "500 coins + 1000 yin yangs".
    /// </summary>
    public static string GetGoodsTitle()
    {
        var settings = DataManager.Instance.coinStarterPackSettings;
        var title = string.Format(LocalizationManager.GetTermTranslation("CURRENCY/X_COINS"), settings.hardCoinCount);

        if (settings.softCoinCount > 0)
            title += " + " + string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), settings.softCoinCount);

        return title;
    }
}
