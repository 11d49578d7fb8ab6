/*
 * A light of the map's darkness (ninja) mode: a sprite that fades in with Show and out with Hide,
 * after a delay, and is switched off once it has faded out.
 */
using UnityEngine;
using Holoville.HOTween;

public class MapLight : MonoBehaviour
{
    public float fadeTime = 1f;

    private SpriteRenderer spriteRenderer;
    private float alpha;

    public void Show(bool withAnimation, float delay)
    {
        gameObject.SetActive(true);
        Fade(true, withAnimation, delay);
    }

    public void Hide(bool withAnimation, float delay)
    {
        Fade(false, withAnimation, delay);
    }

    void Fade(bool visible, bool withAnimation, float delay)
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                gameObject.SetActive(visible);
                return;
            }
            // The authored alpha is the lit value.
            alpha = spriteRenderer.color.a;
        }

        HOTween.Kill(spriteRenderer);

        var color = spriteRenderer.color;
        color.a = visible ? alpha : 0f;

        if (withAnimation && gameObject.activeInHierarchy)
        {
            var parms = new TweenParms().Prop("color", color).Delay(delay).Ease(EaseType.EaseInOutSine);
            if (!visible)
                parms.OnComplete(OnFadeOutDidFinish);
            HOTween.To(spriteRenderer, fadeTime, parms);
        }
        else
        {
            spriteRenderer.color = color;
            gameObject.SetActive(visible);
        }
    }

    void OnFadeOutDidFinish()
    {
        gameObject.SetActive(false);
    }
}
