/*
 * Shows a series of purchase results one at a time in a single popup, each with a title, an icon
 * with a badge, and a message. Callers queue entries with AddItem before the popup enters the
 * screen, and entering shows the first one. Each Continue press moves to the next entry and closes
 * the popup after the last.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ItemBuyInfoPopupContent : PopupContent {

	[Header("Linked Objects")]
	public TextMeshPro descLabel;
	public ItemBuyPopupIcon icon;
	public StandardButton continueButton;

	/// <summary>
	/// Must hold at least one entry when the popup enters the screen, because OnWillEnterScreen
	/// shows index 0.
	/// </summary>
	private List<ItemBuyInfoItem> items = new List<ItemBuyInfoItem>();

	private int index;

	private void Start () {
		continueButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
	}

	public void AddItem(string title, Sprite iconSprite, IconBadgeSettings badgeSettings, bool purchasedSuccessfully, string purchaseDescription = null) {
		items.Add(new ItemBuyInfoItem(title, iconSprite, badgeSettings, purchasedSuccessfully, purchaseDescription));
	}

	/// <summary>
	/// A non-empty description replaces the default text; otherwise the message is the localized
	/// complete or failed term, chosen by the success flag.
	/// </summary>
	private void ShowItem(int number) {
		ItemBuyInfoItem item = items[number];
		popup.SetTitleText(item.title);
		icon.SetIcon(item.sprite);
		icon.SetBadge(item.badgeSettings);
		if (item.description != null && item.description != string.Empty) {
			SetDescription(item.description);
		}
        else {
            if(item.successfully) {
                SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE"));
            } else {
                SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_FAILED"));
            }
        }
	}

	private void SetDescription(string text) {
		descLabel.text = text;
	}

	#region UI Callbacks
	/// <summary>
	/// Raises the button up event.
	/// Button up callback from main popup panel
	/// </summary>
	/// <param name="button">Pressed button.</param>
	public virtual void On_ButtonUp(Button button)
	{
		switch (button.buttonName) {
			case "Continue":
				// With three entries, the first two presses show entries 1 and 2, and the third
				// press closes the popup.
				index++;
				if (index < items.Count) {
					ShowItem(index);
                } else {
					popup.Close (true, true);
				}
				break;
		}
	}
	#endregion

    /// <summary>
    /// Called when popup status changes and some operation like back button is allowed from native platforms.
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> status is enabled, otherwise disabled.</param>
    public override void OnButtonStatusChanged(bool enabled) {
        continueButton.isActive = enabled;
    }

	#region Open & Close methods
	/// <summary>
	/// Raises the will enter screen event.
	/// Called when current screen will be shown.
	/// </summary>
	public override void OnWillEnterScreen() {
		base.OnWillEnterScreen();

		// Resets the position so reopening starts again at the first entry.
		index = 0;
		ShowItem(0);
	}
	#endregion

	/// <summary>
	/// Holds one queued result exactly as it was passed to AddItem.
	/// </summary>
	private class ItemBuyInfoItem {
		public string title;
		public Sprite sprite;
		public IconBadgeSettings badgeSettings;
		public string description;
        public bool successfully = true;

		public ItemBuyInfoItem(string popupTitle, Sprite itemSprite, IconBadgeSettings iconBadgeSettings, bool purchasedSuccessfully, string purchaseDescription = null) {
			title = popupTitle;
			sprite = itemSprite;
			badgeSettings = iconBadgeSettings;
			successfully = purchasedSuccessfully;
			description = purchaseDescription;
		}
	}
}
