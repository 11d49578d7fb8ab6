/*
 * Fills a news popup from a NewsItem: an optional title, body text, an image read from a local
 * cache file, and one action button. The button opens a link, starts an in-app purchase or closes
 * the popup. UpdateStage stacks the image and the label vertically once the cache attempt ends,
 * whether or not it loaded. Purchases go through GSManager and are tracked by a small status
 * machine. GSEventManager receipt and validation events are matched against the stored receipt
 * before the result popup is shown. User actions are logged to analytics with the news id.
 */
using UnityEngine;
using I2.Loc;
using System;
using Ixtefen;

public class NewsContent: PopupContent
{
  /// <summary>
  /// Done blocks any further purchase. None and Fail allow another attempt.
  /// </summary>
  private enum PurchaseStatus
  {
    None,
    Trying,
    Done,
    Fail
  }

  private delegate void ImageLoadCompleted(Sprite sprite);
  private delegate void ImageLoadFailed();

  [Header("Linked Objects")]
  public SpriteRenderer spriteRenderer;
  public TMPro.TextMeshPro label;
  public StandardButton button;

  [Header("Sprites")]
  public Sprite purchaseIconSprite;

  private SessionDataManager.NewsItem _newsItem;

  private PurchaseStatus purchaseStatus = PurchaseStatus.None;
  /// <summary>
  /// Holds the receipt of the purchase in flight. Validation events carrying any other receipt are
  /// ignored.
  /// </summary>
  private string purchaseReceipt = null;

  //
  // PUBLIC
  //
  public void Init (SessionDataManager.NewsItem newsItem)
  {
    _newsItem = newsItem;

    string title = newsItem.title;
    // A null or empty title hides the popup's title bar.
    if (!String.IsNullOrEmpty(title))
    {
      popup.titleVisible = true;
      popup.titleText = newsItem.title;
    }
    else
    {
      popup.titleVisible = false;
    }

    label.text = newsItem.text;

    // Buy items show a price from the biller instead of the item's own button text.
    if (newsItem.actionType==SessionDataManager.NewsItemAction.Buy)
    {
      UpdatePurchaseButton();
    }
    else
    {
      button.text = newsItem.buttonText;
    }

    // With no image URL the layout runs at once, using whatever sprite the renderer already holds.
    if (!String.IsNullOrEmpty(newsItem.imageURL))
    {
      LoadFromCache(NewsManager.Instance.GetCachePath(newsItem), OnCacheLoadCompleted, OnCacheLoadFailed);
    }
    else
    {
      UpdateStage();
    }

    LogEvent("Open");
  }

  /// <summary>
  /// The texture height divided by 200 is half the image's height for a sprite made at the default
  /// 100 pixels per unit with a centred pivot, such as the cached one. This puts the image's top
  /// edge at 2.75 and the label 0.2 below its bottom edge. For example, a 400-pixel-high texture
  /// gives 2: the image centre is at 0.75 and the label at 0.75 - 2 - 0.2 = -1.45. With no sprite,
  /// the label sits at 2.5.
  /// </summary>
  private void UpdateStage()
  {
    float y = 2.75f;

    Sprite sprite = spriteRenderer.sprite;
    if (sprite != null)
    {
      float imageHeight = (float)sprite.texture.height / 200f;

      Vector3 position = spriteRenderer.transform.localPosition;

      y -= imageHeight;
      position.y = y;
      spriteRenderer.transform.localPosition = position;

      y -= imageHeight + 0.2f;
    }
    else
    {
      y -= 0.25f;
    }

    Vector3 pos = label.transform.localPosition;

    pos.y = y;
    label.transform.localPosition = pos;
  }

  private void LoadFromCache(string cachePath, ImageLoadCompleted onSuccess, ImageLoadFailed onError)
  {
    byte[] bytes = null;
    try
    {
      // Any read error, such as a missing file, is treated as a cache miss and leads to onError.
      bytes = System.IO.File.ReadAllBytes(cachePath);
    }
    catch (Exception)
    {
      bytes = null;
    }

    if (bytes != null)
    {
      // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image. The
      // sprite then covers the whole texture with a centred pivot.
      Texture2D texture = new Texture2D(1, 1);
      texture.LoadImage(bytes);

      Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
      sprite.name = "From cache";

      onSuccess(sprite);
    }
    else
    {
      onError();
    }
  }

  private void OnCacheLoadCompleted(Sprite sprite)
  {
    spriteRenderer.sprite = sprite;
    UpdateStage();
  }

  private void OnCacheLoadFailed()
  {
    UpdateStage();
  }

  //
  // SELECTOR
  //

  private void On_ButtonUp(Button button)
  {
    string buttonName = button.buttonName;

    if (buttonName == "Action")
    {
      if (_newsItem.actionType == SessionDataManager.NewsItemAction.Link)
      {
        GoUrl(_newsItem.actionLinkURL);
      }
      else if (_newsItem.actionType == SessionDataManager.NewsItemAction.Buy)
      {
        PurchaseItem(_newsItem.actionIAP);
      }
      else
      {
        Dismiss();
      }
    }
  }

