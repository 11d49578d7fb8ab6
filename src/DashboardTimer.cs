/*
 * The energy refill countdown. On enable it fetches the energy timer from MainTimer and starts it
 * if energy is below max. While the timer runs, a coroutine polls it every 0.1 s to write minutes
 * and seconds into a FlexableLabel. Show and Hide fade the label by tweening _alpha. Hide disables
 * the component when the fade ends, which stops polling and the status subscription until Show
 * enables it again.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Config = miraTo.Config;

public class DashboardTimer : MonoBehaviour
{
    private MainTimer mainTimer;
    private InGameItemTimer energyTimer;
    
    private bool isTimerRunning;
    private bool isDark;
    [System.NonSerialized] public float _darkness;
    
    /// <summary>
    /// Starts true so the instant Hide from Dashboard.Init is not skipped.
    /// </summary>
    private bool isVisible = true;
    [System.NonSerialized] public float _alpha = 1.0f;
    private Tweener fadeOutTweener;
    
    private Color oBgColor = new Color(0.168f, 0.0705f, 0.015f, 0.85f);
    private Color oTextColor = Color.white;
    private Color bgColor
    {
        get
        {
            // Example: _darkness 0.35 and _alpha 0.5 scale the background RGB by 0.65 and its
            // alpha to 0.85 × 0.5 = 0.425.
            float darkness = 1.0f - _darkness;
            return new Color(oBgColor.r * darkness, oBgColor.g * darkness, oBgColor.b * darkness, oBgColor.a * _alpha);
        }
    }
    private Color textColor
    {
        get
        {
            float darkness = 1.0f - _darkness;
            return new Color(oTextColor.r * darkness, oTextColor.g * darkness, oTextColor.b * darkness, oTextColor.a * _alpha);
        }
    }

    [Header("Linked Object")]
    public GameObject board;
    public FlexableLabel flexLabel;
    
    void Awake()
    {
        mainTimer = MainTimer.Instance;

        flexLabel.SetColors(bgColor, textColor);
    }

    IEnumerator CheckTimer()
    {
        while(true)
        {
            // Waits before each read, so the label first changes 0.1 s after the loop starts.
            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
        
            int hour, min, sec;
            energyTimer.GetTime(out hour, out min, out sec);
            SetTimerLabel(min, sec);

            if(energyTimer.isTimeUp)
            {
                // Stops only after writing the final value to the label.
                StopTimer();
            }
        }
    }
    
    /// <summary>
    /// A missing timer always ends polling.
    /// </summary>
    void UpdateTimer()
	{
		energyTimer = (InGameItemTimer) mainTimer.GetTimer(InGameItemKeys.GetEnergyKey());
		if(energyTimer != null)
		{
            // checking timer starts
            if(!energyTimer.isRunning)
            {
                InGameItem energyItem = DataManager.Instance.GetInGameItem(InGameItemKeys.GetEnergyKey());
                // Starts the timer only when the energy item exists and its count is below max.
                if(energyItem != null && energyItem.count < energyItem.settings.maxAmount)
                {
                    energyTimer.StartTimer();
                }
            }

			if(energyTimer.isRunning)
			{
                StartTimer();
			}
			else
			{
                StopTimer();
			}
		}
		else
		{
            StopTimer();
		}
	}
    
    void StartTimer()
    {
        if(isTimerRunning)
            return;
        
        isTimerRunning = true;
        
        // Started by name so that StopCoroutine("CheckTimer") in StopTimer can stop it.
        StartCoroutine("CheckTimer");
    }
    
    void StopTimer()
    {
        if(!isTimerRunning)
            return;

        isTimerRunning = false;
        
        StopCoroutine("CheckTimer");
    }

    void SetTimerLabel(int min, int sec)
    {
        // Example: 5 minutes 7 seconds gives "05:07".
        flexLabel.text = min.ToString("D2") + ":" + sec.ToString("D2");
    }
    
    public void SetDarkness(bool dark)
    {
        if(dark == isDark)
            return;

        isDark = dark;
        
        HOTween.To(this,
                   0.3f,
                       new TweenParms().Prop("_darkness", isDark ? 0.35f : 0.0f)
                                       .OnUpdate(UpdateColors));
    }
    
    public void Show(bool withAnimation = true)
    {
        if(isVisible)
            return;
        
        // A fade-out still running would switch the board and the component off after this show.
        if(fadeOutTweener != null)
            HOTween.Kill(fadeOutTweener);
        // Re-enabling fires OnEnable, which rereads the timer and resubscribes before the fade
        // starts.
        enabled = true;
        isVisible = true;
        board.SetActive(true);
        
        if(withAnimation)
        {
            HOTween.To(this,
                       0.25f,
                       new TweenParms().Prop("_alpha", 1.0f)
                                       .OnUpdate(UpdateColors));
        }
        else
        {
            _alpha = 1.0f;
            UpdateColors();
        }
    }
    
    public void Hide(bool withAnimation = true)
    {
        if(!isVisible)
            return;

        // Marked hidden at once; the board and the component switch off only when the fade
        // completes.
        isVisible = false;

        if(withAnimation)
        {
            fadeOutTweener = HOTween.To(this,
                       0.25f,
                       new TweenParms().Prop("_alpha", 0.0f)
                                       .OnUpdate(UpdateColors)
                                       .OnComplete(OnHideAnimationDidFinish));
        }
        else
        {
            _alpha = 0.0f;
            UpdateColors();

            OnHideAnimationDidFinish();
        }
    }

    void UpdateColors()
    {
        flexLabel.SetColors(bgColor, textColor);
    }

    void OnHideAnimationDidFinish()
    {
        board.SetActive(false);
        enabled = false;
    }

    // event handlers //

    void OnTimerStatusChanged(Timer timer, bool status)
    {
        // Only the energy timer's status changes are handled.
        if(timer.name == InGameItemKeys.GetEnergyKey())
        {
            UpdateTimer();
        }
    }

    void OnEnable()
    {
        // Runs after Awake, so mainTimer is already set.
        UpdateTimer();

        EventManager.OnTimerStatusChanged += OnTimerStatusChanged;
    }

    void OnDisable()
    {
        StopTimer();
        
        UnsubscribeEvent();
    }
    
    void OnDestroy()
    {
        StopTimer();

        UnsubscribeEvent();
    }

    void UnsubscribeEvent()
    {
        EventManager.OnTimerStatusChanged -= OnTimerStatusChanged;
    }
}
