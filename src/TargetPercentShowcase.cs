using UnityEngine;
using TMPro;

// The bar in a helper popup that shows how far the stage is: the shape left against its target, or
// the boss's hit points left.
public class TargetPercentShowcase : MonoBehaviour
{
	[Header("Linked Objects")]
	public Transform bar;			// the fill, scaled along x from its left end
	public Transform targetMark;
	public TextMeshPro label;

	public float width = 3f;

	public void InitBambooBar(float shapePercent, float targetPercent)
	{
		SetBar(shapePercent);
		if (targetMark != null) {
			targetMark.gameObject.SetActive(true);
			Vector3 pos = targetMark.localPosition;
			pos.x = width * (Mathf.Clamp01(targetPercent) - 0.5f);
			targetMark.localPosition = pos;
		}
	}

	public void InitHitPointBar(float leftPercent)
	{
		SetBar(leftPercent);
		if (targetMark != null)
			targetMark.gameObject.SetActive(false);
	}

	private void SetBar(float percent)
	{
		percent = Mathf.Clamp01(percent);
		if (bar != null) {
			Vector3 scale = bar.localScale;
			scale.x = percent;
			bar.localScale = scale;
		}
		if (label != null)
			label.text = Mathf.RoundToInt(percent * 100f) + "%";
	}
}
