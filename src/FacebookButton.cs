using UnityEngine;
using TMPro;
using I2.Loc;
using Holoville.HOTween;

/// <summary>
/// Extends Button into a connect or disconnect button. Its localized label and a gift icon follow
/// the mode chosen with SetAsConnectButton or SetAsDisconnectButton. The gift icon shows only in
/// connect mode while the connect reward from RewardManager is uncollected. The label and icon
/// refresh on enable, when rewards change, and when the language changes, through EventManager
/// subscriptions added to the base touch subscriptions. The attraction pulse is extended with a
/// fading, throbbing glow sprite.
/// </summary>
public class FacebookButton : Button
{
    /// <summary>
    /// Stays null until a mode is chosen, so the enable refresh is skipped before that. Label and
    /// icon updates read .Value and need a mode to be set first.
    /// </summary>
    bool? _isConnectButton;

    public TextMeshPro label;
    public GameObject giftIcon;

    public SpriteRenderer glow;
	public SpriteRenderer bg;

    public string text
    {
        get { return label.text; }
    }

    public bool? isConnectButton
    {
        get
        {
            return _isConnectButton;
        }
    }

    public void SetAsConnectButton()
    {
        _isConnectButton = true;
        UpdateButtonText();
        UpdateGiftIconVisibility();
    }

    public void SetAsDisconnectButton()
    {
        _isConnectButton = false;
        UpdateButtonText();
        UpdateGiftIconVisibility();
    }

    void UpdateButtonText()
    {
        label.text = LocalizationManager.GetTermTranslation(_isConnectButton.Value ? "BUTTON/CONNECT" : "BUTTON/DISCONNECT");
    }

    void UpdateGiftIconVisibility()
    {
        bool showGiftIcon = _isConnectButton.Value && !DataManager.Instance.rewardManager.IsRewardCollected(RewardManager.facebookConnectRewardsKey);
        SetGiftIconVisibility(showGiftIcon);
    }

    void SetGiftIconVisibility(bool visible)
    {
        giftIcon.SetActive(visible);
        Vector3 pos = label.transform.localPosition;
        // Moves the label left and narrows it from 1.8 to 1.6 when the gift icon is shown, making
        // room for the icon. Otherwise the label is centred at full width.
        pos.x = visible ? -0.095f : 0f;
        label.transform.localPosition = pos;
        label.rectTransform.sizeDelta = new Vector2(visible ? 1.6f : 1.8f, label.rectTransform.rect.height);
    }

    void OnUserRewardsChanged()
    {
        UpdateGiftIconVisibility();
    }

    void OnLanguageChanged()
    {
        UpdateButtonText();
    }

    public override Vector3 size
    {
        get
        {
            return bg.GetComponent<SpriteRenderer>().bounds.size;
        }
    }

    /// <summary>
    /// Base code calls this virtual method from OnEnable and after each press animation. Every
    /// restart of the pulse therefore also restarts the glow.
    /// </summary>
    public override void SetAttractionAnimation(bool enabled)
    {
        SetAttractionAnimation(enabled, true);
    }

    public void SetAttractionAnimation(bool enabled, bool useGlow)
    {
        base.SetAttractionAnimation(enabled);

        // Each call replaces the glow's running pulse or shrink, so neither stacks nor hides a
        // glow that was enabled again.
        HOTween.Kill(glow.transform);
        Vector3 glowOriScale = new Vector3(1.15f, 0.9f, 1f);
        if (enabled)
        {
            if (useGlow)
            {
                // The glow's base scale is (1.15, 0.9, 1). Scaling by 0.9 and then by 2 gives a
                // rest scale of about (2.07, 1.62, 1.8), which the glow pulses up to 15% beyond.
                Vector3 glowScale = glowOriScale * 0.9f;

                glow.gameObject.SetActive(true);
                Color color = new Color(1f, 1f, 0.309f, 0.4f);
                glow.color = color;
                // From tweens start at the given value and return to the current one, so the glow
                // fades in from alpha 0 to 0.4 over 0.25 seconds.
                HOTween.From(glow, 0.25f, new TweenParms()
                    .Prop("color", new Color(color.r, color.g, color.b, 0f))
                    .Ease(EaseType.EaseOutSine));

                glow.transform.localScale = glowScale * 2;
                HOTween.From(glow.transform, 0.75f, new TweenParms()
                    .Prop("localScale", glowScale * 2 * 1.15f)
                    .Ease(EaseType.EaseInOutSine)
                    .Loops(-1, LoopType.Yoyo));
            }
        }
        else
        {
            if (glow.gameObject.activeSelf)
            {
                // Shrinks the glow to half its base scale and hides it when done. The check on
                // activeSelf avoids animating a glow that is already hidden.
                HOTween.To(glow.transform, 0.2f, new TweenParms()
                    .Prop("localScale", glowOriScale * 0.5f)
                    .OnComplete(OnAttractionAnimDidFinish));
            }
        }
    }

    void OnAttractionAnimDidFinish()
    {
        glow.gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The base call subscribes the events first. After that, the text and icon are refreshed
        // because a language or reward change may have been missed while the object was disabled.
        if (_isConnectButton.HasValue)
        {
            UpdateButtonText();
            UpdateGiftIconVisibility();
        }
    }

    protected override void SubscribeEvent()
    {
        base.SubscribeEvent();
        EventManager.OnUserRewardsChanged += OnUserRewardsChanged;
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    protected override void UnsubscribeEvent()
    {
        base.UnsubscribeEvent();
        EventManager.OnUserRewardsChanged -= OnUserRewardsChanged;
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }
}
