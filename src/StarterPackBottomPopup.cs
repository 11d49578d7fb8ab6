/*
 * Shows a discounted starter pack offer as a bottom popup over the coin-buy popup, in one of two
 * layouts chosen by Init: a coin pack with no countdown, or an item pack whose countdown a
 * coroutine refreshes. The Purchase button sets a trying flag and asks GSManager for the IAP. The
 * receipt event stores the receipt, and a validation success or fail event is acted on only when
 * its receipt matches. PurchaseCompleted then builds an info popup and either shows it here or
 * hands it to the coin-buy content, which may close its own popup. Init must run before any
 * purchase, since it sets the pack type and purchasable item.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarterPackBottomPopup : BottomPopup
{
    private OfferManager.PackType _packType;
    public OfferManager.PackType packType
    {
        get { return _packType; }
    }

    private GSManager gsManager;
    private OfferManager offerManager;

    private CoinBuyPopupContent hardCoinContent;

    private PurchasableItem purchaseItem;
    /// <summary>
    /// Receipt of the purchase started from this popup; validation results whose receipt differs
    /// are ignored, which keeps results of other purchases out of this popup.
    /// </summary>
    private string purchaseReceipt;

    /// <summary>
    /// Guards StartTimer and StopTimer so that at most one CheckTimer coroutine runs; timer holds
    /// the offer timer read from OfferManager and is cleared on stop.
    /// </summary>
    private bool isTimerRunning;
    private StarterPackTimer timer;
    private string timerText;

    private float animTime;
    /// <summary>
    /// Resting z angle of the price tag, captured in Awake, around which Update swings the tag.
    /// </summary>
    private float priceTagAngle;
    /// <summary>
    /// Set after a validated purchase and never cleared here, so PurchaseStarterPack refuses every
    /// later attempt; isTryingToPruchase marks an attempt in progress and gates the receipt and
    /// validation handlers.
    /// </summary>
    private bool isPurchased;
    private bool isTryingToPruchase;

    [HeaderAttribute("Linked Objects")]
    public SpriteRenderer imageRenderer;
    public TMPro.TextMeshPro labelDesc;
    public TMPro.TextMeshPro labelTimer;
    public Transform priceTag;
    public TMPro.TextMeshPro priceTagLabel;
    public StandardButton purchaseButton;

    [HeaderAttribute("Sprites")]
    public Sprite coinStarterPackSprite;
    public Sprite starterPackSprite;
    public Sprite starterPackPurchaseSprite;

    protected override void Awake()
    {
        base.Awake();
        gsManager = GSManager.Instance;
        offerManager = OfferManager.Instance;

        priceTagAngle = priceTag.rotation.eulerAngles.z;
    }

    /// <summary>
    /// Sets the layout and purchasable item for the given pack type; coinPopupContent is the
    /// coin-buy content that later receives the purchase result. If the store has no item for the
    /// key, the button price is left unchanged and PurchaseStarterPack refuses purchases.
    /// </summary>
    public void Init(OfferManager.PackType type, CoinBuyPopupContent coinPopupContent)
    {
        _packType = type;
        hardCoinContent = coinPopupContent;

        // İndirimli Başlangıç Paketi => Coin
        if (type == OfferManager.PackType.CoinStaterPack)
        {
            purchaseItem = Unibiller.GetPurchasableItemById(CoinStarterPack.purchaseKey);
            if (purchaseItem != null)
            {
                purchaseButton.text = purchaseItem.localizedPriceString;
            }

            imageRenderer.sprite = coinStarterPackSprite;
            labelDesc.text = CoinStarterPack.GetGoodsTitle();
            labelTimer.gameObject.SetActive(false);

            SetPriceTag(offerManager.coinStarterPackDiscountPercent);
        }
        // İndirimli Başlangıç Paketi => İtem
        else
        {
            // The item pack's store key is picked by the offer's current pack id, so a different
            // id gives a different product and price.
            int index = offerManager.currentStarterPackId;
            purchaseItem = Unibiller.GetPurchasableItemById(StarterPack.purchaseKeys[index]);
            if (purchaseItem != null)
            {
                purchaseButton.SetPrice(purchaseItem);
            }

            imageRenderer.sprite = starterPackSprite;
            // The item layout moves the image, description and button to fixed local offsets and
            // turns the countdown label on; the coin layout keeps the prefab positions.
            imageRenderer.transform.localPosition = new Vector3(0f, -0.15f, -0.1f);
            labelDesc.text = StarterPack.GetGoodsTitle();

            Vector3 tempDescPos = labelDesc.transform.localPosition;
            tempDescPos.y = 0.366f;
            labelDesc.transform.localPosition = tempDescPos;

            timerText = I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/EXPIRE_IN_XX_YY_ZZ");
            labelTimer.gameObject.SetActive(true);

            Vector3 tempButtonPos = purchaseButton.transform.localPosition;
            tempButtonPos.y = -0.068f;
            purchaseButton.transform.localPosition = tempButtonPos;

            SetPriceTag(offerManager.currentStarterPackDiscountPercent);
            StartTimer();
        }
    }

    /// <summary>
    /// Shows the tag with the localized discount text when percent is above zero, with a bare
    /// percent sign when it is exactly zero, and hides it when negative; for example, 30 fills the
    /// term's format with 30.
    /// </summary>
    private void SetPriceTag(float percent)
    {
        if (percent > 0)
        {
            priceTag.gameObject.SetActive(true);
            priceTagLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/BUTTON_X_PERCENT_DISCOUNT"), percent);
        }
        else if (percent == 0)
        {
            priceTag.gameObject.SetActive(true);
            priceTagLabel.text = "%";
        }
        else
        {
            priceTag.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Swings the tag up to 4 degrees to each side of its resting angle; because the sine
        // argument is animTime * 2, one full swing takes about 3.14 seconds.
        animTime += Time.deltaTime;
        priceTag.rotation = Quaternion.Euler(0, 0, priceTagAngle + Mathf.Sin(animTime * 2f) * 4f);
    }

    /// <summary>
    /// Refreshes the countdown every 0.1 seconds of unscaled time, so it keeps ticking when the
    /// time scale is zero; once the timer reports time up, it calls StopTimer, which stops this
    /// coroutine by name.
    /// </summary>
    private System.Collections.IEnumerator CheckTimer()
    {
        while (true)
        {
            int hour, min, sec;
            timer.GetTime(out hour, out min, out sec);
            SetTimerLabel(hour, min, sec);

            if (timer.isTimeUp)
            {
                StopTimer();
            }

            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
        }
    }

    private void StartTimer()
    {
        if (isTimerRunning)
        {
            return;
        }

        // Reads the current offer timer; if OfferManager has none, the label shows 00:00:00 and no
        // coroutine starts.
        timer = offerManager.starterPackTimer;
        if (timer != null)
        {
            isTimerRunning = true;
            // Started by name because StopTimer stops it by name, which Unity does only for
            // coroutines started with the string overload.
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
        // Each part is padded to two digits, so 1, 5 and 9 become 01, 05 and 09, and fills the
        // placeholders of the localized expiry text loaded in Init.
        labelTimer.text = string.Format(timerText, hours.ToString("D2"), minutes.ToString("D2"), seconds.ToString("D2"));
    }

    private bool PurchaseStarterPack()
    {
        // Refuses when the pack was already bought, the store item is missing, GSManager cannot
        // make IAPs, or the offer for this pack type is no longer active; a false result makes
        // On_ButtonUp show an error popup.
        if (isPurchased || purchaseItem == null || !gsManager.CanMakeIAP() ||
            (_packType == OfferManager.PackType.CoinStaterPack && !offerManager.isCoinStarterPackActive) || 
            (_packType == OfferManager.PackType.StarterPack && !offerManager.isStarterPackActive))
        {
            return false;
        }

        isTryingToPruchase = true;
        gsManager.MakeIAP(purchaseItem.Id);

        LogEvent("Select");

        return true;
    }

    private void PurchaseCompleted(bool successfully)
    {
        // The info popup lists the pack with an Ok badge on success or a Wait badge on failure,
        // titled by the coin pack term or by the item pack's settings title.
        Popup infoPopup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent)infoPopup.content;
        content.AddItem(I2.Loc.LocalizationManager.GetTermTranslation(_packType == OfferManager.PackType.CoinStaterPack ? "STARTERPACK/COIN_PACK/TITLE" : DataManager.Instance.starterPackSettings.title), starterPackPurchaseSprite, 
            new IconBadgeSettings(successfully ? IconBadgeType.Ok : IconBadgeType.Wait, 1), successfully, null);

        bool isItemWaitingForPurchase = hardCoinContent.isOtherItemWaitingForPurchase;
        bool closeRoutine = true;

        // When another item is waiting for coins, checks whether this pack covers them. Example:
        // 500 coins are needed and the pack gives 300, so 300 < 500; the info popup is shown here
        // with CheckPopupStatus as its close callback, and the coin-buy popup stays open. If the
        // pack gave 600, the coin-buy content would handle the result instead.
        if (successfully && isItemWaitingForPurchase)
        {
            int neededCoinCount = hardCoinContent.neededCoin;

            if (neededCoinCount > 0)
            {
                // Kullanıcıda bu miktarda Coin yok zaten, paketi satın almış olması 
                // purchaseDone popupın gösterilmesini engellemiyor.
                int hardCoinCount = _packType == OfferManager.PackType.CoinStaterPack ? 
                    DataManager.Instance.coinStarterPackSettings.hardCoinCount : 
                    DataManager.Instance.starterPackSettings.hardCoinCount;

                if (hardCoinCount < neededCoinCount)
                {
                    infoPopup.SetCloseCallBack(gameObject, "CheckPopupStatus");
                    infoPopup.Show(true, true);
                    closeRoutine = false;
                }
            }
        }

        if (closeRoutine)
        {
            // The coin-buy content receives the result and the info popup. Its popup is closed
            // here only when nothing is waiting or the purchase failed; on failure it is also set
            // as the info popup's next popup.
            hardCoinContent.OnStarterPackPurchaseCompleted(successfully, infoPopup);

            if (!isItemWaitingForPurchase || !successfully)
            {
                if (!successfully)
                {
                    infoPopup.SetNextPopup(hardCoinContent.popup);
                }

                hardCoinContent.popup.SetNextPopup(infoPopup);
                hardCoinContent.popup.Close(successfully, true);
            }
        }
    }

    //Durumu kaçırmışsan popup'ı kapat
    private void CheckPopupStatus()
    {
        // Called by name when the info popup shown in PurchaseCompleted closes; closes this popup
        // if the offer for its pack type is no longer active, and otherwise leaves it open.
        if (_packType == OfferManager.PackType.CoinStaterPack)
        {
            if (!offerManager.isCoinStarterPackActive)
            {
                Close(true, true, 0f);
            }
        }
        else if (_packType == OfferManager.PackType.StarterPack)
        {
            if (!offerManager.isStarterPackActive)
            {
                Close(true, true, 0f);
            }
        }
    }

    private void LogEvent(string eventName)
    {
        // Coin packs log a fixed name and item packs log the name of the current pack id, giving
        // events such as Purchase:CoinStore:CoinStarterPack:Select.
        string packName = (_packType == OfferManager.PackType.CoinStaterPack) ?
            "CoinStarterPack" : offerManager.GetStarterPackName(offerManager.currentStarterPackId);

        AnalyticsManager.LogEvent("Purchase:CoinStore:" + packName + ":" + eventName);
    }

    #region Event Handlers
    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;

        if (buttonName == "Purchase") //Satın AL
        {
            bool success = PurchaseStarterPack();
            if (!success)
            {
                ShowErrorPopup();
                LogEvent("PurchaseNotReady");
            }

        }
    }

    protected override void OnButtonStatusChanged(bool status)
    {
        base.OnButtonStatusChanged(status);
        // Keeps the purchase button's active state in step with the popup's button status.
        purchaseButton.isActive = status;
    }

    private void ShowErrorPopup()
    {
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(true, true);
    }

    protected override void OnExitScreen()
    {
        base.OnExitScreen();
        // Stops the countdown coroutine when leaving the screen; OnDestroy does the same.
        StopTimer();
    }

    private void OnStarterPackStatusChanged()
    {
        // Only the item pack shows a countdown; restarting picks up the offer's current timer, and
        // an inactive offer leaves the countdown stopped.
        if (_packType == OfferManager.PackType.StarterPack)
        {
            StopTimer();
            if (offerManager.isStarterPackActive)
            {
                StartTimer();
            }
        }
    }
    #endregion

    #region Utility Events
    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        // Receipts are stored only while this popup has a purchase in progress, so receipts from
        // other purchases are not taken.
        if (purchaseItem == null || !isTryingToPruchase)
        {
            return;
        }

        purchaseReceipt = purchase.receipt;
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        // Acts only on validation of the receipt stored for this attempt; on success, the
        // purchased flag then blocks further purchases.
        if (isPurchased || !isTryingToPruchase || purchaseItem == null || 
            purchaseReceipt == null || purchase.receipt != purchaseReceipt)
        {
            return;
        }

        PurchaseCompleted(true);
        purchaseReceipt = null;

        isPurchased = true;
        isTryingToPruchase = false;

        LogEvent("PurchaseComplete");
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        // Uses the same receipt check as on success; after a failure only the trying flag is
        // cleared, so isPurchased stays false and the pack can be bought again.
        if (isPurchased || !isTryingToPruchase || purchaseItem == null ||
            purchaseReceipt == null || purchase.receipt != purchaseReceipt)
        {
            return;
        }
               
        PurchaseCompleted(false);
        purchaseReceipt = null;
        isTryingToPruchase = false;

        LogEvent("PurchaseFail");
    }
    #endregion

    #region Classic Event Methods
    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopTimer();
    }

    protected override void RegisterEvents()
    {
        // Each subscription added here is removed in UnregisterEvents, so a new one needs a
        // matching removal there.
        base.RegisterEvents();

        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
        EventManager.OnStarterPackStatusChanged += OnStarterPackStatusChanged;
    }

    protected override void UnregisterEvents()
    {
        base.UnregisterEvents();

        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
        EventManager.OnStarterPackStatusChanged -= OnStarterPackStatusChanged;
    }
    #endregion
}
