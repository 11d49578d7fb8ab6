/*
 * Fills one shop entry either as a pack sold through a store PurchasableItem or as a pack priced
 * in hard coins, and keeps its info badge in step with session badge data. Each setup method
 * stores the pack key, sets icon and amount, shows the matching button and points its broadcast at
 * the popup container. The key is used as the button name. Both setup methods and the store-badge
 * event call UpdateBadges, which looks up the info and discount badges for the stored key. The
 * event is subscribed only while the object is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class CoinBuyPopupItem : MonoBehaviour
{
    private string _coinKey = null;
    private string _hardCoinCost = null;

    [Header("Linked Objects")]
    public SpriteRenderer icon = null;
    public TextMeshPro countLabel = null;

    public StandardButton standardButton = null;
    public PurchaseButton purchaseButton = null;

    public static readonly string notAvailableString = "N/A";

    public string coinKey
    {
        get { return _coinKey; }
    }

    public string hardCoinCost
    {
        get { return _hardCoinCost; }
    }

    public TextBadge infoBadge;
    public TextBadge discountBadge;

    public void SetAsHardCoin(Sprite iconSprite, int amount, PurchasableItem purchasableItem, string coinKey, GameObject container)
    {
        _coinKey = coinKey;

        icon.sprite = iconSprite;

        countLabel.fontSize = 4.8f;
        countLabel.characterSpacing = 0.02f;
        countLabel.text = amount.ToString();

        standardButton.gameObject.SetActive(true);

        // The container tells entries apart only by this button name, so each entry's coinKey
        // identifies which pack was tapped.
        standardButton.buttonName = coinKey;
        SetHardCoinCost(purchasableItem);

        standardButton.useBroadcast = true;
        standardButton.receiverGameObject = container;

        UpdateBadges();
    }

    public void SetHardCoinCost(PurchasableItem item)
    {
        standardButton.SetPrice(item);
        // The cost is read back from the button's text after SetPrice, so it holds the displayed
        // price string rather than a number.
        _hardCoinCost = standardButton.text;
    }

    public void SetAsSoftCoin(Sprite iconSprite, int amount, int cost, string coinKey, GameObject container)
    {
        _coinKey = coinKey;
        icon.sprite = iconSprite;

        countLabel.fontSize = 3.6f;
        countLabel.characterSpacing = 0f;
        countLabel.text = amount.ToString();

        purchaseButton.gameObject.SetActive(true);

        // The price is set in hard coins, so this entry is paid with premium currency.
        purchaseButton.SetPrice(cost, CoinType.Hard);
        purchaseButton.buttonName = coinKey;

        purchaseButton.useBroadcast = true;
        purchaseButton.receiverGameObject = container;

        UpdateBadges();
    }

    /// <summary>
    /// Sets both buttons, including the one left hidden for this entry's kind.
    /// </summary>
    public void SetActive(bool active)
    {
        standardButton.isActive = active;
        purchaseButton.isActive = active;
    }

    void UpdateBadges()
    {
        var sd = SessionDataManager.Instance;

        var storeBadge = FindBadgeData(coinKey, sd.infoBadges);
        if (storeBadge != null)
        {
            string badgeText = I2.Loc.LocalizationManager.GetTermTranslation(storeBadge.text, false, 0);
            if (!String.IsNullOrEmpty(badgeText))
            {
                infoBadge.gameObject.SetActive(true);
                // A missing scale falls back to 1, so a badge with null scale is drawn at normal
                // size.
                var scale = (storeBadge.scale != null) ? storeBadge.scale.Value : 1f;
                infoBadge.Init(badgeText, scale, storeBadge.bgColor, storeBadge.labelColor);
            }
            else
            {
                infoBadge.gameObject.SetActive(false);
            }
        }
        else
        {
            // With no matching badge data, as with an empty text, the info badge is hidden.
            infoBadge.gameObject.SetActive(false);
        }

        // The discount badge follows the server's discount badges the same way.
        var discount = FindBadgeData(coinKey, sd.discountBadges);
        discountBadge.gameObject.SetActive(discount != null);
        if (discount != null)
        {
            discountBadge.Init(I2.Loc.LocalizationManager.GetTermTranslation(discount.text, false, 0), discount.scale ?? 1f, discount.bgColor, discount.labelColor);
        }
    }

    SessionDataManager.StoreBadge FindBadgeData(string id, List<SessionDataManager.StoreBadge> badges)
    {
        // Returns the first badge whose uniformId equals the stored coinKey, or null when none
        // match or the list is empty.
        foreach (var b in badges)
        {
            if (b.uniformId == coinKey)
                return b;
        }

        return null;
    }


    protected virtual void OnEnable()
    {
        SubscribeEvents();
    }

    protected virtual void OnDisable()
    {
        // Unsubscribing on both disable and destroy does no harm, because removing a handler that
        // is not attached leaves the event unchanged.
        UnsubscribeEvents();
    }

    protected virtual void OnDestroy()
    {
        UnsubscribeEvents();
    }

    protected virtual void SubscribeEvents()
    {
        GSEventManager.OnStoreBadgesChanged += UpdateBadges;
    }

    protected virtual void UnsubscribeEvents()
    {
        GSEventManager.OnStoreBadgesChanged -= UpdateBadges;
    }

}
