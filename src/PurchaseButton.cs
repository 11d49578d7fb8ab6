/*
 * Lays out and drives a purchase button built from a background, shadow, coin icon, price label,
 * optional text label and glow. Each public property goes through a setter that, except for the
 * price, returns early on an unchanged value; otherwise it swaps sprites, labels or sizes and then
 * calls UpdatePositions, which places the icon, price and text within the background's width.
 * Sprites come from an AssetManager found in the scene on first use, and the glow's attraction
 * animation runs as HOTween tweens layered on the base button's own animation.
 */
using UnityEngine;
using TMPro;
using I2.Loc;
using Holoville.HOTween;

[ExecuteInEditMode]
public class PurchaseButton : Button
{
    public enum ButtonSize
    {
        Normal = 0,
        Small = 1,
    }
    
    private AssetManager _assetManager;
    
    [SerializeField] private PurchaseButton.ButtonSize _buttonSize;
    [SerializeField] private CoinType _coinType = CoinType.Hard;
    [SerializeField] private int _price;
    [SerializeField] private bool _useFreeText = true;
    [SerializeField] private string _text;
    [SerializeField] private float _contentLeftMargin;
    [SerializeField] private float _contentRightMargin;
    [SerializeField] private float _priceCoinSpace = 0.01f;
    [SerializeField] private float _textPriceSpace = 0.025f;
    [SerializeField] private bool _centerContent = true;
    
    /// <summary>
    /// Set only by SetText, and only when the text switches between empty and non-empty;
    /// UpdatePositions reads it to choose between the centered and the right-pinned layout.
    /// </summary>
    private bool textVisible;

    public SpriteRenderer coinIcon;
    public TextMeshPro priceLabel;
    public TextMeshPro textLabel;
    public SpriteRenderer bg;
    public SpriteRenderer shadow;
    public SpriteRenderer glow;

    private Color priceTextColor = Color.white;

    private const float defaultIconY = 0f;
    private const float defaultPriceLabelY = -0.036f;
    private const float defaultTextLabelY = 0f;

    /// <summary>
    /// Layout widths in local units: the coin counts as 0.5 wide, and 0.08 of that is subtracted as
    /// shadow when the price block is measured.
    /// </summary>
    private const float coinIconWidth = 0.5f;
    private const float coinIconShadowWidth = 0.08f;

    public PurchaseButton.ButtonSize buttonSize
    {
        get { return _buttonSize; }
        set { SetButtonSize(value); }
    }

    public CoinType coinType
    {
        get { return _coinType; }
        set { SetCoinType(value); }
    }

    public int price
    {
        get { return _price; }
        set { SetPrice(value); }
    }

    public bool useFreeText
    {
        get { return _useFreeText; }
        set { SetUseFreeText(value); }
    }

    public string text
    {
        get { return _text; }
        set { SetText(value); }
    }

    public float contentLeftMargin
    {
        get { return _contentLeftMargin; }
        set
        {
            if (_contentLeftMargin != value)
            {
                _contentLeftMargin = value;
                UpdatePositions();
            }
        }
    }

    public float contentRightMargin
    {
        get { return _contentRightMargin; }

        set
        {
            if (_contentRightMargin != value)
            {
                _contentRightMargin = value;
                UpdatePositions();
            }
        }
    }

    public float priceCoinSpace
    {
        get { return _priceCoinSpace; }
        set
        {
            if (_priceCoinSpace != value)
            {
                _priceCoinSpace = value;
                UpdatePositions();
            }
        }
    }

    public float textPriceSpace
    {
        get { return _textPriceSpace; }
        set
        {
            if (_textPriceSpace != value)
            {
                _textPriceSpace = value;
                UpdatePositions();
            }
        }
    }
    
    public bool centerContent
    {
        get { return _centerContent; }
        set
        {
            if (_centerContent != value)
            {
                _centerContent = value;
                UpdatePositions();
            }
        }
    }

    /// <summary>
    /// Finds the AssetManager with FindObjectOfType on first access and caches it, so later sprite
    /// swaps skip the scene search.
    /// </summary>
    private AssetManager assetManager
    {
        get
        {
            if (_assetManager == null)
            {
                _assetManager = ((AssetManager) FindObjectOfType(typeof(AssetManager)));
            }

            return _assetManager;
        }
    }
    
