/*
 * A text label on a three-part background. The middle piece stretches to fit the text, and the end
 * caps move to the middle's edges. The text setter redoes the layout only when the string changes.
 */
using UnityEngine;
using TMPro;

public class FlexableLabel : MonoBehaviour
{
    private float leftW, rightW, midW;
    
    private string _text;
    public string text
    {
        get { return _text; }
        set
        {
            if(_text != value)
            {
                _text = value;
                SetText(value);
            }
        }
    }
    
    // Linked Objects
    [Header("Linked Objects")]
    public TextMeshPro label;
    public SpriteRenderer bgLeft;
    public SpriteRenderer bgRight;
    public SpriteRenderer bgMid;

    protected virtual void Awake()
    {
        // Caches the sprite widths once; layout depends on these widths.
        leftW = bgLeft.sprite.bounds.size.x;
        rightW = bgRight.sprite.bounds.size.x;
        midW = bgMid.sprite.bounds.size.x;
    }

    // API
    
    public void SetColors(Color bgColor, Color labelColor)
    {
        bgMid.color = bgRight.color = bgLeft.color = bgColor;
        label.color = labelColor;
    }

    // - text must be the same with variable text
    protected void SetText(string text)
    {
        label.text = text;
        
        float labelW = Ixtefen.Utils.GetTextWidth(label, true);
        
        float setW = leftW * 0.25f + rightW * 0.25f + midW;
        // The middle piece never shrinks below its sprite width. Example: label 3, caps 0.5 each
        // and middle 1 give a scale of (3 - 0.4) / 1 = 2.6.
        float midScale = setW > 0.0f ? Mathf.Max((labelW - (leftW + rightW) * 0.4f) / midW, 1.0f) : 0.0f;
        
        bgMid.transform.localScale = new Vector3(midScale, 1.0f, 1.0f);
        float midWidth = midW * midScale;

        Vector3 pos = bgLeft.transform.localPosition;
        // The caps overlap the middle by 0.001 on each side.
        pos.x = -midWidth * 0.5f - leftW * 0.5f + 0.001f;
        bgLeft.transform.localPosition = pos;

        pos = bgRight.transform.localPosition;
        pos.x = midWidth * 0.5f + rightW * 0.5f - 0.001f;
        bgRight.transform.localPosition = pos;
    }
}
