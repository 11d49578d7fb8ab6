/*
 * Shows a price label, optionally with a crossed-out old price. When an old price exists, a
 * Vectrosity line is drawn diagonally across that label. Otherwise, the old label is hidden and
 * the new label moves to y 0 with a taller rect and a 4.5 maximum font size.
 */
using Ixtefen;
using UnityEngine;
using Vectrosity;

public class RealAndNewPriceTag : MonoBehaviour
{
  //OUTLETS
  [Header("Linked Objects")]
  public TMPro.TextMeshPro realPriceLabel;
  public TMPro.TextMeshPro newPriceLabel;

  [Header("Materails")]
  public Material priceOverLineMaterial;

  public void Init(PurchasableItem realPriceItem, PurchasableItem newPriceItem)
  {
    if (realPriceItem != null)
    {
      Utils.SetPriceString(realPriceItem, realPriceLabel);

      float textWidth = Utils.GetTextWidth(realPriceLabel, true);
      float textHeight = realPriceLabel.rectTransform.rect.height;

      Vector3 pos = realPriceLabel.transform.position;
      // Runs from lower left to upper right, 10% past the text on each side and across 80% of the
      // rect's height, 0.01 nearer on z. For example, text 2 units wide gives a line spanning 2.2.
      Vector3[] points = new Vector3[2] {
        new Vector3(pos.x - textWidth * 0.55f, pos.y - textHeight * 0.4f, pos.z - 0.01f),
        new Vector3(pos.x + textWidth * 0.55f, pos.y + textHeight * 0.4f, pos.z - 0.01f)
      };
      // Line width scales with screen width: 1080 pixels gives 5.4. Layer, parent and sorting are
      // copied from the label so the line draws with it.
      VectorLine vectorLine = new VectorLine("Old Price Line", points, priceOverLineMaterial, Screen.width / 200.0f, LineType.Continuous, Joins.Weld);
      vectorLine.layer = gameObject.layer;
      vectorLine.vectorObject.transform.parent = transform;
      vectorLine.sortingOrder = realPriceLabel.sortingOrder;
      vectorLine.sortingLayerID = realPriceLabel.sortingLayerID;
      vectorLine.Draw3D();
    }
    else
    {
      realPriceLabel.gameObject.SetActive(false);

      Vector3 labelPos = newPriceLabel.transform.localPosition;
      labelPos.y = 0f;

      newPriceLabel.transform.localPosition = labelPos;
      newPriceLabel.rectTransform.sizeDelta = new Vector2(newPriceLabel.rectTransform.rect.width, 0.75f);
      newPriceLabel.fontSizeMax = 4.5f;
    }

    Utils.SetPriceString(newPriceItem, newPriceLabel);
  }
}
