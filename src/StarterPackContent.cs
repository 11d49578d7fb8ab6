/*
 * Fills and runs the full starter pack popup content: Init shows localized texts, the original and
 * discounted prices, a discount badge and a countdown, and stores a referer string that is
 * appended to every analytics event. A purchase moves through PurchaseStatus. Pressing Purchase
 * moves the status to Trying and asks GSManager for the IAP, the receipt event stores the receipt,
 * and the matching validation event sets Done or Fail and closes the popup in favour of an info
 * popup. Event subscriptions follow the component's enabled state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StarterPackContent : PopupContent
{
    private DataManager dataManager;
    private GSManager gsManager;
    private OfferManager offerManager;
    
    private StarterPackTimer timer;
    private string timerText;
    
    /// <summary>
    /// Only Done blocks a new purchase, so after Fail the player can try again; receipts and
    /// validation results are accepted only in Trying.
    /// </summary>
    private enum PurchaseStatus
    {
        None,
        Trying,
        Done,
        Fail
    }

    private PurchaseStatus purchaseStatus;
    private PurchasableItem purchaseItem;
    private string purchaseReceipt;
    
    private bool isTimerRunning;
    private string refererInfo;

    [HeaderAttribute("LinkedObjects")]
    public TMPro.TextMeshPro titleLabel;
    public TMPro.TextMeshPro descLabel;
    public TMPro.TextMeshPro timerLabel;
    public RealAndNewPriceTag priceTag;
    public StandardButton purchaseButton;
    public TextBadge discountBadge;

    [HeaderAttribute("Sprite")]
    public Sprite starterPackSprite;

    private void Awake()
    {
        dataManager = DataManager.Instance;
        gsManager = GSManager.Instance;
        offerManager = OfferManager.Instance;
    }

    public void Init(string aRefererInfo)
    {
        // Kept for LogEvent. When Unibiller is not initialised, the purchase button is disabled,
        // and the price tag and timer are not set up.
        refererInfo = aRefererInfo;

        popup.SetTitleText((I2.Loc.LocalizationManager.GetTermTranslation(dataManager.starterPackSettings.title)));
        titleLabel.text = StarterPack.GetGoodsTitle();
        descLabel.text = StarterPack.GetGoodsFullList();
        timerText = I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/EXPIRE_IN_XX_YY_ZZ");
        purchaseButton.text = I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/BUY_NOW");

        //Load store info from Unibiller
        if (Unibiller.Initialised)
        {
            purchaseItem = Unibiller.GetPurchasableItemById(StarterPack.purchaseKeys[offerManager.currentStarterPackId]);
            if (purchaseItem != null)
            {
                // The price tag pairs the pack with a separate real-price product; it is shown
                // only when both products exist and both have non-empty localized price strings,
                // and is hidden otherwise.
                PurchasableItem realPriceItem = Unibiller.GetPurchasableItemById(dataManager.starterPackSettings.realPriceIAPKey);
                if (realPriceItem != null)
                {
                    if (!string.IsNullOrEmpty(purchaseItem.localizedPriceString) &&
                        !string.IsNullOrEmpty(realPriceItem.localizedPriceString))
                    {
                        //Price texts are good
                        priceTag.Init(realPriceItem, purchaseItem);
                    }
                    else
                    {
                        //Price texts are missing
                        priceTag.gameObject.SetActive(false);
                    }
                }
                else
                {
                    //Price texts are missing
                    priceTag.gameObject.SetActive(false);
                }

                // The countdown starts only when the store item for the current pack id was found.
                StartTimer();
            }
        }
        else
        {
            purchaseButton.isActive = false;
        }

        // Unlike the bottom popup, a zero discount hides the badge; a value of 25 shows the
        // localized discount text formatted with 25.
        float discountPercent = offerManager.currentStarterPackDiscountPercent;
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

    /// <summary>
    /// Refreshes the countdown every 0.1 seconds of unscaled time and, once the timer is up, calls
    /// StopTimer, which stops this coroutine by name.
    /// </summary>
    private IEnumerator CheckTimer()
    {
        while (true)
        {
            int hour;
            int min;
            int sec;
            timer.GetTime(out hour, out min, out sec);
            SetTimerLabel(hour, min, sec);

            if (timer.isTimeUp)
            {
                StopTimer();
            }

            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
        }
    }

    /// <summary>
    /// Guarded by isTimerRunning so that only one CheckTimer runs; when there is no offer timer,
    /// the label shows 00:00:00.
    /// </summary>
    private void StartTimer()
    {
        if (isTimerRunning)
        {
            return;
        }

        timer = offerManager.starterPackTimer;
        if (timer != null)
        {
            isTimerRunning = true;
            StartCoroutine("CheckTimer");
        }
        else
        {
            SetTimerLabel(0, 0, 0);
        }
    }

    private void StopTimer()
    {
        if (!isTimerRunning)
        {
            return;
        }

        timer = null;
        isTimerRunning = false;
        StopCoroutine("CheckTimer");
    }

    private void SetTimerLabel(int hours, int minutes, int seconds)
    {
        timerLabel.text = string.Format(timerText, hours.ToString("D2"), minutes.ToString("D2"), seconds.ToString("D2"));
    }

    private bool PurchaseStarterPack()
    {
        // Returns false, which makes On_ButtonUp show an error popup, when the pack was already
        // bought here, the item is missing, the offer is inactive, or GSManager cannot make IAPs.
        if (purchaseStatus == PurchaseStatus.Done || purchaseItem == null || !offerManager.isStarterPackActive || !gsManager.CanMakeIAP())
        {
            return false;
        }

        purchaseStatus = PurchaseStatus.Trying;
        gsManager.MakeIAP(purchaseItem.Id);

        LogEvent("Select");

        return true;
    }

    private void PurchaseCompleted(bool successfully)
    {
        Popup infoPopup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent)infoPopup.content;
        content.AddItem(I2.Loc.LocalizationManager.GetTermTranslation(dataManager.starterPackSettings.title), starterPackSprite, new IconBadgeSettings(successfully ? IconBadgeType.Ok : IconBadgeType.Wait, 1), successfully, null);

        // On failure, the info popup gets this popup as its next popup; in both cases this popup
        // closes with the info popup set as its next popup.
        if (!successfully)
        {
            infoPopup.SetNextPopup(popup);
        }

        popup.SetNextPopup(infoPopup);
        popup.Close(successfully, true);
    }

    private void LogEvent(string eventName)
    {
        // Event names take the form Purchase, pack name, event and referer joined by colons, with
        // the pack name taken from the current pack id.
        AnalyticsManager.LogEvent("Purchase:" + offerManager.GetStarterPackName(offerManager.currentStarterPackId) + ":" + eventName + ":" + refererInfo);
    }


    #region Event Handlers
    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;

        if (buttonName == "Purchase") //Starterpack Satın AL
        {
            bool success = PurchaseStarterPack();
            if (!success)
            {
                ShowErrorPopup();
                LogEvent("PurchaseNotReady");
            }

        }
    }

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
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(true, true);
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
        StopTimer();
    }

    #endregion

    #region Utility Events
    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        // A receipt is kept only while the status is Trying, so the validation handlers can match
        // their result to this attempt.
        if (purchaseStatus != PurchaseStatus.Trying)
        {
            return;
        }

        purchaseReceipt = purchase.receipt;
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        if (purchaseStatus != PurchaseStatus.Trying || purchaseItem == null ||
            purchaseReceipt == null || purchase.receipt != purchaseReceipt)
        {
            return;
        }

        // Leaving Trying means any repeated validation event for the same receipt fails the check
        // above.
        purchaseStatus = PurchaseStatus.Done;
        PurchaseCompleted(true);
        purchaseReceipt = null;

        LogEvent("PurchaseComplete");
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (purchaseStatus != PurchaseStatus.Trying || purchaseItem == null ||
            purchaseReceipt == null || purchase.receipt != purchaseReceipt)
        {
            return;
        }

        // Fail leaves the pack purchasable again, since PurchaseStarterPack refuses only in Done.
        purchaseStatus = PurchaseStatus.Fail;
        PurchaseCompleted(false);
        purchaseReceipt = null;

        LogEvent("PurchaseFail");
    }

    private void OnStarterPackChanged()
    {
        // Restarts the countdown so it follows the offer's current timer; the countdown stays
        // stopped when the offer is inactive.
        StopTimer();
        if (offerManager.isStarterPackActive)
        {
            StartTimer();
        }
    }
    #endregion

    #region Classic Event Methods
    private void OnEnable()
    {
        // Subscribes each time the component is enabled; OnDisable and OnDestroy both remove the
        // same handlers, and removing a handler that is not subscribed has no effect.
        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
        EventManager.OnStarterPackStatusChanged += OnStarterPackChanged;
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
        EventManager.OnStarterPackStatusChanged -= OnStarterPackChanged;
    }
    #endregion
}
