/*
 * Lays out and animates a row of step markers and two link sprites for the current daily-challenge
 * part. Init records the manager, popup, part index and level mode, and sets every marker and link
 * at once without animation. ShowAnimation asks the manager for the current part's result. After a
 * 1-second wait, it animates that part's marker to Completed or Failed; a completion also animates
 * the next link and unlocks the next marker. Each stage is chained through the markers' completion
 * callbacks, and the public delegates report start and end to the owner.
 */
using System.Collections;
using Ixtefen;
using UnityEngine;

public class DailyChallengeParts : MonoBehaviour
{
    public delegate void OnPartAnimationAction();

    #region Private variables
    private DailyChallengeManager dcManager;
    private Popup parentPopup;  
    private LevelMode levelMode = LevelMode.Casual;

    /// <summary>
    /// Makes ShowAnimation run once per component unless it is forced.
    /// </summary>
    private bool didFirstAnimationPlay  = false;
    private int currentPart = 0;
    #endregion
    [Header("Linked Objects")]
    public DailyChallengePartIndicator[] indicators;
    public SpriteRenderer[] linkRenderers;
    public Animator[] linkAnimators;

    [Header("Sprites")]
    public Sprite line1CurrentSprite;
    public Sprite line1CompleteSprite;
    public Sprite line2CurrentSprite;
    public Sprite line2CompleteSprite;

    public OnPartAnimationAction onPartCompleteStart;
    public OnPartAnimationAction onPartCompleteDidFinish;
    public OnPartAnimationAction onPartFailAnimStart;
    public OnPartAnimationAction onPartFailAnimDidFinish;

    public void Init(DailyChallengeManager manager, Popup popup, int currentPartNumber, LevelMode currentLevelMode)
    {
        dcManager       = manager;
        parentPopup     = popup;
        currentPart     = currentPartNumber;
        levelMode       = currentLevelMode;

        InitIndicators(currentPartNumber);
    }

    #region Utilities
    /// <summary>
    /// Marker i shows number i + 1. Indices before current become Completed, current becomes
    /// Current and later ones Locked, all without animation. For current 1 with three markers this
    /// gives Completed, Current, Locked. A negative current leaves every marker Locked, and markers
    /// already in the target state ignore the call.
    /// </summary>
    private void InitIndicators(int current)
    {
        for (int i = 0; i < indicators.Length; ++i)
        {
            DailyChallengePartIndicator indicator = indicators[i];
            indicator.Init(i + 1, parentPopup);
            if (i == current)
            {
                indicator.SetStatus(DailyChallengePartIndicator.Status.Current, false);
            }
            else if (i < current)
            {
                indicator.SetStatus(DailyChallengePartIndicator.Status.Completed, false);
            }
            else
            {
                indicator.SetStatus(DailyChallengePartIndicator.Status.Locked, false);
            }
        }
        UpdateLinks(current, false);
    }

    /// <summary>
    /// Needs at least two entries in linkAnimators and in linkRenderers. Current 1 animates or
    /// shows link 0 with its current sprite and blanks link 1. Current 2 completes link 0 and
    /// animates or shows link 1. Above 2, both links are complete. At 0 or less, both sprites are
    /// blanked and the animators are left as they were.
    /// </summary>
    private void UpdateLinks(int current, bool withAnimation)
    {
        if (current > 2)
        {
            linkAnimators[0].enabled = false;
            linkRenderers[0].sprite = line1CompleteSprite;

            linkAnimators[1].enabled = false;
            linkRenderers[1].sprite = line2CompleteSprite;
        }
        else if (current == 2)
        {
            linkAnimators[0].enabled = false;
            linkRenderers[0].sprite = line1CompleteSprite;

            if (withAnimation)
            {
                linkAnimators[1].enabled = true;
                linkAnimators[1].SetTrigger("Right");
            }
            else
            {
                linkAnimators[1].enabled = false;
                linkRenderers[1].sprite = line2CurrentSprite;
            }
        }
        else if (current == 1)
        {
            if (withAnimation)
            {
                linkAnimators[0].enabled = true;
                linkAnimators[0].SetTrigger("Left");
            }
            else
            {
                linkAnimators[0].enabled = false;
                linkRenderers[0].sprite = line1CurrentSprite;
            }
            
            linkAnimators[1].enabled = false;
            linkRenderers[1].sprite = null;
        }
        else
        {
            linkRenderers[0].sprite = null;
            linkRenderers[1].sprite = null;
        }
    }
    #endregion

