/*
 * The timed starter pack: its store products (one per pack id, see OfferManager) and the text of
 * its goods, from the starter pack settings.
 */
using I2.Loc;

public static class StarterPack
{
    public static string[] purchaseKeys = { "com.dalvelor.miraTo2.starterpack_0", "com.dalvelor.miraTo2.starterpack" };

    /// <summary>
    /// The goods in one line, e.g. "500 coins + 3 power-ups".
    /// </summary>
    public static string GetGoodsTitle()
    {
        var settings = DataManager.Instance.starterPackSettings;
        var title = string.Format(LocalizationManager.GetTermTranslation("CURRENCY/X_COINS"), settings.hardCoinCount);
        var boosterCount = 0;

        if (settings.boosterCounts != null)
        {
            foreach (var count in settings.boosterCounts)
                boosterCount += count;
        }

        if (boosterCount > 0)
            title += " + " + string.Format(LocalizationManager.GetTermTranslation(boosterCount > 1 ? "PACKS/X_POWER_UPS" : "PACKS/X_POWER_UP"), boosterCount);

        return title;
    }

    /// <summary>
    /// The goods one a line: the coins, then each booster with its count.
    /// </summary>
    public static string GetGoodsFullList()
    {
        var settings = DataManager.Instance.starterPackSettings;
        var list = string.Format(LocalizationManager.GetTermTranslation("CURRENCY/X_COINS"), settings.hardCoinCount);

        if (settings.boosters != null)
        {
            for (var i = 0; i < settings.boosters.Length; i++)
            {
                var count = settings.boosterCounts[i];
                list += "\n" + count + " x " + Booster.GetLocalizedName(settings.boosters[i], count > 1);
            }
        }

        return list;
    }
}
