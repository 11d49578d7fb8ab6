/*
 * The special offers of the store. The packs come from the "storeOffers" element of the game
 * settings, which DataManager hands over (again when the settings change); the player's runs of
 * them (id, number, end time, status) are kept by UserData. The active special offer is the running one, with a pack, that ends
 * first. Whether the player has seen a run (its popup opened) is kept in UserData too.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class StoreOfferManager
{
    const string seenKeyPrefix = "offerSeen:";

    private List<StoreOfferPack> packs = new List<StoreOfferPack>();

    UserData userData
    {
        get { return DataManager.Instance.userData; }
    }

    // The packs of the settings' "storeOffers" element, handed over by DataManager with the rest of the settings.
    public void SetSettings(XmlNodeList offers)
    {
        packs.Clear();
        foreach (XmlNode node in offers)
        {
            if (node.NodeType == XmlNodeType.Element && node.Name == "pack")
                packs.Add(new StoreOfferPack(node));
        }
    }

    public StoreOfferPack GetOfferPack(string id)
    {
        return packs.Find(p => p.id == id);
    }

    // The pack sold under this store product, at its own or its discounted price; null for none.
    public StoreOfferPack GetOfferPackForProduct(string productId)
    {
        return packs.Find(p => p.iapKey == productId || p.iapKeyForDiscount == productId);
    }

    /// <summary>
    /// A run whose end time has passed never counts. With expireIfTimeUp such a run is also marked
    /// expired (and saved), so it stays out for good.
    /// </summary>
    public SpecialOfferData GetActiveSpecialOffer(bool expireIfTimeUp)
    {
        var now = Ixtefen.Utils.GetGMTInSeconds();
        SpecialOfferData active = null;

        foreach (var offer in userData.GetSpecialOfferStatuses())
        {
            if (offer.status != SpecialOfferData.SpecialOfferStatus.Running)
                continue;

            if (offer.endTime <= now)
            {
                if (expireIfTimeUp)
                    SpecialOfferExpired(offer.id, true);
                continue;
            }

            if (GetOfferPack(offer.id) != null && (active == null || offer.endTime < active.endTime))
                active = offer;
        }

        return active;
    }

    public bool HasSpecialOfferSeen(string id, int number)
    {
        return userData.GetInt(seenKeyPrefix + id, -1) == number;
    }

    public void SetSpecialOffer(string id, int number, bool seen)
    {
        userData.SetInt(seenKeyPrefix + id, seen ? number : -1);
        userData.Save();
    }

    public void SpecialOfferExpired(string id, bool save)
    {
        var offer = userData.GetSpecialOfferStatus(id);

        if (offer != null && offer.status != SpecialOfferData.SpecialOfferStatus.Expired)
        {
            offer.status = SpecialOfferData.SpecialOfferStatus.Expired;
            userData.SetSpecialOfferStatus(offer, save);
            if (GSManager.Instance != null)
                GSManager.Instance.SpecialOfferEnd(id, "Expired");
        }
    }
}
