/*
 * The common text button of the popups: a Button with a label, and an optional glow sprite that
 * throbs behind it while the attraction pulse runs. SetPrice shows a store item's localized price,
 * or the not-available string when there is no item.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;

public class StandardButton : Button {

	[Header("Linked Objects")]
	public TextMeshPro label;
	public SpriteRenderer glow;

	string _text = string.Empty;
	bool useGlow;
	Vector3 glowScale = Vector3.one;

	public string text {
		get { return label != null ? label.text : _text; }
		set { SetText(value); }
	}

	protected override void Awake() {
		base.Awake();
		if (glow != null) {
			glowScale = glow.transform.localScale;
		}
	}

	public void SetText(string value) {
		_text = value ?? string.Empty;
		if (label != null) {
			label.text = _text;
		}
	}

	/// <summary>
	/// A null item leaves CoinBuyPopupItem.notAvailableString as the text, which the coin store
	/// takes as "no price yet".
	/// </summary>
	public void SetPrice(PurchasableItem item) {
		SetText(item != null ? item.localizedPriceString : CoinBuyPopupItem.notAvailableString);
	}

	/// <summary>
	/// Button calls this when the object is enabled and after each press, so the glow choice of
	/// the last two-argument call is kept.
	/// </summary>
	public override void SetAttractionAnimation(bool enabled) {
		SetAttractionAnimation(enabled, useGlow);
	}

	public void SetAttractionAnimation(bool enabled, bool useGlow) {
		base.SetAttractionAnimation(enabled);
		this.useGlow = useGlow;

		if (glow == null) {
			return;
		}

		HOTween.Kill(glow.transform);
		glow.transform.localScale = glowScale;
		bool glowing = enabled && useGlow;
		glow.gameObject.SetActive(glowing);
		if (glowing) {
			// Throbs 15% beyond its rest scale and back, in step with the button's pulse.
			HOTween.To(glow.transform, 0.75f, new TweenParms()
				.Prop("localScale", glowScale * 1.15f)
				.Ease(EaseType.EaseInOutSine)
				.Loops(-1, LoopType.Yoyo));
		}
	}
}
