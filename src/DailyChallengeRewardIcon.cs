/*
 * Shows one reward in a popup: an icon with an optional count label that bobs idly until it is
 * collected. Init sets sprite, scale, sound and label and starts the idle bob. PlayCollectAnim
 * stops the bob and runs two HOTween sequences side by side, one scaling the whole icon and one
 * flashing a glow copy of its sprite, plus a pop-in of the check mark. Callbacks on the scale
 * steps play the sound and show, then shrink, a glow object. The end of the scale sequence shakes
 * the popup and calls the caller back. The stored tweens and sequences are killed on destroy.
 */
using Holoville.HOTween;
using UnityEngine;

public class DailyChallengeRewardIcon : MonoBehaviour
{
    public delegate void OnAnimationDidFinish();

    #region Private variables
    private Popup                   parentPopup;
    private OnAnimationDidFinish    onCollectAnimDidFinish;    
    private AudioClip               soundFx;

    private Tweener                 idleTweener;
    private Tweener                 glowTweener;
    private Sequence                collectSeq;
    private Sequence                glowSeq;
    #endregion

    [Header("Linked Objects")]
    public SpriteRenderer iconRenderer;
    public SpriteRenderer iconGlowRenderer;
    public Transform checkedIcon;
    public TMPro.TextMeshPro label;
    public GameObject glow;
    public GameObject particle;

    private float soundFxPitch = 1f;
    #region INITIALIZE
    /// <summary>
    /// A count above 0 shows the label as a coloured "x" followed by the number, using TextMeshPro
    /// rich text; 0 or less hides it. iconScale applies only to the icon child, not to this
    /// transform, which the collect animation scales.
    /// </summary>
    public void Init(Sprite iconSprite, AudioClip sound, float soundPitch, int count, float iconScale, Popup popup)
    {
        iconRenderer.sprite = iconSprite;
        iconRenderer.transform.localScale = new Vector3(iconScale, iconScale, 1f);
        soundFx = sound;
		soundFxPitch = soundPitch;
        if (count > 0)
        {
            label.gameObject.SetActive(true);
            label.text = "<#ffd600>x</color>" + count;
        }
        else
        {
            label.gameObject.SetActive(false);
        }
        parentPopup = popup;
        StartIdleAnimation();
    }
    #endregion
	/// <summary>
	/// World-space size of the icon's bounds, so it includes iconScale and any parent scaling.
	/// </summary>
	public Vector2 size { get { return iconRenderer.bounds.size; } }
    #region Animation
    /// <summary>
    /// The scale sequence grows to 1.25 over 0.6 s (glow on, sound), pauses 0.1 s, then returns to
    /// 1 over 0.1 s while the glow shrinks to zero in 0.2 s. That is 0.8 s in all, followed by the
    /// shake and callback. The glow-copy sequence runs 1.3 s, so it is still fading after the
    /// callback.
    /// </summary>
    public void PlayCollectAnim(OnAnimationDidFinish onAnimDidFinish)
    {
        onCollectAnimDidFinish = onAnimDidFinish;
        StopIdleAnimation();
        particle.SetActive(true);

        Tweener iconScaleUpAnim     = HOTween.To(transform, 0.6f, new TweenParms().OnStart(OnIconScaleUpAnimStart).Prop("localScale", new Vector3(1.25f, 1.25f, 1f)).Ease(EaseType.EaseOutSine));
        Tweener iconScaleDownAnim   = HOTween.To(transform, 0.1f, new TweenParms().OnStart(OnIconScaleDownAnimStart).Prop("localScale", Vector3.one).Ease(EaseType.EaseInQuad));

        collectSeq = new Sequence(new SequenceParms().OnComplete(OnCollectAnimDidFinish));
        collectSeq.Append(iconScaleUpAnim);
        collectSeq.AppendInterval(0.1f);
        collectSeq.Append(iconScaleDownAnim);
        collectSeq.Play();

        // The glow copy takes the icon's sprite and scale. It fades to opaque yellow, holds for
        // 0.1 s, then fades to transparent white.
        iconGlowRenderer.sprite = iconRenderer.sprite;
        iconGlowRenderer.gameObject.SetActive(true);
        iconGlowRenderer.transform.localScale = iconRenderer.transform.localScale;
        Tweener glowOpaqueAnim  = HOTween.To(iconGlowRenderer, 0.6f, new TweenParms().Prop("color", new Color(1f, 1f, 0f, 1f)));
        Tweener glowTransAnim   = HOTween.To(iconGlowRenderer, 0.6f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));