    /// <summary>
    /// Lays out once the base button has started, so the serialized price, margins and text are
    /// positioned before play.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        UpdatePositions();
    }

    public void SetText(string text)
    {
        if (text == _text)
        {
            return;
        }

        // Null and empty text both hide the label. The label is toggled and the layout redone only
        // when visibility actually changes, since UpdatePositions depends on textVisible.
        if (text != null && text != string.Empty)
        {
            if (!textVisible)
            {
                textLabel.gameObject.SetActive(true);
                textVisible = true;
                UpdatePositions();
            }
        }
        else
        {
            if (textVisible)
            {
                textLabel.gameObject.SetActive(false);
                textVisible = false;
                UpdatePositions();
            }
        }

        _text = text;
        // The text is wrapped in a TextMeshPro color tag, so the label shows it in that fixed
        // color.
        textLabel.text = "<#0c5d14>" + text + "</color>";
    }

    /// <summary>
    /// Unlike the other setters it has no early return, so an unchanged price still refreshes the
    /// label and the layout.
    /// </summary>
    public void SetPrice(int price)
    {
        _price = price;
        SetPriceLabel(price);
    }

    private void SetPriceLabel(int price)
    {
        // A price of 0 with useFreeText hides the coin and shows the localized BUTTON/FREE term.
        // With useFreeText off, 0 is shown as a number next to the coin.
        if (price == 0 && _useFreeText)
        {
            coinIcon.gameObject.SetActive(false);
            priceLabel.text = LocalizationManager.GetTermTranslation("BUTTON/FREE");
        }
        else
        {
            coinIcon.gameObject.SetActive(true);
            priceLabel.text = price.ToString();
        }

        UpdatePositions();
    }

    public void SetUseFreeText(bool use)
    {
        if (_useFreeText == use)
        {
            return;
        }

        _useFreeText = use;
        // Reapplies the current price because the free-text rule depends on both values.
        SetPriceLabel(price);
    }
    
    public void SetPrice(int price, CoinType coinType)
    {
        SetPrice(price);
        SetCoinType(coinType);
    }

    public void SetPrice(InGameItemCost cost)
    {
        SetPrice(cost.cost);
        SetCoinType(cost.coinType);
    }

    public void SetCoinType(CoinType coinType)
    {
        if (_coinType == coinType)
        {
            return;
        }

        _coinType = coinType;
        // Soft gets the soft coin sprite, and every other coin type gets the hard one.
        coinIcon.sprite = coinType == CoinType.Soft ? assetManager.GetSprite("Soft Coin Icon") : assetManager.GetSprite("Hard Coin Icon");
    }

    public void SetButtonSize(PurchaseButton.ButtonSize buttonSize)
    {
        if (_buttonSize == buttonSize)
        {
            return;
        }

        _buttonSize = buttonSize;

        // Normal uses the big sprites at scale 0.9 with font size 4.3. Small uses the small
        // sprites at scale 1 with font size 4.
        if (_buttonSize == ButtonSize.Normal)
        {
            bg.sprite = assetManager.GetSprite("ButtonGreenBig");
            bg.transform.localScale = new Vector3(0.9f, 0.9f, 1);
            shadow.sprite = assetManager.GetSprite("ButtonShadowBig");
            shadow.transform.localScale = new Vector3(0.9f, 0.9f, 1);
            priceLabel.fontSize = 4.3f;
        }
        else
        {
            bg.sprite = assetManager.GetSprite("ButtonGreenSmall");
            bg.transform.localScale = Vector3.one;
            shadow.sprite = assetManager.GetSprite("ButtonShadowSmall");
            shadow.transform.localScale = Vector3.one;
            priceLabel.fontSize = 4f;
        }

        Vector2 size;

        if (_buttonSize == PurchaseButton.ButtonSize.Normal)
        {
            size = new Vector2(2.3f, 0.67f);
        }
        else
        {
            size = new Vector2(1.6f, 0.67f);
        }

        // The collider is resized to match, 2.3 by 0.67 for Normal and 1.6 by 0.67 for Small; a
        // BoxCollider2D must be on this object.
        base.GetComponent<BoxCollider2D>().size = size;
        UpdatePositions();
    }

    private void UpdatePositions()
    {
        // The coin layout runs only when a number is shown. The free case only centers the price
        // label and leaves the text label where it was.
        if (_price != 0 || !_useFreeText)
        {
            float priceWidth = Ixtefen.Utils.GetTextWidth(priceLabel, true);
            // Width of the price block is the coin minus its shadow, plus the price text, plus the
            // gap. For example, priceWidth 0.4 with a 0.01 gap gives 0.5 - 0.08 + 0.4 + 0.01 =
            // 0.83.
            float priceContentWidth = coinIconWidth - coinIconShadowWidth + priceWidth + _priceCoinSpace;
            
            // The background's width is converted to this object's local units by dividing out the
            // button's own scale. leftX and rightX are its inner edges after the margins.
            var content = bg.sprite.bounds.size.x / transform.localScale.x;
            var leftX = -content * 0.5f + _contentLeftMargin;
            var rightX = content * 0.5f - _contentRightMargin;

            // Without visible text and with centering on, the block is centered on 0; for 0.83 the
            // icon sits at 0.415 - 0.25 + 0.08 = 0.245. Otherwise the icon is pinned against
            // rightX.
            var coinIconX = (!textVisible && _centerContent) ? priceContentWidth * 0.5f - coinIconWidth * 0.5f + coinIconShadowWidth: rightX - coinIconWidth * 0.5f + coinIconShadowWidth;

            var coinIconPos = new Vector3(coinIconX, defaultIconY, -0.1f);
            coinIcon.transform.localPosition = coinIconPos;
            // The price sits left of the icon. In the example that is 0.245 - 0.21 - 0.2 - 0.01 =
            // -0.175, which puts the label's right edge at 0.025.
            priceLabel.transform.localPosition = new Vector3(coinIconPos.x - (coinIconWidth - coinIconShadowWidth) * 0.5f - priceWidth * 0.5f - _priceCoinSpace, defaultPriceLabelY, -0.1f);

            if (textVisible)
            {
                // The text takes the space left of the price block. With content 2.0, margins of
                // 0.1, a block of 0.83 and a space of 0.025, the width is 0.945 and the center is
                // -0.9 + 0.4725 - 0.0125 = -0.44; the label's rect width is set to match.
                float textWidth = content - _contentLeftMargin - _contentRightMargin - priceContentWidth - _textPriceSpace;
                var textPos = new Vector3(leftX + textWidth * 0.5f - _textPriceSpace * 0.5f, defaultTextLabelY, -0.1f);
                textLabel.transform.localPosition = textPos;
                if (textLabel.rectTransform != null)
                {
                    textLabel.rectTransform.sizeDelta = new Vector2(textWidth, textLabel.rectTransform.rect.height);
                }
            }
        }
        else
        {
            priceLabel.transform.localPosition = new Vector3(0, defaultPriceLabelY, -0.1f);
        }
    }
    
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
        // Base glow scale is 0.9 times the background's scale, which is 0.81 for a Normal button
        // at its default 0.9. Small overrides it to 1 only when enabling.
        Vector3 oldGlowScale = bg.transform.localScale * 0.9f;
        if (enabled)
        {
            if (useGlow)
            {
                string glowName = null;
                if (_buttonSize == ButtonSize.Normal)
                {
                    glowName = "ButtonGlowBig";
                }
                else
                {
                    glowName = "ButtonGlowSmall";
                    oldGlowScale = Vector3.one;
                }

                glow.gameObject.SetActive(true);
                glow.sprite = assetManager.GetSprite(glowName);

                Color glowColor = new Color(1f, 1f, 0.309f, 0.4f);
                glow.color = glowColor;
                // A From tween starts at the given value and runs to the current one, so the glow
                // fades in from alpha 0 to the tint over 0.25 s.
                HOTween.From(glow, 0.25f, new TweenParms().Prop("color", new Color(glowColor.r, glowColor.g, glowColor.b, 0f)).Ease(EaseType.EaseOutSine));

                // The glow is held at twice the base scale and pulses from 2.3 times it, for
                // Normal from 1.863 to 1.62, yoyoing without end.
                glow.transform.localScale = oldGlowScale * 2f;
                HOTween.From(glow.transform, 0.75f, new TweenParms()
                    .Prop("localScale", oldGlowScale * 2f * 1.15f)
                    .Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo));
            }
        }
        else
        {
            // An active glow shrinks to half the base scale over 0.2 s and is then deactivated by
            // OnAttractionAnimDidFinish.
            if (glow.gameObject.activeSelf)
            {
                HOTween.To(glow.transform, 0.2f, new TweenParms().Prop("localScale", oldGlowScale * 0.5f).OnComplete(OnAttractionAnimDidFinish));
            }
        }
    }

    private void OnAttractionAnimDidFinish()
    {
        glow.gameObject.SetActive(false);
    }

    public void SetPriceTextColor(Color c)
    {
        // Compared with a cached color that starts as white, whatever color the label was
        // serialized with.
        if (priceTextColor == c)
        {
            return;
        }

        priceLabel.color = priceTextColor = c;
    }

}
