/*
 * Runs the hard-coin variant of the coin store popup. SetItemList lists a row for each hard-coin
 * setting that covers the needed amount, stacking the rows vertically. It fills their prices from
 * Unibiller, either at once or when the biller reports ready, and sets up the starter pack strip.
 * A button press finds the row by its name and starts an IAP for that id. The receipt and
 * validation events then finish the purchase through the base PurchaseCompleted.
 */
using UnityEngine;
using System.Collections.Generic;

public class HardCoinBuyPopupContent : CoinBuyPopupContent
{
    /// <summary>
    /// Non-null only while a purchase started here is pending; the IAP handlers ignore events while
    /// it is null.
    /// </summary>
    private HardCoinPurchaseSettings hardCoinToPurchase;
    private string currentPurchaseReceipt;

    [Header("Hard Coin")]
    public GameObject removeAds;
    public TMPro.TextMeshPro removeAdsLabel;
    public StarterPackBottomPopup starterPackPopup;

    #region Public Methods
    /// <summary>
    /// Fixes the coin type to Hard. With the default neededCoin of 0, every setting with a
    /// non-negative amount is listed.
    /// </summary>
    public void Init(string aRefererInfo, int neededCoin = 0)
    {
        Init(CoinType.Hard, aRefererInfo, neededCoin);
    }
    #endregion

    #region Overriden Functions
    protected override void SetItemList(int neededCoin)
    {
        items = new List<CoinBuyPopupItem>();

        var coinSettings = dataManager.hardCoinSettings;
        var yDistance = 0f;
        // Row spacing and the remove-ads banner depend on whether the user has spent money.
        if (dataManager.userDidSpendMoney)
        {
            yDistance = 1.29f;
            removeAds.SetActive(false);
        }
        else
        {
            yDistance = 1.175f;
            removeAds.SetActive(true);
            removeAdsLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/REMOVE_ADS");
        }

        var j = 0;
        for (var i = 0; i < coinSettings.Length; i++)
        {
            var setting = coinSettings[i];

            // Example: with neededCoin 50 and amounts 20, 100 and 500, only the 100 and 500 rows
            // are made, at j 0 and 1.
            if (setting.amount >= neededCoin)
            {
                var hardCoin = Instantiate(listItemPrefab);
                hardCoin.transform.parent = transform;
                // j counts the rows placed, not i, so skipped settings leave no gaps. Example:
                // with spacing 1.29 and j 2, y is 2.18 − 2.58 = −0.40.
                hardCoin.transform.localPosition = new Vector3(0f, 2.18f - j * yDistance, -0.1f);
                
                var item = hardCoin.GetComponent<CoinBuyPopupItem>();
                item.SetAsHardCoin(SpriteListItem.GetSprite(coinSprites, setting.spriteName), setting.amount, null, setting.id, gameObject);
                items.Add(item);
                j++;
            }
        }
        UpdateItemList();

        // The strip below the list offers the running starter pack, else the coin starter pack.
        var packType = OfferManager.Instance.activePackType;
        if (packType != OfferManager.PackType.None)
        {
            starterPackPopup.Init(packType, this);
        }
        else
        {
            starterPackPopup.gameObject.SetActive(false);
        }
    }
    #endregion

    private CoinBuyPopupItem GetItem(string coinKey)
    {
        // Linear search returning the first row with that key, or null.
        foreach (var item in items)
        {
            if (item.coinKey == coinKey)
            {
                return item;
            }
        }
        return null;
    }

    private void UpdateItemList()
    {
        // Prices stay unset until the biller is initialised; OnBillerReady runs this again then.
        if (!Unibiller.Initialised)
        {
            return;
        }

        foreach (var item in items)
        {
            // The button name is used as the store product id; rows with no matching product keep
            // their current cost text.
            var purchaseItem = Unibiller.GetPurchasableItemById(item.standardButton.buttonName);

            if (purchaseItem != null)
            {
                item.SetHardCoinCost(purchaseItem);
            }
        }
    }

    #region GUI Event Handling
    private void On_ButtonUp(Button button)
    {
        if (button == null)
        {
            return;
        }

        var buttonName = button.buttonName;

        var gsManager = GSManager.Instance;

        var item = GetItem(buttonName);
        // A row still showing the not-available cost text cannot be bought.
        if (Unibiller.Initialised && gsManager.CanMakeIAP() && item != null && item.hardCoinCost != CoinBuyPopupItem.notAvailableString)
        {
            hardCoinToPurchase = HardCoinPurchaseSettings.GetCoinSettings(dataManager.hardCoinSettings, buttonName);
            gsManager.MakeIAP(buttonName);

            LogEvent("Select", hardCoinToPurchase.id);
        }
        else
        {
            ShowErrorPopup();
            LogEvent("PurchaseNotReadyError");
            // Clearing the pending purchase makes the handlers ignore any later events.
            hardCoinToPurchase = null;
        }
    }

    private void OnBillerReady(UnibillState state)
    {
        // Both success states refresh the prices.
        if (state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS)
        {
            UpdateItemList();
        }
    }

    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        if (hardCoinToPurchase == null)
        {
            return;
        }

        currentPurchaseReceipt = purchase.receipt;
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        // Only the result whose receipt matches the stored one finishes the pending purchase.
        if (hardCoinToPurchase == null || purchase.receipt != currentPurchaseReceipt)
        {
            return;
        }

        PurchaseCompleted(true, string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), hardCoinToPurchase.amount), purchasedCoinSprite);

        LogEvent("PurchaseComplete", hardCoinToPurchase.id);

        // Both fields are cleared so repeated events for the same purchase are ignored.
        hardCoinToPurchase = null;
        currentPurchaseReceipt = null;
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (hardCoinToPurchase == null || purchase.receipt != currentPurchaseReceipt)
        {
            return;
        }

        PurchaseCompleted(false, string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), hardCoinToPurchase.amount), purchasedCoinSprite);
        LogEvent("PurchaseFail", hardCoinToPurchase.id);

        hardCoinToPurchase = null;
        currentPurchaseReceipt = null;
    }
    #endregion

    private void ShowErrorPopup()
    {
        var popup = PopupManager.CreateError();
        popup.Show();
    }

    #region Overriden Functions
    protected override void SubscribeEvents()
    {
        // The base subscriptions come first; UnsubscribeEvents removes the same handlers in the
        // same order.
        base.SubscribeEvents();

        Unibiller.onBillerReady += OnBillerReady;

        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
    }
    
    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();

        Unibiller.onBillerReady -= OnBillerReady;

        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
    }
    #endregion
}
