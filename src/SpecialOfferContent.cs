/*
 * Shows a discounted in-app purchase offer as popup content and runs its purchase. Init fills the
 * title, discount badge, urgency tag and description, and builds two rows of item icons. Start
 * then begins a countdown from the stored offer status and shows the discounted price beside a
 * struck-through original price. A purchase button press calls PurchasePack, which marks the state
 * Trying. The receipt event stores a receipt, and the validation events act only on a matching
 * receipt before showing a result popup. Init must run before Start, because Start and the timer
 * read offerPackData and the text formats that Init sets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SpecialOfferContent : PopupContent
{
    private StoreOfferPack offerPackData;
    private bool isTimerRunning;
    /// <summary>
    /// End of the countdown in GMT seconds, set by StartTimer; UpdateTimer subtracts the current
    /// GMT seconds from it.
    /// </summary>
    private long _endTime;
    /// <summary>
    /// Format strings loaded in Init and read by UpdateTimer, so the timer depends on Init having
    /// run first.
    /// </summary>
    private string txtTimerXDays;
    private string txtTimerXMinutes;

    /// <summary>
    /// Gates the receipt and validation handlers so they react only while a purchase is in flight;
    /// Done also blocks any further PurchasePack call.
    /// </summary>
    private PurchaseStatus purchaseStatus;
    /// <summary>
    /// Receipt captured during a Trying purchase; the validation events act only when their receipt
    /// equals this one.
    /// </summary>
    private string purchaseReceipt;
    /// <summary>
    /// Strike-through line over the original price; UpdatePrices destroys and rebuilds it on every
    /// call.
    /// </summary>
    private Vectrosity.VectorLine oldPriceOverLine;

    [Header("Linked Objects")]
    public TMPro.TextMeshPro titleLabel;
    public TextBadge discountBadge;
    public GameObject tagContainer;
    public TMPro.TextMeshPro tagLabel;
    public TMPro.TextMeshPro sloganLabel;
    public TMPro.TextMeshPro descLabel;
    public Transform bigIconContainer;
    public Transform smlIconContainer;
    public Transform oldPriceContainer;
    public TMPro.TextMeshPro oldPriceLabel;
    public TMPro.TextMeshPro timerLabel;
    public StandardButton purchaseButton;
    public StandardButton skipButton;

    [Header("Sprites")]
    public Sprite infiniteEnergySprite;
    public Sprite coinsSprite;
    public Sprite powerupsSprite;
    public Sprite noAdsSprite;
    public Sprite purchaseSprite;
    public List<BoosterSpriteItem> boosterSprites;

    [Header("Materials")]
    public Material oldPriceLineMat;

    [Header("Prefabs")]
    public GameObject iconPrefab;
    public GameObject iconPlusPrefab;

    private string txtTimerXHours = string.Empty;

    /// <summary>
    /// Progress of the single purchase this popup can start.
    /// </summary>
    private enum PurchaseStatus
    {
        None,
        Trying,
        Done,
        Fail
    }

    #region Init
    /// <summary>
    /// Fills every label and icon row from the pack data, picks the urgency tag from the time left,
    /// and logs an Open event.
    /// </summary>
    public void Init(StoreOfferPack packData)
    {
        offerPackData = packData;

        // May be null; the timer, the tag's end time and the SetSpecialOffer call below all branch
        // on it.
        var status = DataManager.Instance.userData.GetSpecialOfferStatus(offerPackData.id);

        titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("PACKS/SPECIAL_OFFER_TITLE");

        sloganLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(packData.sloganForDiscount);

        // The badge is shown only for a positive discount; with 0 it is hidden.
        if (packData.discountPercentage > 0)
        {
            discountBadge.gameObject.SetActive(true);
            discountBadge.Init(
                string.Format(I2.Loc.LocalizationManager.GetTermTranslation("PACKS/X_PERCENT_DISCOUNT"), packData.discountPercentage),
                1.2f,
                new Color(0.8980392f, 0.1764706f, 0.42745098f),
                Color.white);
            discountBadge.StartShaking(false, 3f);
        }
        else
        {
            discountBadge.gameObject.SetActive(false);
        }

        string desc = null;
        // The large row lists the power-up total and places plus signs between icons, and its
        // joined text becomes the description.
        InitMajorItemIcons(packData, bigIconContainer, Vector3.zero, 1.25f, true, true, out desc);
        descLabel.text = desc;

        // The small row drops the power-up summary and its description output, because the
        // boosters are laid out one by one beneath it.
        InitMajorItemIcons(packData, smlIconContainer, new Vector3(0f, 0.35f, 0f), 0.75f, false, false, out desc);
        InitBoosterIcons(packData, smlIconContainer, new Vector3(0f, -0.5f, 0f), 0.25f);

        txtTimerXDays = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/X_DAYS_LEFT");
        txtTimerXHours = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/SHORT_TEXT_HOUR_MIN_SEC");
        txtTimerXMinutes = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/SHORT_TEXT_MIN_SEC");

        // With no stored status this uses _endTime, which holds whatever StartTimer last set.
        long timeLeft = (status != null ? status.endTime : _endTime) - Ixtefen.Utils.GetGMTInSeconds();
        int day, hour, min;
        Ixtefen.Utils.GetTimeWithDay(timeLeft, out day, out hour, out min);

        string pullText = null;
        // Picks the tag text from the split remaining time. For example, day 0, hour 0 and min 5
        // gives the X_MINUTE_LEFT text formatted with 5, while any hour left on the last day gives
        // LAST_DAY.
        if (day > 1)
        {
            pullText = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/X_DAYS_LEFT"), day);
        }
        else if (day == 1 || hour > 0)
        {
            pullText = I2.Loc.LocalizationManager.GetTermTranslation("PACKS/LAST_DAY");
        }
        else if (min > 0)
        {
            pullText = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/X_MINUTE_LEFT"), min);
        }
        else
        {
            pullText = I2.Loc.LocalizationManager.GetTermTranslation("PACKS/LAST_CHANCE");
        }

        // Every branch above assigns a text, so this only skips when the lookup comes back empty;
        // the tag container then keeps its prior state.
        if (!string.IsNullOrEmpty(pullText))
        {
            tagContainer.SetActive(true);
            tagLabel.text = pullText.ToUpper();
        }

        skipButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/NO_THANKS");

        if (status != null)
        {
            DataManager.Instance.storeOfferManager.SetSpecialOffer(status.id, status.number, true);
        }

        LogEvent("Open");
    }

    /// <summary>
    /// The countdown starts only when a stored offer status exists, but prices are refreshed either
    /// way.
    /// </summary>
    private void Start()
    {
        var status = DataManager.Instance.userData.GetSpecialOfferStatus(offerPackData.id);
        if (status != null)
        {
            StartTimer(status.endTime);
        }

        UpdatePrices();
    }

    /// <summary>
    /// Walks itemDisplayOrder, creating an icon and appending a description phrase for each
    /// recognised, non-empty item. Unknown strings are skipped, as is POWER_UPS when showPowerUps
    /// is false. It then lays the icons out in one row centred on position. An empty or null order
    /// produces no icons and an empty description.
    /// </summary>
    private void InitMajorItemIcons(StoreOfferPack packData, Transform parent, Vector3 position, float scale, 
        bool showPowerUps, bool showPlusIcon, out string description)
    {
        var boosters = packData.boosters;

        description = string.Empty;
        List<StoreOfferIcon> icons = new List<StoreOfferIcon>();

        var displayOrder = packData.itemDisplayOrder;
        if (displayOrder != null && displayOrder.Length > 0)
        {
            foreach (var type in displayOrder)
            {
                if (type == "INFINITE_ENERGY")
                {
                    var vGood = packData.GetVGood(StoreOfferPack.VGoodType.INFINITE_ENERGY);
                    // A good counts as present only when its type is not NONE and its count is
                    // positive.
                    if(vGood.type != StoreOfferPack.VGoodType.NONE && vGood.count > 0)
                    {
                        description = AppendDescription(
                            I2.Loc.LocalizationManager.GetTermTranslation("PACKS/INFINITE_LIFE"),
                            description);
 
                        var item = GameObject.Instantiate(iconPrefab).GetComponent<StoreOfferIcon>();
                        item.Init(infiniteEnergySprite, 0, StoreOfferIcon.LabelColor.None);
                        icons.Add(item);
                    }
                }
                else if (type == "NO_ADS")
                {
                    var vGood = packData.GetVGood(StoreOfferPack.VGoodType.NO_ADS);
                    if (vGood.type != StoreOfferPack.VGoodType.NONE && vGood.count > 0)
                    {
                        description = AppendDescription(
                            I2.Loc.LocalizationManager.GetTermTranslation("PACKS/NO_ADS"),
                            description);

                        var item = GameObject.Instantiate(iconPrefab).GetComponent<StoreOfferIcon>();
                        item.Init(noAdsSprite, 0, StoreOfferIcon.LabelColor.None);
                        icons.Add(item);
                    }
                }
                else if (type == "POWER_UPS" && showPowerUps)
                {
                    if (boosters != null && boosters.Length > 0)
                    {
                        // All booster counts are summed into one power-up icon. For example,
                        // counts 2 and 1 give 3, so the plural X_POWER_UPS text and a label of 3
                        // are used.
                        int boosterCount = 0;
                        foreach (var booster in boosters)
                        {
                            boosterCount += booster.count;
                        }

                        if (boosterCount > 0)
                        {
                            if (boosterCount > 1)
                            {
                                description = AppendDescription(
                                string.Format(I2.Loc.LocalizationManager.GetTermTranslation("PACKS/X_POWER_UPS"), boosterCount),
                                    description);
                            }
                            else
                            {
                                description = AppendDescription(
                                string.Format(I2.Loc.LocalizationManager.GetTermTranslation("PACKS/X_POWER_UP"), boosterCount),
                                    description);
                            }

                            var item = GameObject.Instantiate(iconPrefab).GetComponent<StoreOfferIcon>();
                            item.Init(powerupsSprite, boosterCount, StoreOfferIcon.LabelColor.Black);
                            icons.Add(item);
                        }
                    }
                }
                else if (type == "COINS")
                {
                    // The singular text is used only for exactly 1 coin; zero or negative counts
                    // add nothing.
                    int coinCount = packData.hardCoinCount;
                    if (coinCount > 0)
                    {
                        if (coinCount > 1)
                        {
                            description = AppendDescription(
                            string.Format(I2.Loc.LocalizationManager.GetTermTranslation("CURRENCY/X_COINS"), coinCount),
                                description);
                        }
                        else
                        {
                            description = AppendDescription(
                            string.Format(I2.Loc.LocalizationManager.GetTermTranslation("CURRENCY/X_COIN"), coinCount),
                                description);
                        }

                        var item = GameObject.Instantiate(iconPrefab).GetComponent<StoreOfferIcon>();
                        item.Init(coinsSprite, coinCount, StoreOfferIcon.LabelColor.Brown);
                        icons.Add(item);
                    }
                }
            }
        }

        int iconCount = icons.Count;
        Color plusColor = new Color(0.2666667f, 0.007843138f, 0.5019608f);
        if (iconCount > 0)
        {
            float colSpacing = 0.4f;
            // Calculate total size
            float totalWidth = 0f;
            for (int i = 0; i < iconCount; ++i)
            {
                totalWidth += icons[i].size.x * scale;
            }

            // Gaps fall only between icons, so n icons add n-1 spacings.
            totalWidth += colSpacing * (iconCount - 1);

            // Starting at minus half the width centres the row. For example, two icons 1 unit wide
            // at scale 1.25 give a width of 1.25+1.25+0.4=2.9, so cx starts at -1.45 and the icon
            // centres land at -0.825 and 0.825.
            float cx = -totalWidth * 0.5f;

            for (int i = 0; i < iconCount; ++i)
            {
                // Create Plus
                if (i > 0 && showPlusIcon)
                {
                    var plusObject = GameObject.Instantiate(iconPlusPrefab);
                    plusObject.transform.SetParent(parent, false);
                    plusObject.transform.localPosition = new Vector3(cx + colSpacing * 0.5f, 0.3f, -0.1f) + position;
                    plusObject.transform.localScale = new Vector3(scale, scale, scale);
                    plusObject.GetComponent<TMPro.TextMeshPro>().color = plusColor;
                }

                if (i > 0) cx += colSpacing;

                // Create Icons
                var icon = icons[i];
                var size = icon.size * scale;
                // The parent is set before localPosition so the position is read in the parent's
                // space.
                icon.transform.parent = parent;
                icon.transform.localPosition = new Vector3(cx + size.x * 0.5f, 0f, -0.1f) + position;

                icon.SetIconScale(scale);
                
                // cx advances past the icon's scaled width, so the next gap begins at its right
                // edge.
                cx += size.x;
            }
        }
    }

    /// <summary>
    /// Creates one icon per booster with a positive count, using the sprite looked up by its type.
    /// It lays them out with the same centred-row rule as the major icons but without plus signs,
    /// and shrinks each count label to 0.75.
    /// </summary>
    private void InitBoosterIcons(StoreOfferPack packData, Transform parent, Vector3 position, float scale)
    {
        var boosters = packData.boosters;
        List<StoreOfferIcon> icons = new List<StoreOfferIcon>();

        if (boosters != null && boosters.Length > 0)
        {
            foreach (var booster in boosters)
            {
                if (booster.count > 0)
                {
                    var item = GameObject.Instantiate(iconPrefab).GetComponent<StoreOfferIcon>();
                    item.Init(BoosterSpriteItem.GetSprite(boosterSprites, booster.type), booster.count, StoreOfferIcon.LabelColor.Black);
                    icons.Add(item);
                }
            }
        }

        int iconCount = icons.Count;
        if (iconCount > 0)
        {
            float colSpacing = 0.4f;
            // Calculate total size
            float totalWidth = 0f;
            for (int i = 0; i < iconCount; ++i)
            {
                totalWidth += icons[i].size.x * scale;
            }

            totalWidth += colSpacing * (iconCount - 1);

            float cx = -totalWidth * 0.5f;

            for (int i = 0; i < iconCount; ++i)
            {
                if (i > 0) cx += colSpacing;

                // Create Icons
                var icon = icons[i];
                var size = icon.size * scale;
                icon.transform.parent = parent;
                icon.transform.localPosition = new Vector3(cx + size.x * 0.5f, 0f, -0.1f) + position;

                icon.SetIconScale(scale);
                icon.SetLabelScale(0.75f);

                cx += size.x;
            }
        }
    }

    /// <summary>
    /// Joins phrases with ", ". For example, an empty description plus "No Ads" gives "No Ads", and
    /// adding "5 Coins" then gives "No Ads, 5 Coins". An empty or null name leaves the description
    /// unchanged, and a null description is treated as empty.
    /// </summary>
    private string AppendDescription(string name, string desc)
    {
        if (string.IsNullOrEmpty(name))
        {
            return desc;
        }

        if (string.IsNullOrEmpty(desc))
        {
            desc = string.Empty;
        }
        else
        {
            desc += ", ";
        }

        desc += name;

        return desc;
    }

    /// <summary>
    /// Puts the discounted store price on the button, or "N/A" when the store has no item for
    /// iapKeyForDiscount. It then redraws the strike line over the original price. OnBillerReady
    /// calls it again once billing is ready.
    /// </summary>
    private void UpdatePrices()
    {
        var item = Unibiller.GetPurchasableItemById(offerPackData.iapKeyForDiscount);
        if(item != null)
        {
            purchaseButton.SetPrice(item);
        }
        else
        {
            purchaseButton.text = "N/A";
        }

        // The old line object is destroyed first so repeated calls do not stack several lines.
        if (oldPriceOverLine != null)
        {
            GameObject.Destroy(oldPriceOverLine.vectorObject);
            oldPriceOverLine = null;
        }

        bool isLineActive = false;
        var iapKeyOriginalPrice = offerPackData.iapKey;
        if (!string.IsNullOrEmpty(iapKeyOriginalPrice))
        {
            var originalItem = Unibiller.GetPurchasableItemById(iapKeyOriginalPrice);
            if (originalItem != null)
            {
                var originalPriceStr = originalItem.localizedPriceString;
                if (!string.IsNullOrEmpty(originalPriceStr))
                {
                    Ixtefen.Utils.SetPriceString(originalItem, oldPriceLabel);

                    float w = Ixtefen.Utils.GetTextWidth(oldPriceLabel, true);
                    Debug.Log("lineWidth:" + w + " label: " + oldPriceLabel + " -- text: " + oldPriceLabel.text);

                    var pos = oldPriceLabel.transform.localPosition;
                    var points = new Vector3[2];
                    // The line spans 1.2 times the text width, centred on the label, and sits 0.01
                    // nearer on z so it draws over the text.
                    points[0] = new Vector3(pos.x - w * 0.6f, pos.y, pos.z - 0.01f);
                    points[1] = new Vector3(pos.x + w * 0.6f, pos.y, pos.z - 0.01f);

                    // Line thickness scales with screen width; a screen 1080 pixels wide gives
                    // 5.4.
                    oldPriceOverLine = new Vectrosity.VectorLine("Old Price Line", points, oldPriceLineMat, Screen.width / 200f, Vectrosity.LineType.Continuous, Vectrosity.Joins.Weld);
                    oldPriceOverLine.layer = gameObject.layer;
                    oldPriceOverLine.sortingOrder = oldPriceLabel.sortingOrder;
                    oldPriceOverLine.sortingLayerID = oldPriceLabel.sortingLayerID;
                    oldPriceOverLine.Draw3D();
                    // The line object is moved under the old-price container with an identity
                    // local transform, so the points keep the label's local coordinates.
                    oldPriceOverLine.vectorObject.transform.parent = oldPriceContainer;
                    oldPriceOverLine.vectorObject.transform.localPosition = Vector3.zero;
                    oldPriceOverLine.vectorObject.transform.localScale = Vector3.one;

                    isLineActive = true;
                }
            }
        }

        // The container is hidden when there is no original price key, no store item or no price
        // text.
        if (!isLineActive)
        {
            oldPriceContainer.gameObject.SetActive(false);
        }
    }
    #endregion

    #region SpecialOfferData
    /// <summary>
    /// A second call while the timer is running is ignored, so the first end time stays.
    /// UpdateTimer runs at once so the label is filled before the coroutine's first wait ends.
    /// </summary>
    private void StartTimer(long endTime)
    {
        if (isTimerRunning)
        {
            return;
        }

        isTimerRunning = true;
        _endTime = endTime;

        timerLabel.gameObject.SetActive(true);

        // Started by name so StopTimer can stop it by the same string.
        StartCoroutine("CheckTimer");
        UpdateTimer();
    }

    /// <summary>
    /// UpdateTimer passes false so the label stays visible, showing zero, once time runs out.
    /// </summary>
    private void StopTimer(bool hideTimer)
    {
        if (!isTimerRunning)
        {
            return;
        }

        isTimerRunning = false;
        StopCoroutine("CheckTimer");

        if (hideTimer)
        {
            timerLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes the label every 0.1 seconds until StopTimer stops it.
    /// </summary>
    private IEnumerator CheckTimer()
    {
        while (true)
        {
            UpdateTimer();
            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
        }
    }

    /// <summary>
    /// Clamps past end times to 0 and chooses a format. More than one day shows days only; one day
    /// or any hours show hours, minutes and seconds; less shows minutes and seconds. Each field is
    /// padded by D2, so 5 becomes "05". When zero is reached, the timer stops.
    /// </summary>
    private void UpdateTimer()
    {
        long remainingTime = _endTime - Ixtefen.Utils.GetGMTInSeconds();
        if (remainingTime < 0)
        {
            remainingTime = 0;
        }

        int day, hour, min;
        Ixtefen.Utils.GetTimeWithDay(remainingTime, out day, out hour, out min);

        if (day > 1)
        {
            timerLabel.text = string.Format(txtTimerXDays, day);
        }
        else if (day == 1 || hour > 0)
        {
            int second;
            Ixtefen.Utils.GetTime(remainingTime, out hour, out min, out second);

            timerLabel.text = string.Format(txtTimerXHours, hour.ToString("D2"), min.ToString("D2"), second.ToString("D2"));
        }
        else
        {
            int second;
            Ixtefen.Utils.GetTime(remainingTime, out hour, out min, out second);

            timerLabel.text = string.Format(txtTimerXMinutes, min.ToString("D2"), second.ToString("D2"));
        }

        if (remainingTime == 0)
        {
            StopTimer(false);
        }
    }
    #endregion

    #region Button Events
    /// <summary>
    /// Enables or disables both buttons together.
    /// </summary>
    public override void OnButtonStatusChanged(bool enabled)
    {
        skipButton.isActive = purchaseButton.isActive = enabled;
    }

    /// <summary>
    /// Dispatches by button name; names other than Purchase and Skip are ignored.
    /// </summary>
    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;
        if (buttonName == "Purchase")
        {
            // False means the request was never sent, so the error popup and the PurchaseNotReady
            // event follow straight away.
            bool success = PurchasePack();
            if(!success)
            {
                ShowErrorPopup();
                LogEvent("PurchaseNotReady");
            }
        }
        else if (buttonName == "Skip")
        {
            ClosePopup();
        }
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    /// <summary>
    /// The empty override means the back button does nothing for this popup, since the base handler
    /// is not called.
    /// </summary>
    public override void OnPhysicalBackButtonPressed()
    {
    }
    #endregion

    #region Purchase
    /// <summary>
    /// Sends the purchase request only if no purchase is Done, the pack has a discount key and the
    /// manager can make purchases. True means the request was sent; the outcome arrives later
    /// through the validation events. A Fail state does not block a retry.
    /// </summary>
    private bool PurchasePack()
    {
        var gsManager = GSManager.Instance;

        bool success = false;
        if (purchaseStatus != PurchaseStatus.Done && offerPackData != null && !string.IsNullOrEmpty(offerPackData.iapKeyForDiscount) && gsManager.CanMakeIAP())
        {
            success = true;
            purchaseStatus = PurchaseStatus.Trying;
            gsManager.MakeIAP(offerPackData.iapKeyForDiscount);
            LogEvent("TryingToPurchase");
        }

        return success;
    }

    /// <summary>
    /// Receipts arriving outside a Trying purchase are ignored.
    /// </summary>
    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        if (purchaseStatus == PurchaseStatus.Trying)
        {
            purchaseReceipt = purchase.receipt;
        }
    }

    /// <summary>
    /// The handler acts only on the receipt this popup recorded. Clearing it afterwards makes any
    /// repeat event for the same receipt a no-op, and Done blocks further purchases.
    /// </summary>
    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        if (purchaseStatus == PurchaseStatus.Trying && offerPackData != null && purchaseReceipt != null && purchase.receipt == purchaseReceipt)
        {
            purchaseStatus = PurchaseStatus.Done;
            PurchaseCompleted(true);
            purchaseReceipt = null;
            LogEvent("PurchaseComplete");
        }
    }

    /// <summary>
    /// Fail leaves PurchasePack open to another attempt.
    /// </summary>
    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (purchaseStatus == PurchaseStatus.Trying && offerPackData != null && purchaseReceipt != null && purchase.receipt == purchaseReceipt)
        {
            purchaseStatus = PurchaseStatus.Fail;
            PurchaseCompleted(false);
            purchaseReceipt = null;
            LogEvent("PurchaseFail");
        }
    }

    private void OnBillerReady(UnibillState state)
    {
        UpdatePrices();
    }

    /// <summary>
    /// Shows a result popup listing the pack's translated name with an Ok or Failed badge.
    /// </summary>
    private void PurchaseCompleted(bool successfully)
    {
        var popup = PopupManager.CreateItemBuyInfoPopup();
        var content = (ItemBuyInfoPopupContent)popup.content;

        content.AddItem(
            I2.Loc.LocalizationManager.GetTermTranslation(offerPackData.name), 
            purchaseSprite,
            new IconBadgeSettings(successfully ? IconBadgeType.Ok : IconBadgeType.Failed),
            successfully);

        popup.Show();
    }

    private void ShowErrorPopup()
    {
        var popup = PopupManager.CreateError();
        popup.Show();
    }
    #endregion

    #region Popup Open & Close
    public void ClosePopup()
    {
        popup.Close();
    }
    #endregion

    #region Supports
    /// <summary>
    /// Event names take the form "Purchase:&lt;translated pack name&gt;:&lt;event&gt;", for example
    /// "Purchase:&lt;name&gt;:Open".
    /// </summary>
    private void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Purchase:" + I2.Loc.LocalizationManager.GetTermTranslation(offerPackData.name) + ":" + eventName);
    }
    #endregion

    #region Unity MonoBehaviour
    /// <summary>
    /// Handlers are attached while enabled; each subscription here is matched by a removal in
    /// UnsubscribeEvent.
    /// </summary>
    void OnEnable()
    {
        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
        Unibiller.onBillerReady += OnBillerReady;
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    /// <summary>
    /// OnDisable and OnDestroy can both unsubscribe, and removing a handler that is not attached
    /// leaves a C# event unchanged.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
        Unibiller.onBillerReady -= OnBillerReady;
    }
    #endregion
}
