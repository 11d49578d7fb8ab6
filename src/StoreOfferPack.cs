/*
 * One special offer pack, read from a <pack id="..."> element of the "storeOffers" settings: its
 * texts (I2 terms), its discount and the two store products (full and discounted price), and its
 * goods: hard coins, boosters ("count,type,count,type", as the starter pack settings write them)
 * and vGoods ("INFINITE_ENERGY:1,NO_ADS:1"). itemDisplayOrder lists the goods shown on the popup,
 * from INFINITE_ENERGY, NO_ADS, POWER_UPS and COINS.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class StoreOfferPack
{
    public enum VGoodType
    {
        NONE,
        INFINITE_ENERGY,
        NO_ADS
    }

    public struct VGood
    {
        public VGoodType type;
        public int count;
    }

    public struct BoosterItem
    {
        public BoosterType type;
        public int count;
    }

    public string id;
    public string name;
    public string buttonTitle;
    public string sloganForDiscount;
    public float discountPercentage;
    public string iapKey;
    public string iapKeyForDiscount;
    public int hardCoinCount;
    public string[] itemDisplayOrder = new string[0];
    public BoosterItem[] boosters = new BoosterItem[0];

    private List<VGood> vGoods = new List<VGood>();

    public StoreOfferPack(XmlNode packNode)
    {
        var idAttribute = packNode.Attributes != null ? packNode.Attributes["id"] : null;
        id = idAttribute != null ? idAttribute.Value : null;

        foreach (XmlNode node in packNode.ChildNodes)
        {
            var text = node.InnerText.Trim();

            switch (node.Name)
            {
                case "name": name = text; break;
                case "buttonTitle": buttonTitle = text; break;
                case "sloganForDiscount": sloganForDiscount = text; break;
                case "discountPercentage": discountPercentage = float.Parse(text, CultureInfo.InvariantCulture); break;
                case "iapKey": iapKey = text; break;
                case "iapKeyForDiscount": iapKeyForDiscount = text; break;
                case "hardCoins": hardCoinCount = int.Parse(text, CultureInfo.InvariantCulture); break;
                case "itemDisplayOrder": itemDisplayOrder = Split(text, ','); break;
                case "boosters": boosters = ReadBoosters(text); break;
                case "vGoods": ReadVGoods(text); break;
            }
        }
    }

    /// <summary>
    /// The pack's vGood of that type, or one of type NONE when the pack has none.
    /// </summary>
    public VGood GetVGood(VGoodType type)
    {
        return vGoods.Find(v => v.type == type);
    }

    static BoosterItem[] ReadBoosters(string text)
    {
        var values = Ixtefen.Utils.ConvertToIntArray(text);
        var items = new BoosterItem[values.Length / 2];

        for (var i = 0; i < items.Length; i++)
        {
            items[i].count = values[i * 2];
            items[i].type = (BoosterType)values[i * 2 + 1];
        }
        return items;
    }

    void ReadVGoods(string text)
    {
        foreach (var entry in Split(text, ','))
        {
            var pair = entry.Split(':');
            VGoodType type;

            if (pair.Length == 2 && Enum.TryParse(pair[0].Trim(), out type))
                vGoods.Add(new VGood { type = type, count = int.Parse(pair[1].Trim(), CultureInfo.InvariantCulture) });
        }
    }

    static string[] Split(string text, char separator)
    {
        var parts = text.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        for (var i = 0; i < parts.Length; i++)
            parts[i] = parts[i].Trim();
        return parts;
    }
}
