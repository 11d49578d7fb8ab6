/*
 * One good on the special offer popup: its picture and, unless the label colour is None, an "xN"
 * count under it. SpecialOfferContent lines the icons up by their size.
 */
using UnityEngine;

public class StoreOfferIcon : MonoBehaviour
{
    public enum LabelColor
    {
        None,
        Black,
        Brown
    }

    [Header("Linked Objects")]
    public SpriteRenderer iconRenderer;
    public TMPro.TextMeshPro label;

    public Color blackColor = new Color(0.1f, 0.1f, 0.1f);
    public Color brownColor = new Color(0.36f, 0.2f, 0.07f);

    public void Init(Sprite sprite, int count, LabelColor labelColor)
    {
        iconRenderer.sprite = sprite;

        label.gameObject.SetActive(labelColor != LabelColor.None);
        label.text = "x" + count;
        label.color = labelColor == LabelColor.Brown ? brownColor : blackColor;
    }

    /// <summary>
    /// The picture's size before SetIconScale.
    /// </summary>
    public Vector2 size
    {
        get { return iconRenderer.sprite != null ? (Vector2)iconRenderer.sprite.bounds.size : Vector2.one; }
    }

    public void SetIconScale(float scale)
    {
        iconRenderer.transform.localScale = new Vector3(scale, scale, 1f);
    }

    public void SetLabelScale(float scale)
    {
        label.transform.localScale = new Vector3(scale, scale, 1f);
    }
}
