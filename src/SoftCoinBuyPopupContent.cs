/*
 * Lists soft coin packs bought with hard coins and runs the purchase through GSManager. When hard
 * coins fall short, it opens the hard coin store for the difference and closes itself behind it,
 * while still listening to the store's static purchase events. A completed coin purchase retries
 * the pending pack. The server callbacks then show the result either in this popup or in the
 * store's info popup, and clear the pending state.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using TMPro;

public class SoftCoinBuyPopupContent : CoinBuyPopupContent {
	
	private enum PurchaseStatus {
		Purchased = 0,
		WaitingForServer,
		NotEnoughCoin,
		Error,
	}
	
	private GSManager gsManager;
	
	/// <summary>
	/// Pack being bought; set on selection and cleared after every server result or error.
	/// </summary>
	private SoftCoinPurchaseSettings willPurchaseSoftCoinSettings = null;
	
	/// <summary>
	/// True while the hard coin store opened by PurchaseViaCoinPopup handles the shortfall. It
	/// decides where results appear and keeps events subscribed in OnDisable.
	/// </summary>
	private bool isWaitingCoinPurchase = false;
	private CoinBuyPopupContent coinBuyPopup = null;
	private Popup coinBuyInfoPopup = null;
	
	void Awake() {
		gsManager = GSManager.Instance;
	}
	
	public void Init(string aRefererInfo, int neededCoin = 0) {
		Init(CoinType.Soft, aRefererInfo, neededCoin);
	}
	
	#region Item Init
	
	/// <summary>
	/// Adds only packs larger than neededCoin, stacked downward from y 2.18 in steps of 1.29, so
	/// the third pack shown sits at about -0.40.
	/// </summary>
	protected override void SetItemList(int neededCoin) {
		items = new List<CoinBuyPopupItem>();
		
		SoftCoinPurchaseSettings[] coinSettings = dataManager.softCoinSettings;
		
		int itemCount = 0;
		foreach(SoftCoinPurchaseSettings settings in coinSettings) {
			if (settings.amount > neededCoin) {
				GameObject listItemObject = Instantiate(listItemPrefab);
				
				listItemObject.transform.parent = transform;
				listItemObject.transform.localPosition = new Vector3(0, 2.18f - itemCount*1.29f, -0.1f);
				
				CoinBuyPopupItem item = listItemObject.GetComponent<CoinBuyPopupItem>();
				item.SetAsSoftCoin(SpriteListItem.GetSprite(coinSprites, settings.spriteName), settings.amount, settings.cost, settings.id, this.gameObject);
				item.purchaseButton.downSoundName = null;
				
				items.Add(item);
				
				itemCount++;
			}
		}
	}
	#endregion
	
	#region Button Actions
	
	private void On_ButtonUp(Button button) {
		if (button == null) {
			return;
		}
		
		// The button name is the pack id used to find its settings.
		willPurchaseSoftCoinSettings = SoftCoinPurchaseSettings.GetCoinSettings(dataManager.softCoinSettings, button.buttonName);
		
		PurchaseStatus purchaseStatus = PurchaseItem();
		if (purchaseStatus == PurchaseStatus.NotEnoughCoin) {
			PurchaseViaCoinPopup();
		}
		
		LogEvent("Select", button.buttonName);
	}
	
	/// <summary>
	/// Starts the server purchase when hard coins cover the cost. If it fails to start, the error
	/// handler runs at once, clearing the pending state, and Error is returned.
	/// </summary>
	private PurchaseStatus PurchaseItem() {
		if (willPurchaseSoftCoinSettings.cost <= dataManager.hardCoin) {
			bool didStartPurchase = gsManager.BuySoftCoinsWithHardCoins(willPurchaseSoftCoinSettings.cost, willPurchaseSoftCoinSettings.amount, willPurchaseSoftCoinSettings.id, OnSoftCoinPurchaseSucceed, OnSoftCoinPurchaseFailed);
			
			if (!didStartPurchase) {
				OnSoftCoinPurchaseError();
			}
			
			return didStartPurchase ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
		}
		else {
			return PurchaseStatus.NotEnoughCoin;
		}
	}
	
	private void PurchaseViaCoinPopup() {
		// Asks the store for exactly the shortfall: a cost of 50 with 20 hard coins opens it for
		// 30. This popup then closes with the store set as the next popup.
		Popup hardCoinBuyPopup = PopupManager.CreateHardCoinBuyPopup("SoftCoinPopup", willPurchaseSoftCoinSettings.cost - dataManager.hardCoin);
		coinBuyPopup = (CoinBuyPopupContent) hardCoinBuyPopup.content;
		
		coinBuyPopup.ItemWaitingForCoinPurchase();
		
		popup.SetNextPopup(hardCoinBuyPopup);
		popup.Close(false, true);
		
		isWaitingCoinPurchase = true;
	}
	
	/// <summary>
	/// A pack bought directly is confirmed in this popup. After a store detour, the pack is added
	/// to the store's info popup, the store is told of success and this popup is destroyed. In both
	/// cases the spent hard coins are reported to analytics.
	/// </summary>
	private void OnSoftCoinPurchaseSucceed(GSManager.HTResult result) {
		if (!isWaitingCoinPurchase) { 
			PurchaseCompleted(true, string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS", false, 0), willPurchaseSoftCoinSettings.amount), purchasedCoinSprite);
			SoundManager.Instance.Play("Coin Purchase", 1f);
		}
		else {
			if (coinBuyPopup != null) {
				((ItemBuyInfoPopupContent) coinBuyInfoPopup.content).AddItem(string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS", false, 0), willPurchaseSoftCoinSettings.amount), purchasedCoinSprite, new IconBadgeSettings(IconBadgeType.Ok, 1), true, null);
				coinBuyPopup.ItemPurchaseSuccessfully();
			}
			RaisePurchaseCompletedEvent(coinBuyInfoPopup);
			popup.Destroy();
		}
		
		string eventLabel = willPurchaseSoftCoinSettings.id;
		LogEvent("PurchaseComplete", eventLabel);
		
		AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.HardCoin,
		                              willPurchaseSoftCoinSettings.cost,
		                              AnalyticsManager.ResourceItemType.SoftCoin,
		                              eventLabel);
		
		ClearPurchaseStatus();
		willPurchaseSoftCoinSettings = null;
	}
	
	/// <summary>
	/// After a store detour, the info popup is pointed back at this popup so it reappears.
	/// </summary>
	private void OnSoftCoinPurchaseFailed(GSManager.HTResult result) {
		if (!isWaitingCoinPurchase) {
			ShowErrorPopup();
		}
		else {
			if (coinBuyPopup != null) {
				if (coinBuyInfoPopup != null) {
					coinBuyInfoPopup.SetNextPopup(popup);
				}
				coinBuyPopup.ItemPurchaseFailed();
			}
		}
		
		LogEvent("PurchaseFail", willPurchaseSoftCoinSettings.id);
		
		ClearPurchaseStatus();
		willPurchaseSoftCoinSettings = null;
	}
	
	private void OnSoftCoinPurchaseError() {
		if (!isWaitingCoinPurchase) {
			ShowErrorPopup();
		}
		else {
			if (coinBuyPopup) {
				coinBuyPopup.ItemPurchaseFailed();
			}
			
			if (coinBuyInfoPopup) {
				coinBuyInfoPopup.SetNextPopup(popup);
			}
		}
		
		LogEvent("Error", willPurchaseSoftCoinSettings.id);
		
		ClearPurchaseStatus();
		willPurchaseSoftCoinSettings = null;
	}
	
	/// <summary>
	/// Leaves the pending pack alone; callers clear it after logging its id.
	/// </summary>
	private void ClearPurchaseStatus() {
		isWaitingCoinPurchase = false;
		coinBuyPopup = null;
		coinBuyInfoPopup = null;
	}
	
	/// <summary>
	/// Retries the pending pack now that hard coins were added. The info popup is kept unless the
	/// retry errored, because the error handler has already cleared the state.
	/// </summary>
	public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
		if (coinPopup != popup) { // make sure it isn't us who are buying the coins
			PurchaseStatus purchaseStatus = PurchaseItem();
			if (purchaseStatus != PurchaseStatus.Error) {
				coinBuyInfoPopup = infoPopup;
			}
		}
	}
	
	public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
		
	}
	
	/// <summary>
	/// Drops the waiting state and sends the store back to this popup when it closes.
	/// </summary>
	public void OnCoinPurchaseCanceled(Popup coinPopup) {
		if (coinPopup != popup) { // make sure it isn't us who are buying the coins
			ClearPurchaseStatus();
			if (coinPopup != popup) {
				coinPopup.SetNextPopup(popup);
			}
		}
	}
	#endregion
	
	private void ShowErrorPopup() {
		Popup errorPopup = PopupManager.CreateError();
		errorPopup.Show(true, true);
	}
	
	#region Events
	/// <summary>
	/// Hidden behind the hard coin store it opened, it keeps listening for that store's purchase.
	/// </summary>
	protected override void OnDisable() {
		if (!isWaitingCoinPurchase) {
			base.OnDisable();
		}
	}
	
	protected override void SubscribeEvents() {
		// Back from waiting it is still subscribed, so no handler is added twice.
		UnsubscribeEvents();
		base.SubscribeEvents();
		
		CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
	}
	
	protected override void UnsubscribeEvents() {
		base.UnsubscribeEvents();
		
		CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
		CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
		CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
	}
	#endregion
}
