// Stand-in for Unibill's billing entry point (headless: ready at once; a purchase is answered on the next frame, cancelled unless a test sets testPaid; see README).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Unibiller
{
    // For tests only: true makes a purchase complete as paid.
    public static bool testPaid;

    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem, string> onPurchaseComplete;

    static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
    static int receiptCount;

    public static bool Initialised { get { return true; } }

    // Every product id the game asks for is known to the store stand-in.
    public static PurchasableItem GetPurchasableItemById(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;
        PurchasableItem item;
        if (!items.TryGetValue(id, out item))
            items[id] = item = new PurchasableItem(id);
        return item;
    }

    // Answers on the next frame, as the store's own dialog would: cancelled, or (tests only) complete with a new receipt.
    public static void initiatePurchase(string id)
    {
        PurchasableItem item = GetPurchasableItemById(id);
        Action answer = null;
        answer = () => {
            Engine.OnStep -= answer;
            Answer(item);
        };
        Engine.OnStep += answer;
    }

    static void Answer(PurchasableItem item)
    {
        if (testPaid && item != null) {
            if (onPurchaseComplete != null)
                onPurchaseComplete(item, "receipt-" + item.Id + "-" + (++receiptCount));
        } else if (onPurchaseCancelled != null) {
            onPurchaseCancelled(item);
        }
    }
}
