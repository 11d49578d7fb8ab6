using UnityEngine;
using Holoville.HOTween;

// A glow quad whose strength (its material's alpha) is set from 0 to 1.
public class GlowPlane : MonoBehaviour
{
	private const float animTime = 0.2f;

	private Material material;

	public void SetGlow(float ratio, bool withAnimation)
	{
		if (material == null)
			material = GetComponent<Renderer>().material;

		HOTween.Kill(material);
		Color color = material.color;
		color.a = Mathf.Clamp01(ratio);
		if (withAnimation)
			HOTween.To(material, animTime, new TweenParms().Prop("color", color));
		else
			material.color = color;
	}
}
