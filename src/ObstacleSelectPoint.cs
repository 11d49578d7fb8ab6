/*
 * A selectable marker button tied to one obstacle. It pops in with a scale tween, pulses three
 * rings while unselected, and reports presses to a receiver object through SendMessage. Selected
 * and Deselected tween a shared alpha and show or hide an ok sign, and UpdateAlpha pushes that
 * alpha into the background colour and the glow material on every tween step. Dissapear stops its
 * tweens, shrinks the marker and destroys it. Awake must cache the colours before any alpha
 * change.
 */
using System;
using miraTo;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine.UI;

public class ObstacleSelectPoint : Button
{
    BaseObstacle _obstacle;

    GameObject touchReceiverObject;
    string touchDownMethodName;

    [Header("Linked Objects")]
    public SpriteRenderer circleBg;
    public SpriteRenderer circleGlow;
    public GameObject okSign;
    public InnerRingAnimation ring1;
    public InnerRingAnimation ring2;
    public InnerRingAnimation ring3;

    /// <summary>
    /// Cached colours: UpdateAlpha overwrites their alpha, while RGB stays as read in Awake.
    /// </summary>
    Color bgColor;
    Color glowColor;

    const float deselectAlpha = 0.4f;
    /// <summary>
    /// The HOTween tweens in Selected and Deselected write this field by name.
    /// </summary>
    [NonSerialized]
    public float _alpha = 1f;

    public BaseObstacle obstacle { get { return _obstacle; } }

    protected override void Awake()
    {
        base.Awake();

        bgColor = circleBg.color;
        glowColor = circleGlow.material.GetColor("_TintColor");
    }

    /// <summary>
    /// The marker starts at zero scale, grows to full size after appearDelay, and starts in the
    /// dimmed 0.4 alpha state.
    /// </summary>
    public void Init(BaseObstacle anObstacle, GameObject touchReceiver, float appearDelay, string touchMethodName = "OnIronEdgeTouched")
    {
        _obstacle = anObstacle;

        touchReceiverObject = touchReceiver;
        touchDownMethodName = touchMethodName;

        transform.localScale = new Vector3(0, 0, 1);
        HOTween.To(transform, 0.3f, new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", new Vector3(1, 1, 1)).Delay(appearDelay).Ease(EaseType.EaseOutBack));

        ring1.Play();
        ring2.Play();
        ring3.Play();

        SetAlpha(deselectAlpha);
    }

    protected override void Update()
    {
        base.Update();
        // Keeps the marker upright in world space whatever its parent's rotation.
        transform.rotation = Quaternion.identity;
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();

        // Sends this marker as the argument; a receiver without the method is ignored.
        if (touchReceiverObject != null && touchDownMethodName != null)
            touchReceiverObject.SendMessage(touchDownMethodName, this, SendMessageOptions.DontRequireReceiver);
    }

    public void Selected()
    {
        // Brightens to full alpha, pops the ok sign in from zero scale, stops the rings and sets
        // isDisabled. Deselected undoes each step.
        HOTween.To(this, 0.3f, new TweenParms().IntId(Config.tweenIdGame).Prop("_alpha", 1f).OnUpdate(new TweenDelegate.TweenCallback(UpdateAlpha)));
        okSign.SetActive(true);
        okSign.transform.localScale = Vector3.zero;
        HOTween.To(okSign.transform, 0.3f, new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", new Vector3(1, 1, 1)));

        ring1.Stop(true);
        ring2.Stop(true);
        ring3.Stop(true);

        isDisabled = true;
    }

    public void Deselected()
    {
        HOTween.To(this, 0.3f, new TweenParms().IntId(Config.tweenIdGame).Prop("_alpha", deselectAlpha).OnUpdate(new TweenDelegate.TweenCallback(UpdateAlpha)));
        // The ok sign is deactivated only after its shrink tween completes.
        HOTween.To(okSign.transform, 0.2f, new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", new Vector3(0, 0, 1)).OnComplete(new TweenDelegate.TweenCallback(CircleDotAnimationDidFinish)));

        ring1.Play();
        ring2.Play();
        ring3.Play();

        isDisabled = false;
    }

    private void SetAlpha(float alpha)
    {
        _alpha = alpha;
        UpdateAlpha();
    }

    private void UpdateAlpha()
    {
        // Both colours get the same alpha; the glow receives it through the material's _TintColor.
        bgColor.a = glowColor.a = _alpha;

        circleBg.color = bgColor;
        circleGlow.material.SetColor("_TintColor", glowColor);
    }

    void CircleDotAnimationDidFinish()
    {
        okSign.SetActive(false);
    }

    public void Dissapear()
    {
        // Killing the tweens on this and on the ok sign stops any running alpha or ok-sign tween,
        // including the deselect callback that would deactivate the ok sign.
        HOTween.Kill(this);
        HOTween.Kill(okSign.transform);
        HOTween.To(transform, 0.3f, new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", new Vector3(0, 0, 1)).Ease(EaseType.EaseInBack).OnComplete(new TweenDelegate.TweenCallback(DestroyGameObject)));
    }

    void DestroyGameObject()
    {
        Destroy(this.gameObject);
    }
}