        glowSeq = new Sequence(new SequenceParms().OnComplete(OnIconGlowAnimDidFinish));
        glowSeq.Append(glowOpaqueAnim);
        glowSeq.AppendInterval(0.1f);
        glowSeq.Append(glowTransAnim);
        glowSeq.Play();

        checkedIcon.gameObject.SetActive(true);
        // From animates the check mark from zero up to its current scale.
        HOTween.From(checkedIcon, 0.6f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutSine));
        label.gameObject.SetActive(false);
    }
    #endregion

    public void SetColor(Color color, bool withAnimation, float time = 0.2f)
    {
        if (withAnimation)
        {
            HOTween.To(iconRenderer, time, new TweenParms().Prop("color", color));
            HOTween.To(label, time, new TweenParms().Prop("color", color));
        }
        else
        {
            iconRenderer.color = color;
            label.color = color;
        }
    }

    #region Animation Callbacks
    private void OnIconScaleUpAnimStart()
    {                       
        glow.SetActive(true);
        if (soundFx != null)
        {
            SoundManager.Instance.Play(soundFx, soundFxPitch);           
        }
        
    }

    private void OnIconScaleDownAnimStart()
    {
        glowTweener = HOTween.To(glow.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero).OnComplete(OnGlowScaleAnimDidFinish));
    }

    private void OnGlowScaleAnimDidFinish()
    {
        glowTweener = null;
        glow.SetActive(false);
    }

    private void OnIconGlowAnimDidFinish()
    {
        glowSeq = null;
        iconGlowRenderer.gameObject.SetActive(false);
    }

    private void OnCollectAnimDidFinish()
    {
        // The popup is null if Init received none, and the shake is then skipped.
        if (parentPopup != null)
        {
            parentPopup.Shake(0.035f, 0.2f, 0f);
        }
        if (onCollectAnimDidFinish != null)
        {
            onCollectAnimDidFinish();
        }
        collectSeq = null;
    }
    #endregion

    #region Idle animation
    /// <summary>
    /// A second call while bobbing does nothing. The icon moves 0.025 down in local space and back,
    /// 1 s each way, without end. The random start delay of 0 to 0.2 s puts several icons out of
    /// step.
    /// </summary>
    void StartIdleAnimation()
    {
        if (idleTweener != null)
        {
            return;
        }

        Vector3 posAfter = iconRenderer.transform.localPosition;
        posAfter.y -= 0.025f;
        idleTweener = HOTween.To(iconRenderer.transform, 1f, new TweenParms().Delay(Random.Range(0f, 0.2f)).Prop("localPosition", posAfter).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo));
    }

    void StopIdleAnimation()
    {
        if (idleTweener == null)
        {
            return;
        }
        HOTween.Kill(idleTweener);
        idleTweener = null;
    }
    #endregion

    void Kill()
    {
        // Kills the collect and glow-copy sequences, the glow shrink tween and the idle bob,
        // clearing each field.
        if (collectSeq != null)
        {
            HOTween.Kill(collectSeq);
        }
        collectSeq = null;

        if (glowSeq != null)
        {
            HOTween.Kill(glowSeq);
        }
        glowSeq = null;

        if (glowTweener != null)
        {
            HOTween.Kill(glowTweener);
        }
        glowTweener = null;

        StopIdleAnimation();
    }

    void OnDestroy()
    {
        Kill();
    }
}
