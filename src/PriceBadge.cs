/*
 * Fills a badge's text label, optionally also setting its size and badge and label colors.
 */
using UnityEngine;

public class PriceBadge : MonoBehaviour
{
    [Header("Linked Objects")]
    public TMPro.TextMeshPro label;

    public SpriteRenderer badgeRenderer;

    public void Init(string text)
    {
        label.text = text;
    }

    public void Init(string text, float scale, Color badgeColor, Color labelColor)
    {
        label.text = text;
        label.faceColor = labelColor;
        badgeRenderer.color = badgeColor;
        // Only X and Y scale; Z stays 1.
        transform.localScale = new Vector3(scale, scale, 1);
    }
}
