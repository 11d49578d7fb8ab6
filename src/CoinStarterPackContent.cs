/*
 * Runs the popup for buying the coin starter pack through an in-app purchase. Init fills the
 * labels, looks up the store item and its price, and shows the discount badge. The Purchase button
 * starts the purchase through GSManager and marks it as Trying. The GSEventManager handlers,
 * subscribed while the object is enabled, keep the receipt of that purchase and end it when a
 * validation result with the same receipt arrives. Each step is logged to analytics under a common
 * prefix.
 */
using UnityEngine;
using TMPro;

public class CoinStarterPackContent : PopupContent
{
    private GSManager gsManager;
    private OfferManager offerManager;

    /// <summary>
    /// Moves from None to Trying when a purchase starts, then to Done or Fail on its validation
    /// result; the IAP handlers act only while it is Trying.
    /// </summary>
    private PurchaseStatus purchaseStatus = PurchaseStatus.None;
    private PurchasableItem purchaseItem;
    /// <summary>
    /// Receipt taken from the receipt event of the pending purchase; validation results count only
    /// when their receipt equals it, and it is cleared once a result is handled.
    /// </summary>
    private string purchaseReceipt;

    [Header("LinkedObjects")]
    public TextMeshPro titleLabel;
    public TextMeshPro descLabel;
    public RealAndNewPriceTag priceTag;
    public StandardButton purchaseButton;
    public TextBadge discountBadge;

    [Header("Sprite")]
    public Sprite starterPackSprite;

    private void Awake()
    {
        gsManager = GSManager.Instance;
        offerManager = OfferManager.Instance;
    }

    public void Init()
    {
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/COIN_PACK/TITLE"));
        titleLabel.text = CoinStarterPack.GetGoodsTitle();
        descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/COIN_PACK/DESC");
        purchaseButton.text = I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/BUY_NOW");

        // Without an initialised store the button is disabled and purchaseItem stays null, so
        // PurchaseStarterPack refuses. If the item is not found, the price tag is left as it is.
        if (Unibiller.Initialised)
        {
            purchaseItem = Unibiller.GetPurchasableItemById(CoinStarterPack.purchaseKey);
            if (purchaseItem != null)
            {
                // An empty localized price means no usable price, so the tag is hidden.
                if (!string.IsNullOrEmpty(purchaseItem.localizedPriceString))
                {
                    priceTag.Init(null, purchaseItem);
                }
                else
                {
                    priceTag.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            purchaseButton.isActive = false;
            priceTag.gameObject.SetActive(false);
        }

        var discountPercent = offerManager.coinStarterPackDiscountPercent;

        // The percent is passed as format argument 0 of the localized term; a percent of 0 or less
        // hides the badge.
        if (discountPercent > 0)
        {
            discountBadge.gameObject.SetActive(true);
            discountBadge.Init(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/X_PERCENT_DISCOUNT"), discountPercent));
        }
        else
        {
            discountBadge.gameObject.SetActive(false);
        }

        LogEvent("Open");
    }

    private bool PurchaseStarterPack()
    {
        // Refuses with no side effects after a completed purchase, with no store item, when the
        // offer is inactive, or when GSManager cannot start an IAP. A Fail status does not block,
        // so a failed purchase can be retried.
        if (purchaseStatus == PurchaseStatus.Done || purchaseItem == null || !offerManager.isCoinStarterPackActive || !gsManager.CanMakeIAP())
        {
            return false;
        }

        // Set before MakeIAP so that a receipt event raised during that call is not dropped.
        purchaseStatus = PurchaseStatus.Trying;
        gsManager.MakeIAP(purchaseItem.Id);

        LogEvent("Select");

        return true;
    }

    private void PurchaseCompleted(bool successfully)
    {
        var itemPopup = PopupManager.CreateItemBuyInfoPopup();
        var itemContent = (ItemBuyInfoPopupContent)itemPopup.content;
        // The result row shows an Ok badge on success and a Failed badge on failure.
        itemContent.AddItem(I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/COIN_PACK/TITLE"), starterPackSprite, new IconBadgeSettings(successfully ? IconBadgeType.Ok : IconBadgeType.Failed, 1), successfully, null);

        if (!successfully)
        {
            // On failure the result popup links back to this popup, so it can be reopened for
            // another try.
            itemPopup.SetNextPopup(popup);
        }

        // The next-popup link is set before Close is called.
        popup.SetNextPopup(itemPopup);

        popup.Close(successfully, true);
    }

    private void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Purchase:CoinStarterPack:" + eventName);
    }

    #region GUI Event Handling
    private void On_ButtonUp(Button button)
    {
        var buttonName = button.buttonName;
        switch (buttonName)
        {
            case "Purchase":
                // Only the Purchase button is handled; a refused start shows an error popup and
                // logs PurchaseNotReady.
                var successfully = PurchaseStarterPack();
                if (!successfully)
                {
                    ShowErrorPopup();
                    LogEvent("PurchaseNotReady");
                }
                break;
        }
    }
    #endregion

    #region Functions Overriden From Popup
    public override void OnButtonStatusChanged(bool enabled)
    {
        purchaseButton.isActive = enabled;
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();

        LogEvent("Close");
    }

    private void ShowErrorPopup()
    {
        var popup = PopupManager.CreateError();
        popup.Show();
    }
    #endregion

    #region GameSparks IAP Events
    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        // Receipts from other purchases are ignored unless a purchase from this popup is pending.
        if (purchaseStatus != PurchaseStatus.Trying)
        {
            return;
        }

        purchaseReceipt = purchase.receipt;
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        // A result with no stored receipt, or a different receipt, belongs to another purchase and
        // is ignored.
        if (purchaseStatus != PurchaseStatus.Trying || purchaseItem == null || purchaseReceipt == null || purchase.receipt != purchaseReceipt)
        {
            return;
        }

        // Done is set before the result popup opens, so later purchase attempts are refused.
        purchaseStatus = PurchaseStatus.Done;
        PurchaseCompleted(true);

        purchaseReceipt = null;

        LogEvent("PurchaseComplete");
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (purchaseStatus != PurchaseStatus.Trying || purchaseReceipt == null || purchase.receipt != purchaseReceipt)
        {
            return;
        }

        purchaseStatus = PurchaseStatus.Fail;
        PurchaseCompleted(false);

        purchaseReceipt = null;

        LogEvent("PurchaseFail");
    }
    #endregion

    #region Overriden MonoBehaviour Functions
    /// <summary>
    /// Handlers are added on enable and removed on disable and destroy; removing a handler that is
    /// not attached does nothing in C#.
    /// </summary>
    private void OnEnable()
    {
        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
    }

    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
    }
    #endregion

    private enum PurchaseStatus : int
    {
        None = 0,
        Trying,
        Done,
        Fail
    }
}
