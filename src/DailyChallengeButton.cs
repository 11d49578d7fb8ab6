/*
 * Drives a daily-challenge menu button. It asks the daily challenge manager for the status of one
 * level mode, then picks the icon, background sprite, glow, "new" badge and timers to match. Two
 * coroutines run alongside. One refreshes a countdown label every 0.1 seconds toward the
 * gap-inclusive end time. The other checks the plain expire time every second and re-queries the
 * status once that time passes. Language and level-status events are subscribed only while the
 * object is enabled, and they refresh the texts or the status.
 */
using UnityEngine;
using System.Collections;
using HoloUI;
using I2.Loc;

public class DailyChallengeButton : MonoBehaviour {

	DailyChallengeManager _dcManager;
	LevelMode _levelMode;
	DailyChallengeManager.DCStatus _status;

	bool isVisualTimerRunning = false;
	/// <summary>
	/// Both end times are in seconds and are compared against Ixtefen.Utils.GetGMTInSeconds.
	/// </summary>
	long visualEndTime;

	bool isExpireTimerRunning = false;
	long expireTime;

	/// <summary>
	/// Format strings whose placeholder is filled by string.Format in the SetTimerLabelAs methods.
	/// </summary>
	string txtXDays;
	string txtXHours;
	string txtXMinutes;
	string txtXMinute;

	[Header("Linked Objects")]
	public Button button;
	public SpriteRenderer rendererIcon;
	public SpriteRenderer rendererImage;
	public TMPro.TextMeshPro labelTitle1;
	public TMPro.TextMeshPro labelTitle2;
	public TMPro.TextMeshPro labelTimer;
	public TextBadge badge;
	public GameObject glow;

	[Header("Sprites")]
	public Sprite spriteActive;
	public Sprite spriteActiveNinja;
	public Sprite spritePassive;

	public Sprite spritePlayIcon;
	public Sprite spriteLockIcon;
	public Sprite spriteCheckIcon;

	/// <summary>
	/// While true, the button shows the locked look even when the manager reports Active or
	/// Completed.
	/// </summary>
	bool _willUnlock = false;

	/// <summary>
	/// The labels are built here before UpdateButtonStatus has set _levelMode, so the title uses
	/// whatever mode the field holds until then.
	/// </summary>
	void Awake () {
		_dcManager = DataManager.Instance.dailyChallengeManager;
		UpdateTexts ();
		UpdateLabels ();

	}

	public DailyChallengeManager.DCStatus status {
		get {
			return _status;
		}
	}

	/// <summary>
	/// Branch order matters. Error and NotReady are tested before _willUnlock, so a pending unlock
	/// never hides them. The locked look wins over Active and Completed.
	/// </summary>
	public DailyChallengeManager.DCStatus UpdateButtonStatus (LevelMode levelMode) {
		_levelMode = levelMode;
		_status = _dcManager.GetStatus (_levelMode);

		if (_status == DailyChallengeManager.DCStatus.Error) {

			rendererIcon.sprite = null;
			rendererImage.sprite = spritePassive;
			SetNewBadgeVisible (false);
			StopVisualTimer ();
			StopExpireTimer ();

		} else if (_status == DailyChallengeManager.DCStatus.NotReady) {

			rendererIcon.sprite = null;
			rendererImage.sprite = spritePassive;
			SetNewBadgeVisible (false);
			StopVisualTimer ();
			StopExpireTimer ();

		} else if (_willUnlock || _status == DailyChallengeManager.DCStatus.Locked) {

			rendererIcon.sprite = spriteLockIcon;
			rendererImage.sprite = spritePassive;
			SetNewBadgeVisible (false);
			StopVisualTimer ();
			StopExpireTimer ();

		} else if (_status == DailyChallengeManager.DCStatus.Active) {

			rendererIcon.sprite = spritePlayIcon;
			rendererImage.sprite = _levelMode == LevelMode.Casual ? spriteActive : spriteActiveNinja;
			glow.SetActive (true);
			SetNewBadgeVisible (!_dcManager.HasCurrentDailyChallengePlayed (_levelMode));	
			// The label counts to the time with gap, while the status refresh uses the plain
			// expire time, so the two can reach zero at different moments.
			StartVisualTimer (_dcManager.currentDCExpireTimeWithGapInSeconds);
			StartExpireTimer (_dcManager.currentDCExpireTimeInSeconds);

	    } else if (_status == DailyChallengeManager.DCStatus.Completed) {

			rendererIcon.sprite = spriteCheckIcon;
			rendererImage.sprite = spritePassive;
			glow.SetActive (true);
			SetNewBadgeVisible (false);
			StartVisualTimer (_dcManager.currentDCExpireTimeWithGapInSeconds);
			StartExpireTimer (_dcManager.currentDCExpireTimeInSeconds);

		} else if (_status == DailyChallengeManager.DCStatus.WaitingForNewLevels) {

			rendererIcon.sprite = null;
			rendererImage.sprite = _levelMode == LevelMode.Casual ? spriteActive : spriteActiveNinja;
			glow.SetActive (false);
			SetNewBadgeVisible (false);
			StopVisualTimer ();
			StopExpireTimer ();

		}
			

		UpdateLabels ();
		return _status;
	}

