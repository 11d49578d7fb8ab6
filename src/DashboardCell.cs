/*
 * One counter cell of the bar: an icon, a short or long background, text or image content, and a
 * Plus button. Awake caches the button material and the Animator, then lays out the children.
 * SetLongBg redoes the layout for the wider background and resizes the label and the button's
 * touch area. Animated content changes only fire an Animator trigger, and the new text appears
 * when OnUpdateContentText runs. Dark mode tweens _darkness and tints the button material.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

public class DashboardCell : MonoBehaviour
{
    public enum AnimationType
    {
        None,
        Increase,
        Decrease
    }

    private Material buttonMaterial;
    
    private bool isDarkModeEnabled;
    /// <summary>
    /// Public so HOTween can tween it by name, and NonSerialized so it stays out of the inspector.
    /// </summary>
    [System.NonSerialized] public float _darkness;
    
    private bool usesLongBg;

	private bool isActive = true;
    private Color color = Color.white;

    private Animator animator;

    /// <summary>
    /// Holds the pending text for animated changes until OnUpdateContentText applies it.
    /// </summary>
    private string contentText;

    [Header("Sprites")]
    public Sprite iconSprite;
    public Sprite iconGlowSprite;
    public Sprite bgSprite;
    public Sprite longBgSprite;

    [Header("Linked Object")]
    public SpriteRenderer icon;
    public SpriteRenderer iconGlow;
    public SpriteRenderer contentImage;
    public TextMeshPro contentLabel;
    public Button button;
    public SpriteRenderer bg;
    
    /// <summary>
    /// These paddings are negative, so the icon, button and label overlap the background edges by
    /// these amounts.
    /// </summary>
    private const float iconPadding = -0.125f;
    private const float buttonPadding = -0.026f;
    private const float labelPadding = -0.25f;

    public string cellName;
    public Dashboard dashboard;

    public float currentWidth
    {
        get { return GetWidth(usesLongBg); }
    }

	void Awake ()
    {
        icon.sprite = iconSprite;
        iconGlow.sprite = iconGlowSprite;

        buttonMaterial = button.GetComponent<Renderer>().material;
        animator = GetComponent<Animator>();

        UpdateScene();
    }

    /// <summary>
    /// Increase and Decrease only set an Animator trigger. The label keeps its old text, and stays
    /// hidden if sprite mode hid it, until OnUpdateContentText copies contentText into it.
    /// </summary>
    public void SetContent(string text, AnimationType animationType)
    {
        contentText = text;

        contentImage.gameObject.SetActive(false);

        if(animationType == AnimationType.None)
        {
            contentLabel.gameObject.SetActive(true);

            contentLabel.text = text;
        }
        else if(animationType == AnimationType.Increase)
        {
            animator.SetTrigger("Increase");
        }
        else if(animationType == AnimationType.Decrease)
        {
            animator.SetTrigger("Decrease");
        }
    }

    void OnUpdateContentText()
    {
        contentLabel.gameObject.SetActive(true);

        contentLabel.text = contentText;
    }

    /// <summary>
    /// Sprite mode clears and hides the label, so content reads null until text is set again.
    /// </summary>
    public void SetContent(Sprite sprite)
    {
        contentImage.gameObject.SetActive(true);
        contentImage.sprite = sprite;

        contentLabel.text = null;
        contentLabel.gameObject.SetActive(false);
    }
    
    public string content
    {
        get { return contentLabel.text; }
    }

	/// <summary>
	/// Only gates the button and On_ButtonUp; the look is changed separately by SetDarkModeEnabled.
	/// </summary>
	public void SetActive(bool active)
	{
        if(isActive == active)
            return;

		isActive = active;
		button.isActive = active;
	}
    
    public void SetDarkModeEnabled(bool enabled)
    {
        if(enabled == isDarkModeEnabled)
            return;

        isDarkModeEnabled = enabled;

        // Example: enabling tweens _darkness to 0.35 over 0.3 s, ending at a grey of 0.65 on the
        // button.
        HOTween.To(this,
                   0.3f,
                       new TweenParms().Prop("_darkness", enabled ? 0.35f : 0.0f)
                                       .OnUpdate(UpdateDarkness));
    }

    public void SetLongBg(bool longBg)
    {
        // There is no change check, so the layout is always redone.
        usesLongBg = longBg;
        bg.sprite = longBg ? longBgSprite : bgSprite;
        
        UpdateScene();
    }

    /// <summary>
    /// Each half of the cell is the larger of "half icon or button + half background + padding" and
    /// "half background". Example: background 2, icon 0.6, button 0.5 and scale 1 give max(1.175,
    /// 1) + max(1.224, 1) = 2.399.
    /// </summary>
    public float GetWidth(bool longBg)
    {
        float bgSide = (longBg ? longBgSprite.bounds.size.x : bgSprite.bounds.size.x) * 0.5f;

        return (Mathf.Max(iconSprite.bounds.size.x * 0.5f + bgSide + iconPadding, bgSide)
                + Mathf.Max(button.size.x * 0.5f / transform.localScale.x + bgSide + buttonPadding, bgSide)) * transform.localScale.x;
    }

    void UpdateScene()
    {
        float side = (usesLongBg ? longBgSprite.bounds.size.x : bgSprite.bounds.size.x) * 0.5f;
        // The children are placed in the cell's own units, so the width is taken unscaled.
        float w = GetWidth(usesLongBg) / transform.localScale.x;
        
        Vector3 bgPos = bg.transform.localPosition;
        // This puts the icon's centre at -w/2 + iconWidth/2, so the icon's left edge lands on the
        // cell's left edge.
        bgPos.x = -w * 0.5f + iconSprite.bounds.size.x * 0.5f + iconPadding + side;
        bg.transform.localPosition = bgPos;

        Vector3 pos = icon.transform.localPosition;
        pos.x = bgPos.x - side - iconPadding;
        icon.transform.localPosition = pos;
        
        pos = button.transform.localPosition;
        pos.x = bgPos.x + side + buttonPadding;
        button.transform.localPosition = pos;
        
        pos = contentLabel.transform.localPosition;
        pos.x = bgPos.x + side + labelPadding;
        contentLabel.transform.localPosition = pos;
        
        // Label width, font cap and touch box are fixed per background, so changing the background
        // sprites needs matching values here.
        if(!usesLongBg)
        {
            contentLabel.rectTransform.sizeDelta = new Vector2(0.6f, contentLabel.rectTransform.rect.height);
            contentLabel.fontSizeMax = 2.25f;

            BoxCollider2D boxCollider = button.GetComponent<BoxCollider2D>();
            boxCollider.offset = new Vector2(-0.63f, 0.0f);
            boxCollider.size = new Vector2(1.66f, 0.53f);
        }
        else
        {
            contentLabel.rectTransform.sizeDelta = new Vector2(0.88f, contentLabel.rectTransform.rect.height);
            contentLabel.fontSizeMax = 2.9f;

            BoxCollider2D boxCollider = button.GetComponent<BoxCollider2D>();
            boxCollider.offset = new Vector2(-0.85f, 0.0f);
            boxCollider.size = new Vector2(2.06f, 0.53f);
        }
    }
    
    void UpdateDarkness()
    {
        // The RGB channels are all set to 1 - darkness; alpha stays at 1.
        color.r = color.g = color.b = 1.0f - _darkness;
        buttonMaterial.color = color;
    }
    
    void On_ButtonUp(Button button)
    {
        // Only the button named "Plus" forwards, passing this cell's cellName to the dashboard.
        if(!isActive) return;
        
        if(button.buttonName == "Plus")
		{
            dashboard.OnCellButtonPressed(cellName);
		}
    }
}
