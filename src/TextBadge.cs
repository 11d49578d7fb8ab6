/*
 * Shows text on a coloured badge sprite and can loop a bounce-and-squash animation on its
 * transform. StartShaking builds up to two endlessly restarting HOTween sequences: one hops the
 * badge up and back, and the other squashes its scale and restores it. StopShaking kills them. The
 * stored array also serves as the running flag, so repeated starts are ignored until a stop.
 */
using UnityEngine;
using Holoville.HOTween.Core;

public class TextBadge : MonoBehaviour 
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro label;
	public SpriteRenderer badgeRenderer;

	Holoville.HOTween.Sequence[] tweenSeqs;

	public void Init(string text)
	{
		label.text = text;
	}

	public void Init(string text, float scale, Color badgeColor, Color labelColor)
	{
		label.text = text;
		label.faceColor = labelColor;
		badgeRenderer.color = badgeColor;
		// The z scale stays 1, so only the flat sprite and its text are scaled.
		transform.localScale = new Vector3 (scale, scale, 1.0f);
	}

	public void StartShaking(bool fromBottom = true, float delayBetweenAnimation = 1.0f)
	{
		if (tweenSeqs != null)
			return;
		
		tweenSeqs = new Holoville.HOTween.Sequence[2];
		
		if(fromBottom) {
			// The position captured here is where every loop returns, so it should be the badge's
			// rest position when this runs.
			Vector3 pastP = transform.localPosition;
			Holoville.HOTween.Tweener t1 = Holoville.HOTween.HOTween.To(transform, 0.2f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(pastP.x, pastP.y + 0.1f, pastP.z)).Ease(Holoville.HOTween.EaseType.EaseOutQuad));
			Holoville.HOTween.Tweener t2 = Holoville.HOTween.HOTween.To(transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", pastP).Ease(Holoville.HOTween.EaseType.EaseOutBack));
			
			tweenSeqs[0] = new Holoville.HOTween.Sequence();
			tweenSeqs[0].Append(t1);
			tweenSeqs[0].Append(t2);			
			
			tweenSeqs[0].AppendInterval(1.0f);
			
			tweenSeqs[0].loops = -1;
			tweenSeqs[0].loopType = Holoville.HOTween.LoopType.Restart;
			tweenSeqs[0].Play();
		}
		
		// From below, the badge narrows to 90% width and stretches to 110% height; otherwise it
		// swells to 110% width and 115% height. A 2 by 2 badge pulses to 1.8 by 2.2, or to 2.2 by
		// 2.3, before easing back.
		Vector3 p = transform.localScale;
		Holoville.HOTween.Tweener s1 = Holoville.HOTween.HOTween.To(transform, 0.2f, new Holoville.HOTween.TweenParms().Prop("localScale", fromBottom ? new Vector3(p.x * 0.9f, p.y * 1.1f, 1.0f) : new Vector3(p.x * 1.1f, p.y * 1.15f, 1.0f)).Ease(Holoville.HOTween.EaseType.EaseOutQuad));
		Holoville.HOTween.Tweener s2 = Holoville.HOTween.HOTween.To(transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localScale", p).Ease(Holoville.HOTween.EaseType.EaseOutBack));	

		tweenSeqs[1] = new Holoville.HOTween.Sequence();
		tweenSeqs[1].Append(s1);
		tweenSeqs[1].Append(s2);
		
		// Each loop is 0.7 seconds of motion followed by this pause, while the hop loop always
		// pauses 1 second.
		tweenSeqs[1].AppendInterval(delayBetweenAnimation);
		
		tweenSeqs[1].loops = -1;
		tweenSeqs[1].loopType = Holoville.HOTween.LoopType.Restart;
		tweenSeqs[1].Play();
	}

	public void StopShaking()
	{
		if (tweenSeqs == null)
			return;
		
		foreach(Holoville.HOTween.Sequence sequence in tweenSeqs)
		{
			Holoville.HOTween.HOTween.Kill(sequence);
		}
		tweenSeqs = null;
	}
}