    public void ShowAnimation(bool forceToPlay = false)
    {
        if (didFirstAnimationPlay && !forceToPlay)
        {
            return;
        }
        didFirstAnimationPlay = true;

        DailyChallengeManager.DCPartStatus status = dcManager.GetCurrentPartStatus(levelMode);

        // A negative part or an unset result resets to the first part and plays its unlock. With
        // Init given -1 every marker starts Locked, so the unlock shows. A marker that is already
        // Current ignores the repeat.
        if (currentPart < 0 || status == DailyChallengeManager.DCPartStatus.NotSetted)
        {
            currentPart = 0;
            indicators[currentPart].SetStatus(DailyChallengePartIndicator.Status.Current, true);
        }
        else if (status == DailyChallengeManager.DCPartStatus.Completed)
        {
            StartCoroutine(ShowPartCompleteAnimation(1f));
        }
        else if (status == DailyChallengeManager.DCPartStatus.Failed || status == DailyChallengeManager.DCPartStatus.UserLeft)
        {
            StartCoroutine(ShowPartFailedAnimation(1f));
        }
    }

    #region Part Complete animation
    IEnumerator ShowPartCompleteAnimation(float delay)
    {
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        // Re-applies the static layout, then animates only the current marker. onPartCompleteStart
        // fires right after the animation starts, not when it ends.
        InitIndicators(currentPart);
        indicators[currentPart].SetStatus(DailyChallengePartIndicator.Status.Completed, true, OnPartCompleteAnimDidFinish);
        if (onPartCompleteStart != null)
        {
            onPartCompleteStart();
        }
    }

    private void OnPartCompleteAnimDidFinish()
    {
        // currentPart is not advanced; the link for the next index animates instead. For example,
        // part 0 triggers "Left" on link 0, and part 1 triggers "Right" on link 1.
        UpdateLinks(currentPart + 1, true);
        // On the last part no marker is unlocked and the finish delegate fires at once. Otherwise
        // it fires after the next marker's unlock animation.
        if (currentPart + 1 < indicators.Length)
        {
            StartCoroutine(ShowNewPartAnimation(0.2f));
        }
        else
        {
            if (onPartCompleteDidFinish != null)
            {
                onPartCompleteDidFinish();
            }
        }
    }

    IEnumerator ShowNewPartAnimation(float delay)
    {
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        indicators[currentPart + 1].SetStatus(DailyChallengePartIndicator.Status.Current, true, OnNewPartAnimationDidFinish);
    }

    private void OnNewPartAnimationDidFinish()
    {
        if (onPartCompleteDidFinish != null)
        {
            onPartCompleteDidFinish();
        }
    }
    #endregion

    #region Part Fail animation
    IEnumerator ShowPartFailedAnimation(float delay)
    {
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        InitIndicators(currentPart);
        // A failure animates only this marker; no link or later marker changes.
        indicators[currentPart].SetStatus(DailyChallengePartIndicator.Status.Failed, true, OnPartFailedAnimationDidFinish);
        if (onPartFailAnimStart != null)
        {
            onPartFailAnimStart();
        }     
    }

    private void OnPartFailedAnimationDidFinish()
    {
        if (onPartFailAnimDidFinish != null)
        {
            onPartFailAnimDidFinish();
        }
    }
    #endregion
}