	#region Text Handling
	void UpdateTexts() {

		txtXDays 	= LocalizationManager.GetTermTranslation ("GENERAL/X_DAYS");
		txtXHours 	= LocalizationManager.GetTermTranslation ("GENERAL/X_HOURS");
		txtXMinutes = LocalizationManager.GetTermTranslation ("GENERAL/X_MINUTES");
		txtXMinute 	= LocalizationManager.GetTermTranslation ("GENERAL/X_MINUTE");

	}

	void UpdateLabels () {

		labelTitle1.text = LocalizationManager.GetTermTranslation ("LEVEL_MODE/DAILY_CHALLENGE/TITLE_PART_1");
		// Casual selects the MASTER title term; every other mode selects the NINJA one.
		labelTitle2.text = LocalizationManager.GetTermTranslation (_levelMode == LevelMode.Casual ? "LEVEL_MODE/DAILY_CHALLENGE/TITLE_PART_2_MASTER" : "LEVEL_MODE/DAILY_CHALLENGE/TITLE_PART_2_NINJA");

	}

	#endregion

	#region Badge
	/// <summary>
	/// Each call that shows the badge re-inits it and restarts the shaking.
	/// </summary>
	void SetNewBadgeVisible(bool visible) {
		badge.gameObject.SetActive (visible);
		if (visible) {
			badge.Init ("!", 0.35f, new Color (1f, 0.211f, 0.211f), Color.white);
			badge.StartShaking (true, 1f);
		}
	}
	#endregion

	public Vector2 GetSize() {
		Vector3 scale = transform.localScale;
		// The Vector3 converts implicitly to Vector2 and drops z; the base size is 1.26 by 1.46,
		// times the local scale.
		return new Vector3 (1.26f * scale.x, 1.46f * scale.y);
	}

	#region Timer Handling (Visual)
	/// <summary>
	/// The end time and label update even when the timer already runs, so a new end time takes
	/// effect at once without a second coroutine.
	/// </summary>
	void StartVisualTimer (long endTime) {

		visualEndTime = endTime;
		UpdateTimer ();

		if (isVisualTimerRunning) {
			return;
		}

		isVisualTimerRunning = true;

		labelTimer.gameObject.SetActive (true);
		// The coroutine is started by name so that StopCoroutine with the same string can stop it.
		StartCoroutine ("CheckVisualTimer");
	}

	void StopVisualTimer () {
		if (!isVisualTimerRunning) {
			return;
		}

		isVisualTimerRunning = false;

		StopCoroutine ("CheckVisualTimer");
		labelTimer.gameObject.SetActive (false);
	}

	void UpdateTimer() {
		long diff = visualEndTime - Ixtefen.Utils.GetGMTInSeconds ();

		if (diff < 0) {
			diff = 0;
		}

		int allDays;
		int day;
		int totalMinutes;
		Ixtefen.Utils.GetTimeWithDay (diff, out allDays, out day, out totalMinutes);

		// More than one whole day shows days. Exactly one day shows 24 hours. Otherwise a nonzero
		// day value is shown as hours, rounded up when totalMinutes is at least 30, so day 3 with
		// 45 minutes shows 4 and with 10 minutes shows 3. Anything less shows minutes.
		if (allDays > 1) {
			SetTimerLabelAsDays (allDays);
		} else if (allDays == 1 || day >= 1) {
			SetTimerLabelAsHours (allDays == 1 ? 24 : totalMinutes >= 30 ? day + 1 : day);
		} else {
			SetTimerLabelAsMinutes (totalMinutes);
		}

		// At zero the label keeps its last text, then the coroutine stops and the label is hidden.
		if (diff == 0) {
			StopVisualTimer ();
		}
	}

	IEnumerator CheckVisualTimer () {
		while (true) {
			UpdateTimer ();
			yield return StartCoroutine (Ixtefen.Utils.WaitForSecondsIgnoreTimeScale (0.1f));
		}
	}

	void SetTimerLabelAsDays (int days) {
		labelTimer.text = string.Format (txtXDays, days);
	}

	void SetTimerLabelAsHours (int hours) {
		labelTimer.text = string.Format (txtXHours, hours);
	}

	void SetTimerLabelAsMinutes (int minutes) {
		// Only values above 1 use the plural term, so both 0 and 1 use the singular one.
		labelTimer.text = string.Format (minutes > 1 ? txtXMinutes : txtXMinute, minutes);
	}

	#endregion

