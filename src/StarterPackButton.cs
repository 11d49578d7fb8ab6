/*
 * Drives the store button showing either the coin starter pack or the timed starter pack. Init
 * swaps sprites, button name, discount tag and title, and starts a countdown only for the timed
 * pack. The countdown is a coroutine polling the OfferManager's StarterPackTimer ten times a
 * second and writing the remaining time to a label; while it runs, the button listens for starter
 * pack status changes and restarts or stops itself. Update rocks the price tag around its starting
 * angle each frame.
 */
using System.Collections;
using Ixtefen;
using TMPro;
using UnityEngine;

public class StarterPackButton : MonoBehaviour {
    private OfferManager offerManager;

    StarterPackTimer timer;

    float animTime;
    /// <summary>
    /// The tag's initial z rotation, captured in Awake, which the wobble oscillates around.
    /// </summary>
    float priceTagAngle;
    /// <summary>
    /// Guards StartTimer and StopTimer so the coroutine and status subscription exist at most once.
    /// </summary>
    bool isTimerRunning;
    OfferManager.PackType _packType;

    [Header("Linked Objects")]
    public Button button;    
    public SpriteRenderer imageRenderer;
    public SpriteRenderer imageBgRenderer;
    public TextMeshPro timerLabel;
    public TextMeshPro titleLabel;
    public Transform priceTag;
    public TextMeshPro priceTagLabel;

    [Header("Sprites")]    
    public Sprite coinPackSprite;
    public Sprite starterPackSprite;
    public Sprite coinPackBgSprite;
    public Sprite starterPackBgSprite;

    public bool isActive {
        get {
            return button.isActive;
        }
        set {
            button.isActive = value;
        }
    }

    public OfferManager.PackType packType {
        get {
            return _packType;
        }
    }

    void Awake() {
        offerManager = OfferManager.Instance;
        priceTagAngle = priceTag.rotation.eulerAngles.z;
        timerLabel.gameObject.SetActive(false);
    }

    public void Init(OfferManager.PackType type)
    {
        // _packType starts as None, so the first Init with either pack type proceeds; repeating
        // the same type does nothing.
        if (_packType == type) {
            return;
        }

        _packType = type;

        if (type == OfferManager.PackType.CoinStaterPack) {
            imageRenderer.sprite = coinPackSprite;
            imageBgRenderer.sprite = coinPackBgSprite;
            button.buttonName = "CoinStarterPack";
            SetPriceTag(offerManager.coinStarterPackDiscountPercent);
            // The coin pack has no countdown, so any running one is stopped.
            StopTimer();
        }
        else {
            imageRenderer.sprite = starterPackSprite;
            imageBgRenderer.sprite = starterPackBgSprite;
            button.buttonName = "StarterPack";
            SetPriceTag(offerManager.currentStarterPackDiscountPercent);
            StartTimer();
        }

        UpdateLabels();
    }

    void UpdateLabels() {
        if (_packType == OfferManager.PackType.CoinStaterPack) {
            titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(DataManager.Instance.coinStarterPackSettings.buttonTitle);
        }
        else {
            titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(DataManager.Instance.starterPackSettings.buttonTitle);
        }
    }

    void SetPriceTag(float percent) {        
        if (percent > 0) {
            priceTag.gameObject.SetActive(true);
            // The localized term is formatted with the percent, for example 30.
            priceTagLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STARTERPACK/BUTTON_X_PERCENT_DISCOUNT"), percent);
        }
        else if (percent == 0) {
            priceTag.gameObject.SetActive(true);
            priceTagLabel.text = "%";
        }
        else {
            priceTag.gameObject.SetActive(false);
        }
    }

    void Update() {
        animTime += Time.deltaTime;
        // Swings 4 degrees either side with sin(2t), a period of about 3.14 seconds.
        priceTag.rotation = Quaternion.Euler(0, 0, priceTagAngle + Mathf.Sin(animTime * 2) * 4);
    }

    IEnumerator CheckTimer() {
        while (true) {
            if (timer != null) {
                int hour;
                int min;
                int sec;

                timer.GetTime(out hour, out min, out sec);
                SetTimerLabel(hour, min, sec);

                // StopTimer hides the label and stops this coroutine.
                if (timer.isTimeUp) {
                    StopTimer();
                }
            }

            yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(.1f));
        }
    }

    #region Timer

    void StartTimer() {
        // Returns early when already running, or when OfferManager holds no timer, leaving the
        // label hidden.
        if (isTimerRunning) {
            return;
        }

        timer = offerManager.starterPackTimer;

        if (timer == null) {
            return;
        }
            
        isTimerRunning = true;
        // Started by name because only the string overload of StopCoroutine, used in StopTimer,
        // stops coroutines started that way.
        StartCoroutine("CheckTimer");
        timerLabel.gameObject.SetActive(true);

        // Subscribed only while counting down, so status changes are only heard during a
        // countdown.
        EventManager.OnStarterPackStatusChanged += OnStarterPackChanged;
    }

    void StopTimer() {
        if (!isTimerRunning) {
            return;
        }

        timer = null;
        isTimerRunning = false;
        
        StopCoroutine("CheckTimer");
        timerLabel.gameObject.SetActive(false);

        EventManager.OnStarterPackStatusChanged -= OnStarterPackChanged;
    }

    void SetTimerLabel(int hour, int min, int sec) {
        // 5 min 7 s gives "05:07"; with 1 h 2 min 3 s it becomes "01:02:03".
        string timeString = min.ToString("D2") + ":" + sec.ToString("D2");

        if (hour > 0) {
            timeString = hour.ToString("D2") + ":" + timeString;
        }

        timerLabel.text = timeString;         
    }

    #endregion
    
    void OnStarterPackChanged() {
        // Restarting picks up whichever timer instance OfferManager now holds.
        StopTimer();

        if (offerManager.isStarterPackActive) {
            StartTimer();
        }
    }

    #region Events

    void OnLanguageChanged() {
        UpdateLabels();
    }

    void OnEnable() {
        EventManager.OnLanguageChanged += OnLanguageChanged;

        // OnDisable stopped the timed pack's countdown, and Init with the same type does not
        // start it again.
        if (_packType == OfferManager.PackType.StarterPack) {
            StartTimer();
        }
    }

    void OnDisable() {
        // Disabling removes the language subscription and also stops the countdown and its status
        // subscription.
        UnsubscribeEvent();

        StopTimer();
    }

    void OnDestroy() {
        UnsubscribeEvent();

        StopTimer();
    }

    void UnsubscribeEvent() {
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    #endregion
}
