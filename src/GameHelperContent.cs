/*
 * Drives a popup that offers one in-game item for hard coins, at a special price or for free, and
 * closes once the purchase goes through or the player dismisses it. A subclass calls Init to pick
 * the cost, fill the labels and set up the skip button. Pressing Purchase runs PurchaseItem, which
 * either asks GSManager to buy with hard coins and waits for its callbacks, grants a free item at
 * once, or opens the coin store when the balance is short. While the store is open,
 * isWaitingCoinPurchase, coinBuyPopup and coinBuyInfoPopup hold the pending state, and
 * ClearPurchaseStatus resets all three after every outcome. The forceUserToPurchase setting
 * chooses between a delayed skip button, a countdown that dismisses at zero, and dismissing by
 * tapping outside the buttons.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using TMPro;

public class GameHelperContent : PopupContent {

	/// <summary>
	/// Selects which cost Init reads from the item settings: Standard uses cost, Special uses
	/// specialCost, and Free uses none and shows a zero price.
	/// </summary>
	public enum GameHelperOfferTypes {
		Standard,
		Special,
		Free
	}

	/// <summary>
	/// Result of PurchaseItem; only NotEnoughCoin makes the purchase button open the coin store,
	/// while Purchased and WaitingForServer are what let OnCoinPurchaseCompleted keep the store's
	/// info popup.
	/// </summary>
	private enum PurchaseStatus {
		Purchased,
		WaitingForServer,
		NotEnoughCoin,
		Error
	}

    [System.NonSerialized]
    public GameController gameController;

    protected DataManager dataManager;
	private GSManager gsManager;

	protected InGameItem inGameItem;

	/// <summary>
	/// Null for Free offers, so every read of it sits behind an offerType check.
	/// </summary>
	protected InGameItemCost inGameItemCost;
    protected GameHelperOfferTypes offerType;
	/// <summary>
	/// Kept from Init because the skip button only gets its text when its delayed appearance runs.
	/// </summary>
	private string textOnSkipButton;

	protected string itemKey;

	/// <summary>
	/// True from the moment the coin store opens until ClearPurchaseStatus; it makes the purchase
	/// callbacks hand the outcome to the store popup instead of closing this popup or showing an
	/// error.
	/// </summary>
	private bool isWaitingCoinPurchase = false;

	private StoreContent coinBuyPopup;

	/// <summary>
	/// Set only when a coin top-up led to a purchase attempt; the callbacks chain from it, either
	/// closing this popup when it closes or passing this popup to it with SetNextPopup.
	/// </summary>
	private Popup coinBuyInfoPopup;

	[Header("Linked Objects")]
	public TextMeshPro titleLabel;
	public TargetPercentShowcase percentShowcase;
	public PurchaseButton purchaseButton;
	public StandardButton skipButton;
	public TextMeshPro skipLabel;
	public Transform countDownContainer;
	public TextMeshPro countDownLabel1;
	public TextMeshPro countDownLabel2;

	[Header("Sounds")]
	public AudioClip beepSound;

	private Holoville.HOTween.Tweener skipButtonShowTweener;

	/// <summary>
	/// Seconds the countdown starts from when forceUserToPurchase is Timer.
	/// </summary>
	private const int COUNTDOWN_TIME = 5;

	/// <summary>
	/// Remaining seconds; it survives StopTimer, so ResumeTimer continues from the same value.
	/// </summary>
	private int countDownSeconds;

    /// <summary>
    /// Blocks handling of further touches until the finger lifts.
    /// </summary>
    private bool touchDown = false;

    /// <summary>
    /// Stops a press on a popup button from also counting as a tap that dismisses.
    /// </summary>
    private bool buttonDown = false;

    /// <summary>
    /// Set by SetInteractions during a purchase; while false, OnButtonStatusChanged cannot
    /// re-enable the buttons and taps don't dismiss.
    /// </summary>
    private bool interactionEnabled = true;

    /// <summary>
    /// StartTimer copies its x and z and replaces only y, so repeated restarts always put the
    /// button on the same spot.
    /// </summary>
    private Vector3 defaultPurchaseBtnPos = Vector3.zero;

	protected virtual void Awake() {
        dataManager = DataManager.Instance;
		gsManager = GSManager.Instance;
	}

	/// <summary>
	/// Must be called by a subclass before the popup is shown; it reads item data through
	/// dataManager, so Awake must already have run.
	/// </summary>
	protected void Init(GameController gameCtrl,
	                    string title,
	                    string purchaseButtonText,
	                    string skipButtonText,
	                    string inGameItemKey,
	                    GameHelperOfferTypes itemOfferType,
	                    bool showTargetPercentBar = true) {
        gameController = gameCtrl;
		// Set game items 
		itemKey = inGameItemKey;
		offerType = itemOfferType;
		textOnSkipButton = skipButtonText;

		inGameItem = dataManager.GetInGameItem(inGameItemKey);
		// For example, a Special offer shows and charges settings.specialCost instead of
		// settings.cost.
		if (itemOfferType == GameHelperOfferTypes.Standard)
		{
			inGameItemCost = inGameItem.settings.cost;
		}
		else if (itemOfferType == GameHelperOfferTypes.Special)
		{
			inGameItemCost = inGameItem.settings.specialCost;
		}
		else
		{
			inGameItemCost = null;
		}

		if (inGameItem == null)
		{
			Debug.LogError("In Game Item has not set!");
		}

		// Set title
		titleLabel.text = title;

		// Set target percent
		if (percentShowcase != null) {
			if (showTargetPercentBar) {
                // In Movement mode the bar shows shape progress against the target; in other modes
                // it shows the remaining hit points.
                if(gameCtrl.gameMode == GameMode.Standard) {
					percentShowcase.InitBambooBar(gameCtrl.shapePercent, gameCtrl.targetPercent);
                } else {
                    percentShowcase.InitHitPointBar(gameCtrl.leftPercent);
                }
			} else {
				percentShowcase.gameObject.SetActive(false);
			}
		}

		// Purchase button text & price	
		if (itemOfferType == GameHelperOfferTypes.Free) {
			// A free offer shows a zero price and keeps the button's own text, because SetText is
			// only called for paid offers.
			purchaseButton.SetPrice(0);
        }
        else {
			purchaseButton.SetPrice(inGameItemCost);
			purchaseButton.SetText(purchaseButtonText);
		}
		purchaseButton.SetAttractionAnimation(true, itemOfferType == GameHelperOfferTypes.Free);
		// Captured after the price is set so the countdown can move the button down from this
		// base.
		defaultPurchaseBtnPos = purchaseButton.transform.localPosition;

		// Start showing skip button
		skipButton.gameObject.SetActive(false);
		// With BasicPurchase the skip button appears after skipButtonAppearTimeInSeconds, but
		// never on free offers; in other modes it stays hidden, and OnEnterScreen sets up the
		// countdown or the tap hint.
		if (dataManager.basicSettings.forceUserToPurchase == BasicGameSettings.ForcePurchaseType.BasicPurchase) {
            if(itemOfferType != GameHelperOfferTypes.Free) {
                ShowSkipButton(dataManager.basicSettings.skipButtonAppearTimeInSeconds);
            }			
		}

		// Forcing user to purchase
		skipLabel.gameObject.SetActive(false);
		countDownContainer.gameObject.SetActive(false);

        // Popup
		popup.backgroundAlpha = 0.6f;

		// Log event
		LogEvent("Open");
	}

   /// <summary>
   /// Shared exit for skip, back button, timeout and tap-outside; the subclass hook runs before the
   /// popup closes.
   /// </summary>
   private void Dismissed() {
		OnItemPurchaseDismissed();
       	popup.Close(true, true);
    }

	/// <summary>
	/// Locks or unlocks the buttons and remembers the choice, so outside status changes cannot undo
	/// it mid-purchase.
	/// </summary>
	protected void SetInteractions(bool enabled) {
        interactionEnabled = enabled;
		SetButtonsEnabled(enabled);
	}

	protected virtual void SetButtonsEnabled(bool enabled) {
        purchaseButton.isActive = enabled;
		skipButton.isActive = enabled;
	}

    protected void ClosePopup() {
        popup.Close(true, true);
    }

    /// <summary>
    /// Adds a short delay before closing, 0.3 seconds after a direct purchase.
    /// </summary>
    private IEnumerator ClosePopup(float delay) {
        yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
        ClosePopup();
    }

    private void OnPurchaseButtonPressed() {
		// The buttons stay locked until a callback unlocks them, and the countdown is stopped so
		// it cannot dismiss the popup while a server call or the coin store is pending.
		SetInteractions(false);

		if (dataManager.basicSettings.forceUserToPurchase == BasicGameSettings.ForcePurchaseType.Timer) {
			StopTimer();
		}

		// Only NotEnoughCoin is handled here; success, failure and error are reported through the
		// callbacks that PurchaseItem triggers.
		PurchaseStatus purchaseStatus = PurchaseItem();

		if (purchaseStatus == PurchaseStatus.NotEnoughCoin) {
			// Show not enough coin popup
			PurchaseViaCoinPopup();
		}

		LogEvent("Select");
    }

	/// <summary>
	/// Free offers succeed at once. Paid offers need hard coins and a balance of at least the cost:
	/// with a cost of 10, a balance of 12 sends the request and 9 returns NotEnoughCoin. The server
	/// call is chosen by item key; an unknown key or an unsent call reports Error through
	/// OnPurchaseError.
	/// </summary>
	private PurchaseStatus PurchaseItem() {
		if (offerType != GameHelperOfferTypes.Free) {
            if(inGameItemCost.coinType == CoinType.Hard) {
                if(inGameItemCost.cost <= dataManager.hardCoin) {
                    bool callSent = false;
                    if (itemKey == InGameItemKeys.GetSaveMeKey()) {
                        callSent = gsManager.BuySaveMeWithHardCoins(inGameItemCost.cost,
															        OnPurchaseSucceed,
															        OnPurchaseFailed);
                    } else if (itemKey == InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash)) {
                        callSent = gsManager.BuyExtraSlashWithHardCoins(inGameItemCost.cost,
															            OnPurchaseSucceed,
															            OnPurchaseFailed);
                    } else if (itemKey == InGameItemKeys.GetExtraSwordKey()) {
                        callSent = gsManager.BuySaveMeSwordWithHardCoins(inGameItemCost.cost,
															             OnPurchaseSucceed,
															             OnPurchaseFailed);
                    }

                    if (!callSent) {
                        OnPurchaseError();
                    }

                    return callSent ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
                }
                else {
					return PurchaseStatus.NotEnoughCoin;
                }
            }
            else {
				Debug.LogWarning("User trying purchase Game Helper via Soft Coin!");
				OnPurchaseError();
                return PurchaseStatus.Error;
            }
		}
		else {
			// Passes an empty result because the free path has no server response.
			OnPurchaseSucceed(new GSManager.HTResult());
			return PurchaseStatus.Purchased;
		}	
	}

	/// <summary>
	/// Opens the store on its coins tab; the outcome then comes back through the StoreContent
	/// events subscribed in OnEnable.
	/// </summary>
	private void PurchaseViaCoinPopup() {
		Popup coinPopup = PopupManager.CreateStorePopup (itemKey, StoreContent.TAB_COINS);
		coinBuyPopup = (StoreContent)coinPopup.content;
		coinPopup.Show(true, true);
		isWaitingCoinPurchase = true;
	}

	/// <summary>
	/// After a direct purchase this popup closes after a short delay. After a coin top-up the store
	/// popup is told about the success and, if an info popup exists, this popup closes when that
	/// info popup closes.
	/// </summary>
	private void OnPurchaseSucceed(GSManager.HTResult result) {
		OnItemSuccessfullyPurchased();

		if (!isWaitingCoinPurchase) {
            StartCoroutine(ClosePopup(0.3f));
		}
		else {
			// Coin buy popup will be automatically closed.
			if (coinBuyPopup != null) {
				if (coinBuyInfoPopup != null) {     // If no coin purchase did occur, information popup will be not exist.
					coinBuyInfoPopup.SetCloseCallBack(this.gameObject, "ClosePopup");				
                }                
                coinBuyPopup.ItemPurchaseSuccessfully();
            }            
		}

		ClearPurchaseStatus();

		// Event log
		if (offerType != GameHelperOfferTypes.Free) {
			EventManager.VGoodPurchased(itemKey, 1, inGameItemCost.coinType);
		}

		LogEvent("PurchaseComplete");
	}

	/// <summary>
	/// Unlocks the buttons so the player can try again; after a top-up, this popup is passed to the
	/// info popup instead of an error popup being shown.
	/// </summary>
	private void OnPurchaseFailed(GSManager.HTResult result) {
		SetInteractions(true);

		if (!isWaitingCoinPurchase) {
			ShowErrorPopup();
        } else {
			// Coin buy popup will be automatically closed.
            if (coinBuyPopup != null) {
				if (coinBuyInfoPopup != null) {		// If no coin purchase did occur, information popup will be not exist.
					coinBuyInfoPopup.SetNextPopup(popup, true);
				}
                coinBuyPopup.ItemPurchaseFailed();
            }
        }

		ClearPurchaseStatus();

		// Event log
		LogEvent("PurchaseFail");
	}

	/// <summary>
	/// Reached when no request was sent; recovery follows the same steps as OnPurchaseFailed.
	/// </summary>
	private void OnPurchaseError() {
		SetInteractions(true);

		if (!isWaitingCoinPurchase) {
			// Show error popup
			ShowErrorPopup();
		}
		else {
			// Coin buy popup will be automatically closed.
			if (coinBuyPopup) {
				coinBuyPopup.ItemPurchaseFailed();
			}

			if (coinBuyInfoPopup) {
				coinBuyInfoPopup.SetNextPopup(popup, true);
			}
		}		

		ClearPurchaseStatus();

		// Event log
		LogEvent("PurchaseError");
	}

	/// <summary>
	/// Runs after every outcome so the next press starts with no store state.
	/// </summary>
	private void ClearPurchaseStatus() {
		isWaitingCoinPurchase = false;
		coinBuyPopup = null;
		coinBuyInfoPopup = null;
	}

	/// <summary>
	/// Retries the item purchase once coins were bought; the info popup is kept only when an
	/// attempt is under way, so the result callbacks can chain from it.
	/// </summary>
	private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
		PurchaseStatus purchaseStatus = PurchaseItem();
		if (purchaseStatus == PurchaseStatus.Purchased || purchaseStatus == PurchaseStatus.WaitingForServer) {
			coinBuyInfoPopup = infoPopup;
		}
	}

	/// <summary>
	/// Unlocks the buttons and restarts the countdown from the seconds that were left when it
	/// stopped.
	/// </summary>
	private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
		SetInteractions(true);
		ResumeTimer();
	}

	private void OnCoinPurchaseCanceled(Popup coinPopup) {
		SetInteractions(true);
		ResumeTimer();
	}

	private void LogEvent(string eventName) {
		// For example, the Open event is logged as "Purchase:" + itemKey + ":Open".
		AnalyticsManager.LogEvent("Purchase:" + itemKey + ":" + eventName);
	}

    public override void OnButtonStatusChanged(bool enabled) {
        // Outside status changes apply only while no purchase holds the buttons locked.
        if (interactionEnabled) {
			SetButtonsEnabled(enabled);
		}
    }
    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();
		LogEvent("Close");
    }
    public override void OnPhysicalBackButtonPressed() {
        // The back button counts as a dismissal rather than a close, so OnItemPurchaseDismissed
        // runs.
        Dismissed();
    }

	/// <summary>
	/// Called when Game Helper, which was purchased by Hardcoin or Ad Video, is purchased successfuly.
	/// </summary>
	protected virtual void OnItemSuccessfullyPurchased() {}

	/// <summary>
	/// Called when Game Helper popup is dismissed.
	/// </summary>
	protected virtual void OnItemPurchaseDismissed() {}

	private void ShowErrorPopup() {
		Popup errorPopup = PopupManager.CreateError();
		errorPopup.Show(true, true);
	}

	/// <summary>
	/// Moves the countdown to y -1.6 and the purchase button to y -2.7 to make room, shows the
	/// starting number and starts the one-second loop; ResumeTimer calls it again with the
	/// remaining seconds.
	/// </summary>
	protected virtual void StartTimer(int seconds) {
		countDownSeconds = seconds;

		Vector3 countDownContainerPos = countDownContainer.transform.localPosition;
		countDownContainerPos.y = -1.6f;
		countDownContainer.transform.localPosition = countDownContainerPos;
		Vector3 purchaseBtnPos = defaultPurchaseBtnPos;
		purchaseBtnPos.y = -2.7f;
		purchaseButton.transform.localPosition = purchaseBtnPos;
		countDownContainer.gameObject.SetActive(true);

		UpdateCounterTime(seconds);
		// Started by name so StopTimer can stop it with StopCoroutine under the same name.
		StartCoroutine("CheckTimer");
	}

	private void StopTimer() {
		StopCoroutine("CheckTimer");
	}

	private void ResumeTimer() {
		// Only Timer mode runs a countdown, so other modes have nothing to resume.
		if (dataManager.basicSettings.forceUserToPurchase != BasicGameSettings.ForcePurchaseType.Timer) {
			return;
		}
		StartTimer(countDownSeconds);
	}

	/// <summary>
	/// Each pass waits one second and then starts itself again. Starting from 5 it shows 4, 3, 2, 1
	/// and 0, and on the pass after 0 it dismisses the popup, about six seconds in all.
	/// </summary>
	private IEnumerator CheckTimer() {
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(1f));
		if (countDownSeconds > 0) {
			countDownSeconds--;
			UpdateCounterTime(countDownSeconds);			
			StartCoroutine("CheckTimer");
		}
		else {
			TimeIsUp();
		}
	}

	private void UpdateCounterTime(int time) {
		string counterStr = time.ToString();
		// Both labels show the number. The second label is reset to full opacity and the first
		// label's scale, then grows to double size while fading out over 0.35 seconds, which gives
		// a pulse over the static first label with a beep on each tick.
		countDownLabel2.text = countDownLabel1.text = counterStr;
		countDownLabel2.color = new Color(1f, 1f, 1f, 1f);
		countDownLabel2.transform.localScale = countDownLabel1.transform.localScale;
		Holoville.HOTween.HOTween.To(countDownLabel2.transform, 0.35f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(2f, 2f, 2f))
																									     .Ease(Holoville.HOTween.EaseType.EaseOutSine));
		Holoville.HOTween.HOTween.To(countDownLabel2, 0.35f, new Holoville.HOTween.TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))
		                                                                                        .Ease(Holoville.HOTween.EaseType.EaseOutSine));
		gameController.soundManager.Play(beepSound, 1f);
	}

	private void TimeIsUp() {
		Dismissed();
	}

	public override void OnEnterScreen() {
		base.OnEnterScreen();

		// Timer mode starts the countdown; DontShowButton shows a localized skip hint and leaves
		// dismissal to tapping outside the buttons.
		if (dataManager.basicSettings.forceUserToPurchase == BasicGameSettings.ForcePurchaseType.Timer) {
			StartTimer(COUNTDOWN_TIME);
		}
		else if (dataManager.basicSettings.forceUserToPurchase == BasicGameSettings.ForcePurchaseType.DontShowButton) {
			skipLabel.gameObject.SetActive(true);
			skipLabel.text = LocalizationManager.GetTermTranslation("GAME_HELPER/SKIP");
		}
	}

	public override void OnWillExitScreen()
	{
		base.OnWillExitScreen();

		// Stop forcing user to purchase.
		if (dataManager.basicSettings.forceUserToPurchase == BasicGameSettings.ForcePurchaseType.DontShowButton) {
			skipLabel.gameObject.SetActive(false);
		}
		else if (dataManager.basicSettings.forceUserToPurchase == BasicGameSettings.ForcePurchaseType.Timer) {
			StopTimer();
		}

		// Stop skip button appear tween
		if (skipButtonShowTweener != null) {
			Holoville.HOTween.HOTween.Kill(skipButtonShowTweener);
			skipButtonShowTweener = null;
		}
	}

    /// <summary>
    /// Acts only in DontShowButton mode. The first touch that comes while no button is held
    /// dismisses the popup unless it lands on a popup button; a touch where nothing is picked also
    /// dismisses.
    /// </summary>
    private void On_TouchDown(Gesture gesture) {
        if(touchDown || buttonDown || !interactionEnabled) return;
        if(dataManager.basicSettings.forceUserToPurchase != BasicGameSettings.ForcePurchaseType.DontShowButton) return;

        touchDown = true;
        
        // Get picked object
        GameObject pickedObject = gesture.GetCurrentPickedObject();
        if(pickedObject == null || CanUserDismissByTouch(pickedObject)) {
            Dismissed();
        }
    }

    private void On_TouchUp(Gesture gesture) {
        touchDown = false;
    }

    protected virtual void On_ButtonDown(Button button) {
        buttonDown = true;
    }

    protected virtual void On_ButtonUp(Button button) {
        buttonDown = false;
        switch(button.buttonName) {
            case "Purchase":
                OnPurchaseButtonPressed();
            break;
            case "Skip":
                Dismissed();
                break;
        }
    }

    /// <summary>
    /// Subclasses can override this to keep more of their own objects from dismissing the popup
    /// when tapped.
    /// </summary>
    protected virtual bool CanUserDismissByTouch(GameObject gameObject) {
        return gameObject != purchaseButton.gameObject && gameObject != skipButton.gameObject;
    }

	private void ShowSkipButton(float delay) { 
		StartCoroutine(_ShowSkipButton(delay));
	}

	private IEnumerator _ShowSkipButton(float delay) {
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));

        // Set button text
        skipButton.gameObject.SetActive(true);
        skipButton.SetText(textOnSkipButton);

        // Position skip button below the screen
        Transform skipTrans = skipButton.transform;
        Vector3 pos = skipTrans.localPosition;
        // Places the button near the bottom of the visible area: half the orthographic screen
        // height, minus 0.83 and the bottom margin, divided by the popup's world scale to turn it
        // into local units.
        pos.y = -(Device.orthoScreenHeight * 0.5f - 0.83f - Device.screenMargin.bottom) / transform.lossyScale.y;
		skipTrans.localPosition = pos;

		// Show skip button with an animation
		Holoville.HOTween.HOTween.From(skipButton.transform, 0.15f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.zero)
             														                              .Ease(Holoville.HOTween.EaseType.EaseOutSine));
	}

    private void OnEnable() {
        // The store events are static, so any store purchase raises them while this popup is
        // enabled; each subscription is removed in OnDisable and again in OnDestroy.
        StoreContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
		StoreContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    private void OnDisable() {
        UnsubscribeEvent();
    }

    private void OnDestroy() {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent() {
        StoreContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
		StoreContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }
}
