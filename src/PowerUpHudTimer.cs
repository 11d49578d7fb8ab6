/*
 * Drives a circular timer icon on the HUD: after Start, Update adds unscaled frame time to _time
 * and widens the progress ring's end angle until _duration is reached. Status moves from Stopped
 * to Playing, between Playing and Paused, and ends in Finished or Stopped. Each of those two ends
 * triggers the Disappear animation and a message sent by name to the controller. An optional sound
 * clip follows the timer state, gated by the user's sound setting. Init must run before Start,
 * because Start reaches the audio source and data manager that Init assigns.
 */
using UnityEngine;

public class PowerUpHudTimer: PowerUpHudIcon {

	enum PowerUpTimerStatus {
		Stopped = 0,
		Playing,
		Paused,
		Finished
	}

	// Data
	private DataManager dataManager;

	// States
	private PowerUpTimerStatus status = PowerUpTimerStatus.Stopped;
	/// <summary>
	/// Counts up from 0 to _duration in seconds; the ring's fill is _time divided by _duration.
	/// </summary>
	private float _time = 0.0f;
	private float _duration = 0.0f;

	// Methods
	private string onTimerEndMethod;
	/// <summary>
	/// Like the end method field, holds the name of a controller method called through SendMessage
	/// with this timer as argument; null skips the call.
	/// </summary>
	private string onTimerInterruptedMethod;
	private string onTimerRewindMethod;

	// Animation
	private bool playQuickAppearAnimation = false;

	// Linked
	private Animator animator;
	private AudioSource audioSource;

	// Components
	public BuildCircleMesh progress;

	// Control
	private bool soundEnabled = true;
    /// <summary>
    /// While true, Update does not advance the timer; OnTutorialStart sets it only for the slash
    /// booster tutorial, but any tutorial completion clears it.
    /// </summary>
    private bool isTutorialEnabled = false;

	// Overrides

	public override Vector3 size { get {
		// The ring's outer radius is the inner radius plus the ring width, used for both x and y.
		float size = progress.innerRadius + progress.circleWidth;
		return new Vector3 (size, size, 1f);
	}}

	// Public Methods
	public float time { get { return _time; }}
	public float duration { get { return _duration; }}

	// Init Methods
	public void Init(string timerName, float timerDuration, Sprite iconSprite, AudioClip soundFx, PowerUpController powerUpController, string timerEndMethod, string timerInterruptedMethod, string timerRewindMethod, bool quickAppearAnimation){
		Init(timerName, iconSprite, powerUpController);
		dataManager = DataManager.Instance;
		_duration = timerDuration;
		onTimerEndMethod = timerEndMethod;
		onTimerInterruptedMethod = timerInterruptedMethod;
		onTimerRewindMethod = timerRewindMethod;
		playQuickAppearAnimation = quickAppearAnimation;
		audioSource = GetComponent<AudioSource>();
		audioSource.clip = soundFx;

		// Catches a slash booster tutorial already running when the timer is created; tutorials
		// that start later arrive through OnTutorialStart.
		TutorialManager tutorialManager = powerUpController.gameController.tutorialManager;
        if (tutorialManager.hasActiveTutorial && tutorialManager.currentTutorialName == Tutorial.TUTORIAL_POWER_SLASH_BOOSTER) {
        	isTutorialEnabled = true;
        }
	}

	// Lifecycle Methods
	void Awake(){
		animator = GetComponent<Animator>();
	}

	// Use this for initialization
	void Start () {
		StartTimer();
		animator.SetTrigger(playQuickAppearAnimation ? "QuickAppear" : "Appear");
	}

	// Update is called once per frame
	void Update () {
		if (!isTutorialEnabled && status == PowerUpTimerStatus.Playing) {
			// Unscaled delta keeps the timer running at real speed when Time.timeScale is changed.
			_time += Time.unscaledDeltaTime;
			if (_time >= _duration) {
				// Clamped so the ring ends exactly full: duration 5 and time 5.02 give time 5 and
				// an angle of 360.
				_time = _duration;
				OnTimerDidFinished();
			}
			// For example, 2.5 seconds of a 5 second timer gives 180 degrees.
			progress.endAngle = _time/_duration*360;

		}
	}



	/// <summary>
	/// Resets to zero; with withSound false any playing clip stops and soundEnabled turns false, so
	/// later pause, resume and stop leave the audio alone.
	/// </summary>
	private void StartTimer(bool withSound = true){
		status = PowerUpTimerStatus.Playing;
		_time = 0f;
		soundEnabled = withSound;
		if (withSound) {
			PlaySoundFx();
		} else {
			StopSoundFx();
		}
	}

