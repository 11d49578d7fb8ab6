/*
 * Drives the look of one numbered daily-challenge step marker through the Locked, Current,
 * Completed and Failed states. SetStatus is the single entry point. It either swaps sprite, tint
 * and label at once, or runs a HOTween scale sequence that swaps the skin partway through, shakes
 * the owning popup and then invokes the caller's callback. Init has to run first, because the
 * label number and the popup used for shaking come from it. The Current state also spawns a child
 * effect from a prefab, which is stopped when the marker moves to any other state. OnDestroy kills
 * the tweens on this component and its transform, plus the stored sequence and tweeners.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

public class DailyChallengePartIndicator : MonoBehaviour
{
    /// <summary>
    /// None is only the starting value, so the first SetStatus call with a real state always gets
    /// past the equality check.
    /// </summary>
    public enum Status { None, Locked, Current, Completed, Failed }
    public delegate void OnAnimationComplete();

    private int _number = 0;
    private Status _status = Status.None;
    private Popup _popup = null;
    private Tweener alphaTweener;
    private Tweener glowTweener;
    private Sequence statusSeq;
    private DailyChallengeIndicatorAnim currentAnimation;
    /// <summary>
    /// Holds the callback for the running animated change. ShowUnlockAnimation,
    /// ShowCompleteAnimation and ShowFailAnimation each overwrite it, so a later call replaces the
    /// callback stored by an earlier one. OnStatusAnimationDidFinished invokes it when statusSeq
    /// completes.
    /// </summary>
    private OnAnimationComplete onAnimationComplete;

    /// <summary>
    /// The blink code tweens this by name through HOTween, and UpdateSpriteColor copies it into
    /// spriteRenderer on every update. NonSerialized keeps Unity from saving it with the component.
    /// </summary>
    [System.NonSerialized]
    public Color _spriteColor = Color.white;

    [Header("Linked Objects")]
    public SpriteRenderer spriteRenderer;
    public TMPro.TextMeshPro labelText = null;
    public Transform glow;

    [Header("Sprites")]
    public Sprite spriteWhite;
    public Sprite spriteCompleted;
    public Sprite spriteFailed;

    [Header("Materials")]
    public Material materialAdditiveSprite;

    [Header("Sounds")]
    public AudioClip soundComplete;
    public AudioClip soundFail;
    public AudioClip soundUnlock;

    [Header("Prefabs")]
    public GameObject currentAnimPrefab;

    public void Init(int number, Popup popup)
    {
        _number = number;
        _popup = popup;
    }

    public void SetStatus(Status status, bool withAnimation = true, OnAnimationComplete onAnimComplete = null)
    {
        // Repeating the current state does nothing, so a Current marker never spawns a second
        // effect and no animation replays.
        if (status == _status) return;
        _status = status;
        if (status != Status.Current)
        {
            // Any state other than Current removes the effect spawned for Current.
            StopCurrentAnimation();
        }

        if (status == Status.Locked)
        {
            labelText.gameObject.SetActive(true);
            labelText.text = _number.ToString();

            spriteRenderer.sprite = spriteWhite;
            // Locked uses the plain white sprite with a fixed tint. Current below uses the same
            // sprite with another tint.
            spriteRenderer.color = new Color(0.254f, 0.007f, 0.0f);
        }
        else if (status == Status.Current)
        {
            labelText.gameObject.SetActive(true);
            labelText.text = _number.ToString();

            spriteRenderer.sprite = spriteWhite;
            spriteRenderer.color = new Color(1f, 0.713f, 0.0f);

            // We want to fire the current animation just after the unlock animation did finished, not one parallel to another.
            if (withAnimation)
            {
                // The callback runs when the whole 0.5 s scale sequence ends, while the effect
                // already appears after its first 0.2 s step.
                ShowUnlockAnimation(onAnimComplete);
            }
            else
            {
                // Without animation, the effect appears and the callback runs before SetStatus
                // returns.
                ShowCurrentAnimation(onAnimComplete);
            }
        }
        else if (status == Status.Completed)
        {
            if (!withAnimation)
            {
                // The tween is skipped but the callback is still invoked, so callers get it in
                // both modes.
                ChangeSkinToCompleted();
                if (onAnimComplete != null)
                {
                    onAnimComplete();
                }
            }
            else
            {
                ShowCompleteAnimation(onAnimComplete);
            }
        }
        else if (status == Status.Failed)
        {
            if (!withAnimation)
            {
                ChangeSkinToFailed();
                if (onAnimComplete != null)
                {
                    onAnimComplete();
                }
            }
            else
            {
                ShowFailAnimation(onAnimComplete);
            }
        }
    }

    #region Unlock Animation
    /// <summary>
    /// Scales 1 → 1.2 over 0.2 s, then to 0.9 over 0.15 s, then back to 1 with an overshooting ease
    /// over 0.15 s, 0.5 s in all. The end of the first step shows the glow and the effect, and the
    /// end of the second shakes the popup.
    /// </summary>
    private void ShowUnlockAnimation(OnAnimationComplete onAnimComplete)
    {
        onAnimationComplete = onAnimComplete;
        // localScale tween
        Tweener scaleUpTweener = HOTween.To(transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1f)).Ease(EaseType.EaseOutSine).OnComplete(OnUnlockGlowAndCurrentAnim));
        Tweener scaleDownTweener = HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(0.9f, 0.9f, 1f)).Ease(EaseType.EaseOutSine).OnComplete(ShakeStage));
        Tweener backToIdleTweener = HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBack));

        statusSeq = new Sequence(new SequenceParms().OnComplete(OnStatusAnimationDidFinished));
        statusSeq.Append(scaleUpTweener);
        statusSeq.Append(scaleDownTweener);
        statusSeq.Append(backToIdleTweener);
        statusSeq.Play();

        SoundManager.Instance.Play(soundUnlock);
    }

    /// <summary>
    /// The same glow burst as OnUnlockGlowAndCurrentAnim, without the current effect. The glow
    /// grows to 1.65 while its alpha fades to 0 over 0.5 s, and it is hidden when the fade ends.
    /// </summary>
    private void ShowGlowAnimation()
    {
        glow.gameObject.SetActive(true);
        HOTween.To(glow, 0.5f, new TweenParms().Prop("localScale", new Vector3(1.65f, 1.65f, 1f)).Ease(EaseType.EaseOutSine));
        SpriteRenderer glowRenderer = glow.GetComponent<SpriteRenderer>();
        Color newColor = glowRenderer.color;
        newColor.a = 0f;
        glowTweener = HOTween.To(glowRenderer, 0.5f, new TweenParms().Prop("color", newColor).Ease(EaseType.EaseOutSine)
                                   .OnComplete(OnUnlockGlowDidFinish));
    }

    /// <summary>
    /// Runs as the unlock scale-up step completes. glowTweener keeps the fade tween, whose
    /// completion hides the glow.
    /// </summary>
    private void OnUnlockGlowAndCurrentAnim()
    {
        glow.gameObject.SetActive(true);
        HOTween.To(glow, 0.5f, new TweenParms().Prop("localScale", new Vector3(1.65f, 1.65f, 1f)).Ease(EaseType.EaseOutSine));
        SpriteRenderer glowRenderer = glow.GetComponent<SpriteRenderer>();
        Color newColor = glowRenderer.color;
        newColor.a = 0f;
        glowTweener = HOTween.To(glowRenderer, 0.5f, new TweenParms().Prop("color", newColor).Ease(EaseType.EaseOutSine)
                                   .OnComplete(OnUnlockGlowDidFinish));
        ShowCurrentAnimation();
    }

    private void OnUnlockGlowDidFinish()
    {
        glowTweener = null;
        glow.gameObject.SetActive(false);
    }
    #endregion

    #region Current Animation
    private void ShowCurrentAnimation(OnAnimationComplete onAnimComplete)
    {
        ShowCurrentAnimation();
        if (onAnimComplete != null)
        {
            onAnimComplete();
        }
    }

    private void ShowCurrentAnimation()
    {
        // Spawned as a child so it follows the marker. Assigning parent keeps world scale, hence
        // the reset of localScale to one afterwards. The z of -0.15 offsets it in depth from the
        // marker sprite.
        currentAnimation = Instantiate(currentAnimPrefab).GetComponent<DailyChallengeIndicatorAnim>();
        currentAnimation.transform.parent = transform;
        currentAnimation.transform.localPosition = new Vector3(0f, 0f, -0.15f);
        currentAnimation.transform.localScale = Vector3.one;
    }

    private void StopCurrentAnimation()
    {
        // Null-checked so every non-Current SetStatus can call it. Clearing the reference makes a
        // second call do nothing.
        if(currentAnimation != null)
        {
            currentAnimation.Stop();
            currentAnimation = null;
        }
    }
    #endregion

    #region Complete Animation
    /// <summary>
    /// Scales 1 → 1.25 over 0.3 s and switches to the completed sprite at the peak. It then returns
    /// to 1 over 0.1 s and shakes the popup, 0.4 s in all before the stored callback runs. The
    /// sound starts at once.
    /// </summary>
    private void ShowCompleteAnimation(OnAnimationComplete onAnimComplete)
    {
        onAnimationComplete = onAnimComplete;
        // localScale tween
        Tweener scaleUpTweener = HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1.25f, 1.25f, 1f)).Ease(EaseType.EaseOutQuad)
                                        .OnComplete(ChangeSkinToCompleted));
        Tweener scaleDownTweener = HOTween.To(transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseInSine)
                                          .OnComplete(ShakeStage));
        
        statusSeq = new Sequence(new SequenceParms().OnComplete(OnStatusAnimationDidFinished));
        statusSeq.Append(scaleUpTweener);
        statusSeq.Append(scaleDownTweener);
        statusSeq.Play();

        SoundManager.Instance.Play(soundComplete);
    }

    private void ChangeSkinToCompleted()
    {
        // The completed sprite replaces the number, so the label is hidden and the tint is reset
        // to white so the sprite's own colours show.
        labelText.gameObject.SetActive(false);

        spriteRenderer.sprite = spriteCompleted;
        spriteRenderer.color = Color.white;
    }
    #endregion

    #region Failed animation
    /// <summary>
    /// Same timing as the completed path, with the failed sprite and sound. Only the easing curves
    /// differ.
    /// </summary>
    private void ShowFailAnimation(OnAnimationComplete onAnimComplete)
    {
        onAnimationComplete = onAnimComplete;
        // localScale tween
        Tweener scaleUpTweener = HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1.25f, 1.25f, 1f)).Ease(EaseType.EaseOutSine)
                                        .OnComplete(ChangeSkinToFailed));
        Tweener scaleDownTweener = HOTween.To(transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseInQuad)
                                          .OnComplete(ShakeStage));
        statusSeq = new Sequence(new SequenceParms().OnComplete(OnStatusAnimationDidFinished));
        statusSeq.Append(scaleUpTweener);
        statusSeq.Append(scaleDownTweener);
        statusSeq.Play();

        SoundManager.Instance.Play(soundFail);
    }

    private void ChangeSkinToFailed()
    {
        labelText.gameObject.SetActive(false);

        spriteRenderer.sprite = spriteFailed;
        spriteRenderer.color = Color.white;
    }
    #endregion

    private void OnStatusAnimationDidFinished()
    {
        // Cleared before the callback, so a sequence that the callback starts on this marker is
        // not wiped afterwards.
        statusSeq = null;
        if (onAnimationComplete != null)
        {
            onAnimationComplete();
        }
    }

    private void ShakeStage()
    {
        // Needs the popup passed to Init. Every animated change calls this at the end of its
        // scale-down step.
        _popup.Shake(0.075f, 0.35f, 0f);
    }

    #region Blinking animation
    /// <summary>
    /// Ping-pongs alpha between its current value and 0.55 every 0.75 s with no end. The tween
    /// moves _spriteColor, and UpdateSpriteColor copies it to the renderer.
    /// </summary>
    private void StartBlinkSprite()
    {
        Color newColor = spriteRenderer.color;
        newColor.a = 0.55f;
        alphaTweener = HOTween.To(this, 0.75f, new TweenParms().Prop("_spriteColor", newColor)
                                  .OnUpdate(UpdateSpriteColor).Loops(-1, LoopType.Yoyo)
                                  .UpdateType(UpdateType.Update));
    }

    private void StopBlinkSprite()
    {
        StopAlphaTweener();
    }

    /// <summary>
    /// Does nothing when no blink tween is stored. Otherwise, after a 0.25 s delay, it fades alpha
    /// back to 1 over 0.25 s and clears alphaTweener when done.
    /// </summary>
    private void StopAlphaTweener()
    {
        if (alphaTweener == null)
        {
            return;
        }

        Color newColor = spriteRenderer.color;
        newColor.a = 1f;
        alphaTweener = HOTween.To(this, 0.25f, new TweenParms().Delay(0.25f).Prop("_spriteColor", newColor)
                                  .OnUpdate(UpdateSpriteColor)
                                  .OnComplete(OnStopAlphaAnimDidFinish));
    }

    private void OnStopAlphaAnimDidFinish()
    {
        alphaTweener = null;
    }

    private void UpdateSpriteColor()
    {
        spriteRenderer.color = _spriteColor;
    }
    #endregion

    private void Kill()
    {
        // Kills the tweens that target this component (the _spriteColor ones) and its transform
        // (the scale steps). The stored sequence and tweeners are then killed and each field is
        // nulled.
        HOTween.Kill(this);
        HOTween.Kill(transform);

        if (statusSeq != null)
        {
            HOTween.Kill(statusSeq);
        }
        statusSeq = null;

        if (alphaTweener != null)
        {
            HOTween.Kill(alphaTweener);
        }
        alphaTweener = null;

        if (glowTweener != null)
        {
            HOTween.Kill(glowTweener);
        }
        glowTweener = null;
    }

    void OnDestroy()
    {
        Kill();
    }
}
