/*
 * The looping pulse around the current part of a daily challenge's part strip. Stop shrinks it
 * away and destroys it.
 */
using UnityEngine;
using Holoville.HOTween;

public class DailyChallengeIndicatorAnim : MonoBehaviour
{
    public float pulseScale = 1.15f;
    public float pulseTime = 0.6f;

    void Start()
    {
        HOTween.To(transform, pulseTime, new TweenParms().Prop("localScale", transform.localScale * pulseScale).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo));
    }

    public void Stop()
    {
        HOTween.Kill(transform);
        HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack).OnComplete(OnStopDidFinish));
    }

    void OnStopDidFinish()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        HOTween.Kill(transform);
    }
}
