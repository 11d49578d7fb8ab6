/*
 * Drives the top bar: it works out a shown position and a hidden position above the screen, slides
 * between them with HOTween, and tracks the move in a four-step status. While the bar is not
 * Invisible, EventManager events for coin and item changes refresh the energy, soft-coin and
 * hard-coin cells, and popup-layer events disable and darken them. Taps on the cells and on the
 * store button open purchase popups, but only when the bar is active and fully Visible. Init must
 * run before Show or Hide, because it fixes both positions from the position the object has in
 * Awake.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

public class Dashboard : MonoBehaviour
{
    public enum DashboardStatus
    {
        WillVisible,
        Visible,
        WillInvisible,
        Invisible
    }

    /// <summary>
    /// Set in Init and used as the source of every count, the offer state and the infinite-energy
    /// flag, so nothing here works before Awake has run Init.
    /// </summary>
    private DataManager dataManager;

    private Vector3 visiblePos;
    private Vector3 invisiblePos;

	/// <summary>
	/// Only the On* transition methods change this. WillVisible and WillInvisible last as long as a
	/// slide tween, and several handlers ignore events or taps unless the status is Visible, or
	/// unless it is not Invisible.
	/// </summary>
	private DashboardStatus _status = DashboardStatus.Invisible;
    public DashboardStatus status
    {
        get { return _status; }
    }

    private bool _isActive = true;
    public bool isActive
    {
        get { return _isActive; }
        set { SetActive(value); }
    }

    /// <summary>
    /// Holds the active state to apply the next time the bar starts to show. Popup-layer events set
    /// only this field while the bar is hidden or hiding, and OnWillVisible passes it to SetActive.
    /// </summary>
    private bool _isWillActive = true;

    /// <summary>
    /// Guards against overlapping collected-energy animations. Only OnCollectedEnergyAnimDidFinish
    /// clears it.
    /// </summary>
    private bool isCollectedEnergyAnimPlaying;

    // states
    private int energyCount;
    /// <summary>
    /// These are the last values written to the cells. The Update methods compare new data against
    /// them to choose an animation, so they only hold real values after the first refresh in
    /// OnWillVisible.
    /// </summary>
    private int softCoinCount;
    private int hardCoinCount;
    
    [Header("Linked Objects")]
	public AssetManager assetManager;
    public GameObject board;
    public DashboardCell energyCell;
    public DashboardCell softCoinCell;
    public DashboardCell hardCoinCell;
    public DashboardTimer energyTimer;
    public Button storeButton;
    public TextBadge badge;
    
    /// <summary>
    /// Only the first Dashboard to wake is stored here.
    /// </summary>
    private static Dashboard _instance;
    public static Dashboard Instance
    {
        get { return _instance; }
    }


    /// <summary>
    /// Bar height in world units, used to place the bar just under the top margin or just above the
    /// screen.
    /// </summary>
    private const float dashboardHeight = 0.6f;


    /// <summary>
    /// A later Dashboard does not replace Instance and never runs Init, so its positions and layout
    /// stay unset.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            Init();
        }
    }
    
    void Init()
    {
        dataManager = DataManager.Instance;

        // Example: with an orthographic screen height of 10 and a top margin of 0.2, the visible
        // centre is 5 - 0.3 - 0.2 = 4.5. The hidden centre is 5 + 0.3 = 5.3, which puts the bar's
        // bottom edge exactly on the screen top.
        visiblePos = new Vector3(transform.position.x,
                                      Device.orthoScreenHeight * 0.5f - dashboardHeight * 0.5f - Device.screenMargin.top,
                                      transform.position.z);
        invisiblePos = new Vector3(transform.position.x,
                                   Device.orthoScreenHeight * 0.5f + dashboardHeight * 0.5f,
                                   transform.position.z);

        // Always starts hidden with no animation; the timer is also hidden instantly.
        _status = DashboardStatus.Invisible;
        transform.position = invisiblePos;
        board.SetActive(false);
        energyTimer.Hide(false);
        
        InitCells();
    }

    /// <summary>
    /// Lays out four items across the screen width. The energy cell sits against the left margin,
    /// the store button against the right margin, the soft-coin cell follows the energy cell, and
    /// the hard-coin cell precedes the button, with one computed gap between neighbours.
    /// </summary>
    void InitCells()
    {
        float scale = Device.contentScale;
        // Content scale only ever shrinks the cells and the button; it never enlarges them.
        if(scale < 1.0f)
        {
            energyCell.transform.localScale = new Vector3(scale, scale, 1.0f);
            softCoinCell.transform.localScale = new Vector3(scale, scale, 1.0f);
            hardCoinCell.transform.localScale = new Vector3(scale, scale, 1.0f);
            storeButton.SetScale(scale);
        }
        
        float margin = miraTo.Config.uiContentMargin;
        float visibleWidth = Device.orthoScreenWidth;
        float storeButtonW = storeButton.size.x;
        
        // Three gaps share the space left over by four items and two margins. Example: screen
        // width 10, cells 2 each, button 1 and margin 0.25 give (10 - 7 - 0.5) / 3 ≈ 0.83.
        // Negative results are clamped to zero.
        float gap = (visibleWidth - (energyCell.GetWidth(false) + softCoinCell.GetWidth(false) + hardCoinCell.GetWidth(false) + storeButtonW) - margin * 2.0f) / 3.0f;
        if(gap < 0.0f)
        {
            gap = 0.0f;
        }

        // Long backgrounds are tried only when the short layout leaves more than 0.5 per gap, and
        // they are kept only if they still leave more than 0.2. Otherwise the short backgrounds
        // and the first gap stay.
        if(gap > 0.5f)
        {
            float longBgGap = (visibleWidth - (energyCell.GetWidth(true) + softCoinCell.GetWidth(true) + hardCoinCell.GetWidth(true) + storeButtonW) - margin * 2.0f) / 3.0f;
            
            if(longBgGap > 0.2f)
            {
                gap = longBgGap;
                
                energyCell.SetLongBg(true);
                softCoinCell.SetLongBg(true);
                hardCoinCell.SetLongBg(true);
            }
        }
        
		Vector3 cellPos = energyCell.transform.position;
		// Cells are positioned by their centres, so each x adds half of currentWidth, which
		// matches whichever background was just chosen.
		cellPos.x = -visibleWidth * 0.5f + margin + energyCell.currentWidth * 0.5f;
        energyCell.transform.position = cellPos;

		Vector3 nextCellPos = softCoinCell.transform.position;
		nextCellPos.x = cellPos.x + gap + energyCell.currentWidth * 0.5f + softCoinCell.currentWidth * 0.5f;
        softCoinCell.transform.position = nextCellPos;

		Vector3 buttonPos = storeButton.transform.position;
		buttonPos.x = visibleWidth * 0.5f - margin - storeButtonW * 0.5f;
        storeButton.transform.position = buttonPos;
        // Must run after dataManager is set in Init.
        UpdateStoreBadge();

        Vector3 hardCoinCellPos = hardCoinCell.transform.position;
        // Placing the hard-coin cell from the button side leaves the space between the soft and
        // hard cells as whatever remains. That space equals gap unless gap was clamped to zero, in
        // which case the cells overlap there.
        hardCoinCellPos.x = buttonPos.x - gap - storeButtonW * 0.5f - hardCoinCell.currentWidth * 0.5f;
        hardCoinCell.transform.position = hardCoinCellPos;

        Vector3 timerPos = energyTimer.transform.position;
        // The timer is aligned from the energy cell's right edge, so it follows the cell when long
        // backgrounds widen it.
        timerPos.x = cellPos.x + energyCell.currentWidth * 0.5f - 0.48f;
        energyTimer.transform.position = timerPos;
    }
    
    /// <summary>
    /// The badge shows only when an active special offer exists that has not been seen for its id
    /// and number. This check runs at layout time and each time the popup layer closes.
    /// </summary>
    void UpdateStoreBadge()
	{
        SpecialOfferData sOffer = dataManager.storeOfferManager.GetActiveSpecialOffer(false);
        bool newSOfferExists  = (sOffer != null && !dataManager.storeOfferManager.HasSpecialOfferSeen(sOffer.id, sOffer.number));
        
        SetNewBadgeVisible(newSOfferExists);
    }

    // API //

	public void Show(bool withAnimation = true)
	{
        // A no-op while the bar is already showing or shown.
        if(_status == DashboardStatus.WillVisible || _status == DashboardStatus.Visible)
            return;
        
        // A hide slide still running would end the bar hidden after this show.
        HOTween.Kill(transform);
        // Runs before the tween so the board is active and the cells are filled during the slide.
        OnWillVisible();
        
        if (withAnimation)
        {
            // The status becomes Visible only when the 0.25 s tween completes, so taps during the
            // slide are ignored.
            HOTween.To(transform,
                       0.25f,
                       new TweenParms().Prop("position", visiblePos)
                                       .Ease(EaseType.EaseOutSine)
                                       .OnComplete(OnVisible));
        }
        else
        {
            OnVisible();
            transform.position = visiblePos;
        }
	}

	public void Hide(bool withAnimation = true)
	{
		if(_status == DashboardStatus.WillInvisible || _status == DashboardStatus.Invisible)
			return;
        
        // A show slide still running would mark the bar Visible after this hide.
        HOTween.Kill(transform);
        // The board stays active until OnInvisible, so the content remains drawn while the bar
        // slides away.
        OnWillInvisible();

		if(withAnimation)
		{
            HOTween.To(transform,
                       0.2f,
                       new TweenParms().Prop("position", invisiblePos)
                                       .Ease(EaseType.EaseInSine)
                                       .OnComplete(OnInvisible));
		}
		else
		{
            OnInvisible();
			transform.position = invisiblePos;
		}
	}

    /// <summary>
    /// Refreshes without animation because events are skipped while the bar is Invisible, so the
    /// cells may be stale.
    /// </summary>
    void OnWillVisible()
    {
        _status = DashboardStatus.WillVisible;
        board.SetActive(true);
        // Applies any active state that popup-layer events stored while the bar was hidden.
        SetActive(_isWillActive);
        
        UpdateEnergy(false);
        UpdateSoftCoin(false);
        UpdateHardCoin(false);
    }
    
    void OnVisible()
    {
        _status = DashboardStatus.Visible;
    }
    
    void OnWillInvisible()
    {
        _status = DashboardStatus.WillInvisible;
    }
    
    void OnInvisible()
    {
        _status = DashboardStatus.Invisible;
        board.SetActive(false);
    }
    
    /// <summary>
    /// A no-op when the state is unchanged. It also keeps _isWillActive in step, so an explicit
    /// change survives the next Show. Inactive cells and the store button ignore input, and the
    /// cells tween towards dark.
    /// </summary>
    public void SetActive(bool isActive)
    {
        if(_isActive == isActive) return;

        _isActive = _isWillActive = isActive;
        
        energyCell.SetActive(isActive);
        softCoinCell.SetActive(isActive);
        hardCoinCell.SetActive(isActive);
        storeButton.SetActive(isActive);
        
        energyCell.SetDarkModeEnabled(!isActive);
        softCoinCell.SetDarkModeEnabled(!isActive);
        hardCoinCell.SetDarkModeEnabled(!isActive);
	}
    
    /// <summary>
    /// Shows "count/max", for example "3/5", and shows the timer while energy is below max. With
    /// infinite energy it shows the sprite and hides the timer. Timer changes animate only when the
    /// bar is Visible (or WillInvisible when hiding); during WillVisible they happen instantly.
    /// </summary>
    void UpdateEnergy(bool withAnimation)
    {
        if(!dataManager.userData.hasInfiniteEnergy)
        {
            InGameItem energyItem = dataManager.energyItem;
            InGameItemSettings itemSettings = energyItem.settings;

            int count = energyItem.count;
            int maxAmount = itemSettings.maxAmount;
        
            DashboardCell.AnimationType animationType = DashboardCell.AnimationType.None;
            if(withAnimation)
            {
                // An unchanged count is treated as an Increase.
                animationType = (count < energyCount) ? DashboardCell.AnimationType.Decrease : DashboardCell.AnimationType.Increase;
            }

            energyCell.SetContent(count + "/" + maxAmount, animationType);
            energyCount = count;
        
            if(count < maxAmount)
            {
                ShowEnergyTimer(_status == DashboardStatus.Visible);
            }
            else
            {
                HideEnergyTimer(_status == DashboardStatus.Visible || _status == DashboardStatus.WillInvisible);
            }
        }
        else
        {
            energyCell.SetContent(infiniteEnergySprite);

            HideEnergyTimer(_status == DashboardStatus.Visible || _status == DashboardStatus.WillInvisible);
        }
    }
    
    void UpdateSoftCoin(bool withAnimation)
    {
        int softCoin = dataManager.softCoin;

        DashboardCell.AnimationType animationType = DashboardCell.AnimationType.None;
        if(withAnimation)
        {
            // Coins animate only when the value rises. Example: 120 to 150 fires Increase, while
            // 150 to 100 writes "100" at once.
            animationType = (softCoin > softCoinCount) ? DashboardCell.AnimationType.Increase : DashboardCell.AnimationType.None;
        }

        softCoinCell.SetContent(softCoin.ToString(), animationType);
        
        softCoinCount = softCoin;
    }
    
    void UpdateHardCoin(bool withAnimation)
    {
        int hardCoin = dataManager.hardCoin;

        DashboardCell.AnimationType animationType = DashboardCell.AnimationType.None;
        if (withAnimation)
        {
            animationType = (hardCoin > hardCoinCount) ? DashboardCell.AnimationType.Increase : DashboardCell.AnimationType.None;
        }

        hardCoinCell.SetContent(hardCoin.ToString(), animationType);
        
        hardCoinCount = hardCoin;
    }

    /// <summary>
    /// Events are dropped while the bar is Invisible; OnWillVisible catches up on the next show.
    /// </summary>
    void OnHardCoinCountChanged()
	{
        if(_status == DashboardStatus.Invisible)
            return;
        
        UpdateHardCoin(true);
	}

	void OnSoftCoinCountChanged()
	{
        if(_status == DashboardStatus.Invisible)
            return;
        
        UpdateSoftCoin(true);
	}

    void OnInGameItemChanged(InGameItem item)
	{
        if(_status == DashboardStatus.Invisible)
            return;
        
		string key = item.settings.key;
        // Only the energy item affects the bar.
        if(key == InGameItemKeys.GetEnergyKey())
        {
            UpdateEnergy(true);
        }
	}
    
    void ShowEnergyTimer(bool withAnimation)
    {
        energyTimer.Show(withAnimation);
    }
    
    void HideEnergyTimer(bool withAnimation)
    {
        energyTimer.Hide(withAnimation);
    }

	// Collected Energy Animation
	public void CheckCollectedEnergy(float delay = 0.0f)
    {
		if(isCollectedEnergyAnimPlaying || dataManager.energyItem.count != 0 || dataManager.collectedEnergyCount == 0 || dataManager.userData.hasInfiniteEnergy)
            return;

        StartCoroutine(UseCollectedEnergy(delay));
    }

    IEnumerator UseCollectedEnergy(float delay)
    {
        // Set before the wait, so calls made during the delay return early.
        isCollectedEnergyAnimPlaying = true;
        
        yield return new WaitForSeconds(delay);

		// Spawns the effect from the asset manager 1.25 units below the energy cell, flying to the
		// cell's icon. The finish callback is passed as a method name in a string, so renaming
		// OnCollectedEnergyAnimDidFinish breaks the link and leaves the flag set.
		CollectedEnergyUse collectedEnergyUse = Instantiate(assetManager.GetGameObject("Collected Energy Use")).GetComponent<CollectedEnergyUse>();
		Vector3 startPosition = energyCell.transform.position;
        startPosition.y -= 1.25f;

        Vector3 endPosition = energyCell.icon.transform.position;
        
        collectedEnergyUse.Init(startPosition, endPosition, 0.8f, 101,
                              gameObject, null, "OnCollectedEnergyAnimDidFinish");
    }

    void OnCollectedEnergyAnimDidFinish()
    {
        isCollectedEnergyAnimPlaying = false;
    }
    
    // badge
    void SetNewBadgeVisible(bool visible)
    {
        badge.gameObject.SetActive(visible);
        
        if(visible)
        {
            badge.Init("!", 0.30f, new Color(1.0f, 0.211f, 0.211f), Color.white);
            badge.StartShaking(true, 1.0f);
        }
    }
    
    // event handlers //
    
    void OnPopupLayerVisible()
    {
        if(_status == DashboardStatus.Visible || _status == DashboardStatus.WillVisible)
        {
            SetActive(false);
        }
        else
        {
            _isWillActive = false;
        }
    }
    
    void OnPopupLayerInvisible()
    {
        if(_status == DashboardStatus.Visible || _status == DashboardStatus.WillVisible)
        {
             SetActive(true);
        }
        else
        {
            _isWillActive = true;
        }
        
        // The badge is rechecked each time the popup layer closes, whatever the bar's status.
        UpdateStoreBadge();
    }

    /// <summary>
    /// Only full-screen popups hide the store button, and they do so by deactivating its
    /// GameObject, which is separate from SetActive's input flag.
    /// </summary>
    void OnPopupVisible(Popup popup)
    {
        if(popup.type == PopupType.FullScreen)
        {
            storeButton.gameObject.SetActive(false);
        }
    }

    void OnPopupInvisible(Popup popup)
    {
        if(popup.type == PopupType.FullScreen)
        {
            storeButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike the coin and item handlers, this one and OnUserChanged refresh energy even while the
    /// bar is Invisible.
    /// </summary>
    void OnGameSettingsChanged()
    {
        UpdateEnergy(false);
    }
    
    void OnUserChanged(string playerId, UserData userData)
    {
        UpdateEnergy(false);
    }
    
    void OnVGoodsChanged(string[] vGoods)
    {
        bool eEnded = true;
        foreach(string vGood in vGoods)
		{
			if(vGood == Energy.INFINITE_ENERGY_KEY)
			{
                eEnded = true;
				break;
			}
		}
        
        if(eEnded)
        {
            UpdateEnergy(false);
        }
    }

    /// <summary>
    /// Cell names must match each DashboardCell's cellName exactly. Taps are ignored unless the bar
    /// is active and Visible. Both coin cells open the store on its coins tab.
    /// </summary>
    public void OnCellButtonPressed(string cellName)
    {
        if(!_isActive || _status != DashboardStatus.Visible)
            return;

        if(cellName == "Energy")
        {
            Popup popup = PopupManager.CreateEnergyBuyBigPopup("EnergyCell");
            popup.Show(true, true);
        }
        else if(cellName == "Soft Coin")
        {
            Popup popup = PopupManager.CreateStorePopup("Dashboard", StoreContent.TAB_COINS, null);
            popup.Show(true, true);
        }
        else if(cellName == "Hard Coin")
        {
            Popup popup = PopupManager.CreateStorePopup("Dashboard", StoreContent.TAB_COINS, null);
            popup.Show(true, true);
        }
    }

    /// <summary>
    /// Matches on the button's name; the store opens with no tab given.
    /// </summary>
    public void OnButtonPressed(Button button)
    {
        if(!_isActive || _status != DashboardStatus.Visible)
            return;
        
        string buttonName = button.buttonName;
        if(buttonName == "Store")
        {
            Popup popup = PopupManager.CreateStorePopup("Dashboard", null, null);
            popup.Show(true, true);
        }
    }

    /// <summary>
    /// Handlers are removed in both OnDisable and OnDestroy. Removing a delegate that is not
    /// subscribed is harmless in C#, so the double removal is fine.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnHardCoinCountChanged += OnHardCoinCountChanged;
		EventManager.OnSoftCoinCountChanged += OnSoftCoinCountChanged;
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnGameSettingsChanged += OnGameSettingsChanged;
        EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
        EventManager.OnPopupVisible += OnPopupVisible;
        EventManager.OnPopupInvisible += OnPopupInvisible;
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnVGoodsChanged += OnVGoodsChanged;
    }
    
    void OnDisable()
    {
        UnsubscribeEvent();
    }
    
    void OnDestroy()
    {
        UnsubscribeEvent();
    }
    
    void UnsubscribeEvent()
    {
        EventManager.OnHardCoinCountChanged -= OnHardCoinCountChanged;
		EventManager.OnSoftCoinCountChanged -= OnSoftCoinCountChanged;
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnGameSettingsChanged -= OnGameSettingsChanged;
        EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
        EventManager.OnPopupVisible -= OnPopupVisible;
        EventManager.OnPopupInvisible -= OnPopupInvisible;
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnVGoodsChanged -= OnVGoodsChanged;
    }

	// Sprites
	[Header("Sprites")]
    public Sprite infiniteEnergySprite;

}