	#region Timer Handling (Expire)
	/// <summary>
	/// As with the visual timer, a call while running only replaces expireTime.
	/// </summary>
	void StartExpireTimer (long expTime) {

		expireTime = expTime;

		if (isExpireTimerRunning) {
			return;
		}

		isExpireTimerRunning = true;

		StartCoroutine ("CheckExpireTimer");
	}

	void StopExpireTimer () {
		if (!isExpireTimerRunning) {
			return;
		}
		isExpireTimerRunning = false;
		StopCoroutine ("CheckExpireTimer");
	}

	IEnumerator CheckExpireTimer () {
		while (true) {
			long diff = expireTime - Ixtefen.Utils.GetGMTInSeconds ();

			// Once the time has passed, DailyChallengeExpired stops this loop and re-queries the
			// status. That call may start the timer again with the manager's new expire time.
			if (diff < 0) {
				DailyChallengeExpired ();
			}
			yield return StartCoroutine (Ixtefen.Utils.WaitForSecondsIgnoreTimeScale (1f));
		}
	}

	void DailyChallengeExpired () {
		StopExpireTimer ();
		UpdateButtonStatus (_levelMode);
	}

	#endregion

	#region Unlock Animation
	public void UnlockWithAnimation (float delay = 0f) {
		StartCoroutine (_UnlockWithAnimation (delay));
	}

	/// <summary>
	/// The delay uses scaled time, unlike the countdown waits.
	/// </summary>
	IEnumerator _UnlockWithAnimation (float delay) {
		yield return new WaitForSeconds (delay);

		// All three targets come from the scale at this moment. A scale of 1 goes to 1.25, holds
		// 0.75 seconds, drops to 0.9, then returns to 1, with each tween taking 0.15 seconds.
		var t1 = Holoville.HOTween.HOTween.To (transform, 0.15f, new Holoville.HOTween.TweenParms ().Prop ("localScale", transform.localScale + new Vector3 (0.25f, 0.25f, 0f)));
		var t2 = Holoville.HOTween.HOTween.To (transform, 0.15f, new Holoville.HOTween.TweenParms ().Prop ("localScale", transform.localScale - new Vector3 (0.1f, 0.1f, 0f)));
		var t3 = Holoville.HOTween.HOTween.To (transform, 0.15f, new Holoville.HOTween.TweenParms ().Prop ("localScale", transform.localScale));

		var sq = new Holoville.HOTween.Sequence ();
		sq.Append (t1);
		sq.AppendInterval (0.75f);
		sq.Append (t2);
		sq.Append (t3);
		sq.Play ();

		// This runs right after the sequence starts, not when it ends, so the real status appears
		// while the button is still scaling.
		Unlocked (true);

        // The effect is spawned only when both the AssetManager and the asset exist, and it is
        // placed 0.2 below the button.
        AssetManager assetManager = AssetManager.Instance;
        if(assetManager != null) {
            var unlockAnim = assetManager.GetGameObject("Level Mode Unlock Anim");

            if(unlockAnim != null) {
                var anim = Instantiate(unlockAnim);
                Vector3 pos = transform.position;
                pos.y -= 0.2f;
                anim.transform.position = pos; 
            }
        }
    }

    /// <summary>
    /// Visuals don't change here; the flag takes effect on the next UpdateButtonStatus.
    /// </summary>
    public void SetAsWillUnlock() {
		_willUnlock = true;
	}

	public void Unlocked (bool unlocked) {
		_willUnlock = false;
		UpdateButtonStatus (_levelMode);
	}

	#endregion


	public bool isActive {
		get {
			return button.isActive;
		}
		set {
			button.isActive = value;
		}
	}

	void OnLanguageChanged () {
		UpdateTexts ();
		UpdateLabels ();
	}

	/// <summary>
	/// Changes for other level modes are ignored.
	/// </summary>
	void OnUserLevelStatusChanged (string levelSetName, LevelMode levelMode, UserData userData) {
		if (levelMode == _levelMode) {
			UpdateButtonStatus (_levelMode);
		}
	}

	void OnEnable () {
		EventManager.OnLanguageChanged 		+= OnLanguageChanged;
		EventManager.OnUserLevelStatusChanged 		+= OnUserLevelStatusChanged;
	}

	/// <summary>
	/// Both timers stop here, and re-enabling does not restart them until UpdateButtonStatus runs
	/// again.
	/// </summary>
	void OnDisable () {
		UnsubscribeEvent ();
		StopVisualTimer ();
		StopExpireTimer ();
	}

	void OnDestroy () {
		UnsubscribeEvent ();
		StopVisualTimer ();
	}

	/// <summary>
	/// Removing a handler that is not subscribed leaves a C# event unchanged, so calling this from
	/// both OnDisable and OnDestroy is harmless.
	/// </summary>
	void UnsubscribeEvent () {
		EventManager.OnLanguageChanged 		-= OnLanguageChanged;
		EventManager.OnUserLevelStatusChanged 		-= OnUserLevelStatusChanged;
	}

}
