/*
 * Draws an item icon with an optional badge described by IconBadgeSettings, for the purchase
 * result popup. SetBadge switches between a numbered badge, a separate coin count label, an ok or
 * failed badge, and nothing at all.
 */
using TMPro;
using UnityEngine;

public struct IconBadgeSettings {
	public IconBadgeType type;
	public int number;

	/// <summary>
	/// number defaults to 1, and a count of 1 shows no number for either count type.
	/// </summary>
	public IconBadgeSettings(IconBadgeType type, int number = 1) {
		this.type = type;
		this.number = number;
	}
}

public class ItemBuyPopupIcon : MonoBehaviour {

	[Header("Linked Objects")]
	public SpriteRenderer iconSpriteRenderer;
	public GameObject badge;
	public TextMeshPro badgeLabel;
	public TextMeshPro coinCountLabel;
	
	private SpriteRenderer badgeRenderer;

	[Header("Sprites")]
	public Sprite numberBadgeSprite;
	public Sprite okBadgeSprite;
	public Sprite failedBadgeSprite;

	private void Awake() {
		// Cached once so SetBadge can swap the badge sprite.
		badgeRenderer = badge.GetComponent<SpriteRenderer>();
	}

	public void SetIcon(Sprite iconSprite) {
		iconSpriteRenderer.sprite = iconSprite;
	}

	public void SetBadge(IconBadgeSettings settings) {
		switch (settings.type) {
			case IconBadgeType.None:
				badge.SetActive(false);
                coinCountLabel.gameObject.SetActive(false);
				break;
			case IconBadgeType.ItemCount:
				// A count of 1 or less hides the badge and the coin count; a count of 3 shows "x3",
				// fitted with FitTextToWidth to 0.52.
				if (settings.number > 1) {
					badge.SetActive(true);
					badgeRenderer.sprite = numberBadgeSprite;
					badgeLabel.gameObject.SetActive(true);
					badgeLabel.text = "x" + settings.number;
                    coinCountLabel.gameObject.SetActive(false);

					Ixtefen.Utils.FitTextToWidth (badgeLabel, 0.52f);
				} else {
					badge.SetActive(false);	
					coinCountLabel.gameObject.SetActive(false);
				}
				break;
            case IconBadgeType.CoinCount:
                // Coin counts use their own label with the badge hidden; a count of 1 or less
                // hides that label too.
                if(settings.number > 1) {
                    badge.SetActive(false);
                    coinCountLabel.gameObject.SetActive(true);
                    coinCountLabel.text = "x" + settings.number;
                } else {
                    badge.SetActive(false);
                    coinCountLabel.gameObject.SetActive(false);	
				}
                break;
			// Any other type shows the badge without text: Ok gets the ok sprite and every other
			// type gets the failed sprite.
			default:
				badge.SetActive(true);
				badgeLabel.gameObject.SetActive(false);
                coinCountLabel.gameObject.SetActive(false);

				if (settings.type == IconBadgeType.Ok) {
					badgeRenderer.sprite = okBadgeSprite;
				} else {
					badgeRenderer.sprite = failedBadgeSprite;
				}
				break;
		}
	}
}
