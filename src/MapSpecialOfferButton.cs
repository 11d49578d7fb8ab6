/*
 * Shows one timed store offer on the map. Init looks up the offer pack for a title and discount,
 * picks the offer's sprite (falling back to "Default"), then starts or hides a countdown. Update
 * swings the discount tag ±4 degrees around the angle it had in Awake, with one full swing every π
 * seconds since it uses sin(2t). While the timer runs, the CheckTimer coroutine refreshes the
 * countdown every 0.1 s of unscaled time until the end time passes. Language changes re-read the
 * localized formats, and an "OfferPack" button release is forwarded to the map menu.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class MapSpecialOfferButton : MonoBehaviour
{
    private MapMenu _mapMenu;
    private string _offerId;
    /// <summary>
    /// True between StartTimer and StopTimer; both check it, so each acts only once per run.
    /// </summary>
    private bool isTimerRunning;
    /// <summary>
    /// Absolute end time in seconds, compared with GetGMTInSeconds each tick.
    /// </summary>
    private long _endTime;
    private string txtTitle;
    private float animTime;
    /// <summary>
    /// Baseline z angle read in Awake. The swing is added to this value rather than to the current
    /// rotation, so the tag never drifts.
    /// </summary>
    private float priceTagAngle;
    /// <summary>
    /// This and the next three fields are localized format strings with a {0} slot, filled by
    /// UpdateLabels; they stay null until it runs.
    /// </summary>
    private string txtXDays;
    private string txtXHours;
    private string txtXMinutes;
    private string txtXMinute;

    [Header("Linked Objects")]
    public Button button;
    public Transform priceTag;
    public TextMeshPro priceTagLabel;
    public TextMeshPro labelTitle;
    public TextMeshPro labelTimer;
    public SpriteRenderer imageRenderer;

    [Header("Sprites")]
    public System.Collections.Generic.List<SpriteListItem> imageSprites;

    public string offerId
    {
        get { return _offerId; }
    }

    public bool isActive
    {
        get
        {
            return button.isActive;
        }
        set
        {
            button.isActive = value;
        }
    }

    void Awake()
    {
        priceTagAngle = priceTag.rotation.eulerAngles.z;
    }

    public void Init(SpecialOfferData specialOffer, MapMenu mapMenu)
    {
        _offerId = specialOffer.id;
        _mapMenu = mapMenu;

        StoreOfferManager storeOfferManager = DataManager.Instance.storeOfferManager;
        StoreOfferPack offerPack = storeOfferManager.GetOfferPack(_offerId);

        // When no pack is found, the title and price tag keep whatever they already had.
        if (offerPack != null)
        {
            txtTitle = offerPack.buttonTitle;
            SetPriceTag(offerPack.discountPercentage);
        }

        Sprite sprite = SpriteListItem.GetSprite(imageSprites, specialOffer.id);
        if (sprite == null)
        {
            sprite = SpriteListItem.GetSprite(imageSprites, "Default");
        }

        // If "Default" is missing too, the sprite is null and the renderer shows nothing.
        imageRenderer.sprite = sprite;

        // Must run before StartTimer, because UpdateTimer passes the txtX format strings to
        // string.Format, which throws on a null format.
        UpdateLabels();

        if (specialOffer.status == SpecialOfferData.SpecialOfferStatus.Running)
        {
            StartTimer(specialOffer.endTime);
        }
        else
        {
            StopTimer();
        }
    }

    void Update()
    {
        animTime += Time.deltaTime;
        // For example, a base angle of 10 makes the tag move between 6 and 14 degrees.
        priceTag.rotation = Quaternion.Euler(0, 0, priceTagAngle + Mathf.Sin(animTime * 2) * 4);
    }

    void UpdateLabels()
    {
        txtXDays = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/X_DAYS");
        txtXHours = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/X_HOURS");
        txtXMinutes = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/X_MINUTES");
        txtXMinute = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/X_MINUTE");

        labelTitle.text = !string.IsNullOrEmpty(txtTitle) ? I2.Loc.LocalizationManager.GetTermTranslation(txtTitle) : null;
    }

    /// <summary>
    /// The size grows with the local scale; with a scale of 0.5 it returns (0.665, 0.73).
    /// </summary>
    public Vector2 GetSize()
    {
        Vector3 scale = transform.localScale;
        return new Vector2(1.33f * scale.x, 1.46f * scale.y);
    }

    private void SetPriceTag(float percent)
    {
        // For example, 30 fills the localized discount format with 30. Exactly 0 shows a bare "%",
        // and a negative value hides the tag.
        if (percent > 0)
        {
            priceTag.gameObject.SetActive(true);
            priceTagLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("PACKS/BUTTON_X_PERCENT_DISCOUNT"), percent);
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

    public void StartTimer(long endTime)
    {
        // A second call while the timer runs is ignored, so a new end time is not picked up until
        // StopTimer has run.
        if (isTimerRunning)
        {
            return;
        }

        isTimerRunning = true;
        _endTime = endTime;
        labelTimer.gameObject.SetActive(true);

        // Started by name so that StopTimer can stop it with StopCoroutine("CheckTimer").
        StartCoroutine("CheckTimer");
        UpdateTimer();
    }

    void StopTimer(bool hideTimer = true)
    {
        if (!isTimerRunning)
        {
            return;
        }

        isTimerRunning = false;
        StopCoroutine("CheckTimer");

        if (hideTimer)
        {
            labelTimer.gameObject.SetActive(false);
        }
    }

    IEnumerator CheckTimer()
    {
        while (true)
        {
            UpdateTimer();
            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
        }
    }

    void UpdateTimer()
    {
        // Seconds left, clamped to 0 so that an offer already past its end shows zero rather than
        // a negative count.
        long totalSecond = _endTime - Ixtefen.Utils.GetGMTInSeconds();

        if (totalSecond < 0)
        {
            totalSecond = 0;
        }

        int days, hours, minutes;
        Ixtefen.Utils.GetTimeWithDay(totalSecond, out days, out hours, out minutes);

        // With 3 days the label shows the days format. Exactly 1 day shows 24 hours whatever the
        // hours are. With 0 days, 5 h and 40 min it rounds up to 6 hours, while 5 h 20 min shows
        // 5. Anything under an hour shows minutes.
        if (days > 1)
        {
            SetTimerLabelAsDays(days);
        }
        else if (days == 1 || hours >= 1)
        {
            SetTimerLabelAsHours((days == 1) ? 24 : minutes >= 30 ? (hours + 1) : hours);
        }
        else
        {
            SetTimerLabelAsMinutes(minutes);
        }

        // At zero the time is up: the timer stops, StopTimer's default hides the label, and the
        // map hears that the offer ended.
        if (totalSecond == 0)
        {
            TimeIsUp();
        }
    }

    void TimeIsUp()
    {
        StopTimer();

        if (_mapMenu != null)
        {
            _mapMenu.OnSpecialOfferExpired(_offerId);
        }
    }

    void SetTimerLabelAsDays(int days)
    {
        labelTimer.text = string.Format(txtXDays, days);
    }

    void SetTimerLabelAsHours(int hours)
    {
        labelTimer.text = string.Format(txtXHours, hours);
    }

    void SetTimerLabelAsMinutes(int minutes)
    {
        // Only counts above 1 use the plural format, so both 1 and 0 use the singular one.
        labelTimer.text = string.Format((minutes > 1) ? txtXMinutes : txtXMinute, minutes);
    }

    void SetTimerLabelVisible(bool visible)
    {
        labelTimer.gameObject.SetActive(visible);
    }

    #region Event Manager

    void OnLanguageChanged()
    {
        UpdateLabels();
    }

    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;

        switch (buttonName)
        {
            case "OfferPack":
                _mapMenu.OnStoreOfferButtonUp(_offerId);
                break;
        }
    }

    #endregion

    #region Handle Life cycle

    void OnEnable()
    {
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    void OnDisable()
    {
        // Because the timer stops here, re-enabling does not resume the countdown; StartTimer has
        // to be called again.
        UnsubscribeEvent();
        StopTimer();
    }

    void OnDestroy()
    {
        // Removing a handler that OnDisable already removed is a no-op, so the repeat is harmless.
        UnsubscribeEvent();
        StopTimer();
    }

    private void UnsubscribeEvent()
    {
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    #endregion
}
