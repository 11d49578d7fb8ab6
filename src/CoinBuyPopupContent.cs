/*
 * Base content for the coin store popup. Init stores coin type, referrer and needed amount, sets
 * the localized title, lets a subclass fill the list through SetItemList and logs an Open event.
 * Subclasses report a purchase through PurchaseCompleted, which replaces any previous result popup
 * with a new info popup and raises the static completed or failed event with both popups. After a
 * successful purchase while another item waits for coins, the store stays open until
 * ItemPurchaseSuccessfully or ItemPurchaseFailed chains to the stored info popup and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinBuyPopupContent : PopupContent {

    public delegate void PurchaseAction(Popup coinPopup, Popup infoPopup);
    public delegate void PurchaseCancelAction(Popup coinPopup);

    /// <summary>
    /// Static events shared by all instances; handlers tell popups apart by the arguments.
    /// </summary>
    public static event PurchaseAction OnPurchaseCompleted;
    public static event PurchaseAction OnPurchaseFailed;
    public static event PurchaseCancelAction OnPurchaseCanceled;

    protected DataManager dataManager;

    protected List<CoinBuyPopupItem> items;

    public GameObject listItemPrefab;

    public List<SpriteListItem> coinSprites;

    public Sprite purchasedCoinSprite;

    protected CoinType coinType;

    protected string refererInfo;

    Popup infoPopup;
    /// <summary>
    /// Set by ItemWaitingForCoinPurchase and not reset within this class.
    /// </summary>
    bool _isOtherItemWaitingForPurchase;
    int _neededCoin;

    public int neededCoin {
        get {
            return _neededCoin;
        }
    }

    #region Overrides

    protected void Init(CoinType aCoinType, string aRefererInfo, int neededCoin = 0) {
        
        coinType = aCoinType;
        refererInfo = aRefererInfo;
        _neededCoin = neededCoin;

        dataManager = DataManager.Instance;
        
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("STORE/TITLE"));

        SetItemList(neededCoin);
        LogEvent("Open", null);
    }

    protected virtual void SetItemList(int neededCoin) {
        
    }

    protected void PurchaseCompleted(bool successfully, string coinPopupTitle, Sprite coinPurchaseSprite) {
        // Keeps only one result popup alive.
        if (infoPopup != null) {
            infoPopup.Destroy();
        }

        infoPopup = PopupManager.CreateItemBuyInfoPopup();

        ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent)infoPopup.content;
        content.AddItem(coinPopupTitle, coinPurchaseSprite, new IconBadgeSettings(successfully ? IconBadgeType.Ok : IconBadgeType.Failed, 1), successfully);        

        if (successfully) {
            RaisePurchaseCompletedEvent(infoPopup);            
        }
        else {
            // A failed result leads back to the store popup once dismissed.
            infoPopup.SetNextPopup(popup);
            RaisePurchaseFailedEvent(infoPopup);
        }

        // Waiting and success keeps the store open; waiting and failure, or no waiting item,
        // closes it and shows the info popup next.
        if (!_isOtherItemWaitingForPurchase || !successfully) {
            popup.SetNextPopup(infoPopup);
            popup.Close(successfully, true);
        }
     }

    /// <summary>
    /// The info popup is already built, so this only stores it and raises events without closing
    /// the store.
    /// </summary>
    public void OnStarterPackPurchaseCompleted(bool successfully, Popup anInfoPopup) {
        infoPopup = anInfoPopup;

        if (successfully) {
            RaisePurchaseCompletedEvent(infoPopup);
        }
        else {
            RaisePurchaseFailedEvent(infoPopup);
        }
    }

        

    public bool isOtherItemWaitingForPurchase {
        get {
            return _isOtherItemWaitingForPurchase;
        }
    }
        
	public void ItemWaitingForCoinPurchase() {
        _isOtherItemWaitingForPurchase = true;
    }

    public void ItemPurchaseSuccessfully() {
        // Uses the info popup stored by PurchaseCompleted or OnStarterPackPurchaseCompleted.
        popup.SetNextPopup(infoPopup);
        popup.Close(true, true);
    }

    public void ItemPurchaseFailed() {
        popup.SetNextPopup(infoPopup);
        popup.Close(true, true);
    }

    public override void OnCloseButtonPressed() {
        // Listeners hear of the cancel before the base close handling runs.
        RaisePurchaseCanceledEvent();
        base.OnCloseButtonPressed();
        LogEvent("Close", null);
    }
        
    #endregion

    /// <summary>
    /// Hard coins, item "Pack1", event "Buy" and referrer "Shop" give
    /// "Purchase:HardCoin:Pack1:Buy:Shop"; a null or empty item drops its segment, as in
    /// "Purchase:SoftCoin:Open:Shop".
    /// </summary>
    protected void LogEvent(string eventName, string itemName = null) {
        
        string eventKey = "Purchase:";
        eventKey += (coinType == CoinType.Hard ? "HardCoin" : "SoftCoin") + ":";
        if (!string.IsNullOrEmpty(itemName)) {
            eventKey += itemName + ":";
        }

        eventKey += eventName + ":" + refererInfo;

        AnalyticsManager.LogEvent(eventKey);
    }

    public override void OnButtonStatusChanged(bool enabled) {        
        // Expects a subclass to have filled items, normally in SetItemList.
        foreach (CoinBuyPopupItem item in items) {
            item.SetActive(enabled);
        }
    }

    protected void RaisePurchaseCompletedEvent(Popup infoPopup) {
        if (OnPurchaseCompleted!= null) {
            OnPurchaseCompleted(popup, infoPopup);
        }
    }

    protected void RaisePurchaseFailedEvent(Popup infoPopup) {
        if (OnPurchaseFailed != null) {
            OnPurchaseFailed(popup, infoPopup);
        }
    }

    protected void RaisePurchaseCanceledEvent() {
        if (OnPurchaseCanceled != null) {
            OnPurchaseCanceled(popup);
        }
    }

    protected virtual void OnEnable() {
        SubscribeEvents();
    }

    protected virtual void OnDisable() {        
        UnsubscribeEvents();
    }

    protected virtual void OnDestroy() {
        // UnsubscribeEvents may run twice, on disable and then on destroy, so overrides must
        // tolerate a repeated call.
        UnsubscribeEvents();
    }

    protected virtual void SubscribeEvents() {
       
    }

    protected virtual void UnsubscribeEvents() {
        
    }
}