  private void GoUrl(string url)
  {
    // An empty link does nothing and logs nothing.
    if (String.IsNullOrEmpty(url)) return;

    Application.OpenURL(_newsItem.actionLinkURL);

    LogEvent("ClickURL");
  }

  private void Dismiss()
  {
    popup.Close(true, true);

    LogEvent("Dismiss");
  }

  //
  // PURCHASE
  //
  private void UpdatePurchaseButton()
  {
    PurchasableItem purchasableItem =  Unibiller.GetPurchasableItemById(_newsItem.actionIAP);
    if (purchasableItem != null)
    {
      button.SetPrice(purchasableItem);
    }
    else
    {
      button.text = LocalizationManager.GetTermTranslation("BUTTON/BUY");
    }
  }

  private void PurchaseItem(string purchaseId)
  {
    // Taps are ignored after a successful purchase or when there is no product id. If GSManager
    // reports that purchases cannot be made, the call returns without changing status.
    if (purchaseStatus == PurchaseStatus.Done || String.IsNullOrEmpty(purchaseId)) return;

    GSManager gsManager = GSManager.Instance;
    if (!gsManager.CanMakeIAP())
      return;

    // Status is set before MakeIAP so that a receipt event raised during the call is still
    // recorded.
    purchaseStatus = PurchaseStatus.Trying;

    gsManager.MakeIAP(purchaseId);
  }

  private void PurchaseCompleted(bool successfully)
  {
    // The result popup lists the news item with an OK or failed badge.
    Popup itemBuyInfoPopup = PopupManager.CreateItemBuyInfoPopup();

    ItemBuyInfoPopupContent itemBuyInfo = (ItemBuyInfoPopupContent)itemBuyInfoPopup.content;
    itemBuyInfo.AddItem(_newsItem.title, purchaseIconSprite,
      new IconBadgeSettings(successfully ? IconBadgeType.Ok : IconBadgeType.Failed, 1), successfully, null);

    // On failure, the info popup chains back to this news popup so the player can try again. On
    // success, only the info popup follows.
    if (!successfully)
    {
      itemBuyInfoPopup.SetNextPopup(popup, true);
    }

    popup.SetNextPopup(itemBuyInfoPopup, true);
    popup.Close(successfully, true);
  }

  //
  // ANALYTICS
  //

  public override void OnButtonStatusChanged (bool enabled)
  {
    button.isActive = enabled;
  }

  public override void OnCloseButtonPressed()
  {
    base.OnCloseButtonPressed();

    LogEvent("Close");
  }

  private void LogEvent(string eventName)
  {
    // For example, news id 12 and event "Open" log "UI:News:NewsId_12:Open".
    AnalyticsManager.LogEvent("UI:News:NewsId_" + _newsItem.newsId + ":" + eventName);
  }

  private void LogPurchaseEvent(string eventName)
  {
    AnalyticsManager.LogEvent("Purchase:NewsId_" + _newsItem.newsId + ":" + eventName);
  }

  //
  // EVENT CALLBACKS
  //
  #region EVENTS
  private void OnIAPReceiptReceived(DLPurchase purchase)
  {
    // Receipts are kept only while a purchase from this popup is being tried.
    if (purchaseStatus == PurchaseStatus.Trying)
      purchaseReceipt = purchase.receipt;
  }

  private void OnIAPPurchaseSucceed(DLPurchase purchase)
  {
    // Requires a pending attempt and a matching receipt. The failure handler applies the same
    // guard.
    if (purchaseStatus != PurchaseStatus.Trying || purchaseReceipt == null || purchase.receipt != purchaseReceipt)
    {
      return;
    }
    purchaseStatus = PurchaseStatus.Done;
    purchaseReceipt = null;

    PurchaseCompleted(true);

    LogPurchaseEvent("PurchaseComplete");
  }

  private void OnIAPPurchaseFailed(DLPurchase purchase)
  {
    if (purchaseStatus != PurchaseStatus.Trying || purchaseReceipt == null || purchase.receipt != purchaseReceipt)
    {
      return;
    }
    // Fail leaves the button usable, because PurchaseItem only refuses after Done.
    purchaseStatus = PurchaseStatus.Fail;
    purchaseReceipt = null;

    PurchaseCompleted(false);

    LogPurchaseEvent("PurchaseFail");
  }

  private void OnBillerReady(UnibillState state)
  {
    if (_newsItem.actionType==SessionDataManager.NewsItemAction.Buy)
    {
      UpdatePurchaseButton();
    }
  }

  private void OnEnable()
  {
    GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
    GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
    GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
    Unibiller.onBillerReady += OnBillerReady;
  }

  private void OnDisable()
  {
    // Both OnDisable and OnDestroy unsubscribe. In C#, removing a handler that is not attached
    // does nothing, so the second call is harmless.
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
    Unibiller.onBillerReady -= OnBillerReady;
  }
  #endregion // EVENTS
}