	/// <summary>
	/// Restarts silently from zero with the new length.
	/// </summary>
	public void StartTimerWithNewDuration(float duration){
		_duration = duration;
		StartTimer(false);
	}


	//	=== Timer ===

	public void PauseTimer(){
		// Only a playing timer can pause, so repeated calls do nothing.
		if (status != PowerUpTimerStatus.Playing){
			return;
		}
		status = PowerUpTimerStatus.Paused;
		if (soundEnabled) {
			PauseSoundFx();
		}
	}

	/// <summary>
	/// Only a paused timer resumes; a stopped or finished one stays as it is.
	/// </summary>
	public void ResumeTimer(){
		if (status != PowerUpTimerStatus.Paused){
			return;
		}
		status = PowerUpTimerStatus.Playing;
		if (soundEnabled) {
			ResumeSoundFx();
		}
	}

	public void RewindTimer(float time = 0f){
		// Moves the clip in proportion: with a 4 second clip, time 3 of 6 sets the audio position
		// to 2 seconds. Status is unchanged, so a finished or stopped timer stays so.
		_time = Mathf.Clamp(time, 0f, _duration);
		if (soundEnabled && audioSource.clip != null){
			audioSource.time = audioSource.clip.length * (_time / _duration);
		}
		if (onTimerRewindMethod != null) {
			controller.SendMessage(onTimerRewindMethod, this);
		}
	}

	public void StopTimer() {
		// Only a playing or paused timer can be stopped, so the disappear trigger and interrupted
		// message fire once.
		if (status == PowerUpTimerStatus.Playing || status == PowerUpTimerStatus.Paused) {
			status = PowerUpTimerStatus.Stopped;
			animator.SetTrigger("Disappear");
			if (onTimerInterruptedMethod != null) {
				controller.SendMessage(onTimerInterruptedMethod, this);
			}
			if (soundEnabled) {
				StopSoundFx();
			}
		}
	}

	private void OnTimerDidFinished(){
		status = PowerUpTimerStatus.Finished;
		animator.SetTrigger("Disappear");
		if (onTimerEndMethod != null) {
			controller.SendMessage(onTimerEndMethod, this);
		}
	}

	public void OnDisapearAnimDidFinish(){
		controller.RemoveTimer(this);
	}

	public override void DestroyGameObject(){
		// Sends the interrupted message only if the timer is still playing or paused and _isActive
		// holds, so a timer already stopped or finished is not reported twice.
		if (status != PowerUpTimerStatus.Finished && status != PowerUpTimerStatus.Stopped && _isActive) {
			if (onTimerInterruptedMethod != null) {
				controller.SendMessage(onTimerInterruptedMethod, this);
			}		
		}
		base.DestroyGameObject();
	}

	public void ChangeIcon(Sprite sprite, bool withAnimation = false){
		icon.sprite = sprite;
		if (withAnimation){
			animator.SetTrigger("QuickAppear");
		}
	}

	private void PlaySoundFx(){
		// Plays only when a clip exists and the user's sound setting is on, always from the clip's
		// start.
		if (audioSource.clip == null || !dataManager.isSoundEnabled) {
			return;
		}
		audioSource.time = 0;
		audioSource.Play();
	}

	private void StopSoundFx(){
		if (audioSource.clip == null) {
			return;
		}
		audioSource.Stop();
	}

	private void ResumeSoundFx(){
		if (audioSource.clip == null || !dataManager.isSoundEnabled) {
			return;
		}
		audioSource.Play();
	}

	private void PauseSoundFx(){
		if (audioSource.clip == null) {
			return;
		}
		audioSource.Pause();
	}

    // Events

    private void OnTutorialStart(string tutorialName) {
        if (tutorialName == Tutorial.TUTORIAL_POWER_SLASH_BOOSTER) {
        	isTutorialEnabled = true;
        }
    }

    private void OnTutorialComplete(string tutorialName) {
        isTutorialEnabled = false;
    }

    // Life Cycle

	void OnEnable() {
        // Handlers are added on enable and removed on both disable and destroy; removing a handler
        // that is not attached does nothing.
        EventManager.OnTutorialStart += OnTutorialStart;
        EventManager.OnTutorialComplete += OnTutorialComplete;
	}

	void OnDisable() {
        UnregisterEvents();
	}

	void OnDestroy(){
        UnregisterEvents();
	}

	private void UnregisterEvents() {
        EventManager.OnTutorialStart -= OnTutorialStart;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
	}

}
