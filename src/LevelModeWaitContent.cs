using UnityEngine;
using System.Collections;

public class LevelModeWaitContent : PopupContent {
	private bool isTimerRunning;
	private long _endTime;
	private string txtDesc;

	[Header("Linked Objects")]
	public SpriteRenderer imageRenderer;
	public TMPro.TextMeshPro labelTitle;
	public TMPro.TextMeshPro labelDesc;
	public StandardButton buttonOk;

	[Header("Sprites")]
	public Sprite spriteNinjaMode;
	public Sprite spriteSpecialEvent;

	[Header("Prefabs")]
	public GameObject prefabDailyChallengeImage;

	/// <summary>
	/// Sets the localized OK text and countdown format, then picks the visual by level set: the
	/// main set and any unrecognized set get a sprite, while the daily-challenge set clears the
	/// sprite, sets the titles and spawns a DailyChallengeImage. Finally it starts the countdown to
	/// expireTime.
	/// </summary>
	public void Init(string levelSetName, LevelMode levelMode, long expireTime){
		buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
		txtDesc = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/DAILY_CHALLENGE/NEW_LEVELS_SOON_DESC_XX_YY");

		if(levelSetName == Level.mainLevelSetName){
			imageRenderer.sprite = spriteNinjaMode;
		} else if(levelSetName == DailyChallenge.generalSetName){
			popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/SOON_TITLE"));
			labelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/DAILY_CHALLENGE/TITLE");
			imageRenderer.sprite = null;

			GameObject dailyChallengeImageObj = Instantiate(prefabDailyChallengeImage);
			// Parenting to this content makes the localPosition below relative to the popup, so
			// the image moves and is destroyed with it.
			dailyChallengeImageObj.transform.parent = transform;
			dailyChallengeImageObj.transform.localPosition = new Vector3(-1.288f, 0.05f, 0f);

			DailyChallengeImage dailyChallengeImage = dailyChallengeImageObj.GetComponent<DailyChallengeImage>();
			dailyChallengeImage.Init(levelMode);
		} else{
			imageRenderer.sprite = spriteSpecialEvent;
		}

		StartTimer(expireTime);
	}

	private void On_ButtonUp(StandardButton button){
		string buttonName = button.buttonName;

		if(buttonName == "Ok"){
			popup.Close(true, true);
		}
	}

	private void StartTimer(long endTime){
		// When the timer is already running, only the end time changes and the label refreshes; no
		// second coroutine starts.
		_endTime = endTime;
		UpdateTimer();

		if(isTimerRunning)
			return;

		isTimerRunning = true;

		StartCoroutine("CheckTimer");
		UpdateTimer();
	}

	private void StopTimer(){
		if(!isTimerRunning)
			return;

		isTimerRunning = false;
		StopCoroutine("CheckTimer");
	}

	private void UpdateTimer(){
		// Negative remainders clamp to zero, e.g. end 100 and now 130 gives -30, shown as
		// 00:00:00.
		long seconds = _endTime - Ixtefen.Utils.GetGMTInSeconds();
		if(seconds < 0){
			seconds = 0;
		}

		int hours, mins, secs;
		Ixtefen.Utils.GetTime(seconds, out hours, out mins, out secs);
		SetTimerLabel(hours, mins, secs);

		// Reaching zero stops the coroutine, so the label stays at 00:00:00.
		if(seconds == 0){
			TimeIsUp();
		}
	}

	IEnumerator CheckTimer(){
		// Loops until StopTimer stops it by its string name, refreshing the label about every 0.1
		// seconds.
		while(true){
			UpdateTimer();

			yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
		}
	}

	private void TimeIsUp(){
		StopTimer();
	}

	private void SetTimerLabel(int hours, int mins, int secs){
		// D2 pads each part to two digits, so 5 becomes "05".
		labelDesc.text = string.Format(txtDesc, hours.ToString("D2"), mins.ToString("D2"), secs.ToString("D2"));
	}

	public override void OnButtonStatusChanged(bool enabled) {
		buttonOk.isActive = enabled;
	}
}
