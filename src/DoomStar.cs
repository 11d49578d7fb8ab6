/*
 * A timed bomb star. It counts up to an explode time, then beeps for 7.5 s with a glow that pulses
 * ever faster. After that it calls _SetInnerCoreSpeedFactor naming StartExplodeAnim, which spawns
 * the explosion effect and detaches the star; BurnStars replaces it with three DoomChild stars.
 * Freezing or a running tutorial pauses both timers, and Start staggers explode times so beeping
 * does not overlap.
 */
using UnityEngine;

public class DoomStar : Star {
	// Linked Objects
	[Header("Doom Star Settings")]
	public GlowPlane glowPlane;
	public GameObject glowLight;

	// Sounds
	[Header("Doom Star Sounds")]
	[SerializeField] private AudioClip soundBeep;
	[SerializeField] private AudioClip soundExplode;

	// Beep Anim
	public float minLightOpacity;
	public float maxLightOpacity = 1f;

	// Var
	private const float TOTAL_BEEP_TIME = 7.5f;

	private DoomStarStatus status;

	public float elapsedExplodeTime {
		get {
			return _elapsedExplodeTime;
		}
	}

	public float explodeTime {
		get {
			return _explodeTime;
		}
	}

	private float _elapsedExplodeTime;
	private float _explodeTime;

	private float beepTime;
	private float lastBeepTime;
	private float beepGlowRatio;
	private bool glowAnimBack;

	private Material beeperMaterial;

	private bool isActionsEnable = true;

	private enum DoomStarStatus {
		Normal,
		Beeping,
		WillExplode
	}

	// Runtime methods
    protected override void Awake()
    {
    	base.Awake();

        _type = StarType.Doom;

        // Renderer.material gives this renderer its own material instance, so recoloring it
        // affects only this star's light.
        beeperMaterial = glowLight.GetComponent<Renderer>().material;
    }

    protected override void Start()
    {
		base.Start();

		SetExplodeTime();
	}

	protected override void UpdateLogic(float delta)
	{
		base.UpdateLogic(delta);

		if (_coreStatus == StarStatus.Frozen || !isActionsEnable) {
			return;
		}

		if (status == DoomStarStatus.Normal) {
			_elapsedExplodeTime += delta;

			if (_explodeTime <= _elapsedExplodeTime) {
				StartBeeping();
			}
		} else {
			beepTime += delta;
			// k is added per update, not per second, and grows with beepTime, so pulses speed up:
			// at beepTime 3.75 each update moves the glow by 1/6, and from 7.5 on by 1/3, a full
			// rise in three updates.
			float k = Mathf.Min(beepTime / TOTAL_BEEP_TIME, 1f) / 3f;

			if (glowAnimBack) {
				beepGlowRatio = Mathf.Max(beepGlowRatio - k, 0);
				if (beepGlowRatio == 0) {
					glowAnimBack = false;
				}
			} else {
				beepGlowRatio = Mathf.Min(beepGlowRatio + k, 1);
				// At full glow the beep sounds only if 0.1 s passed since the last one; otherwise
				// the glow holds at 1 until it has.
				if (beepGlowRatio == 1 && Time.time - lastBeepTime > 0.1f) {
                    glowAnimBack = true;
                    lastBeepTime = Time.time;
					_soundManager.Play(soundBeep);
				}
			}

			SetGlow(beepGlowRatio);

			if (_coreStatus == StarStatus.Normal && status != DoomStarStatus.WillExplode && beepTime >= TOTAL_BEEP_TIME) {
				SlowDownAndExplode();
			}
		}
	}

	private void SetExplodeTime()
	{
		var maxExplodeTime = 0f;
		foreach (var star in _gameController.stars) {
			if (star.type == StarType.Doom) {
				var doomStar = (DoomStar)star;
				// Remaining time is explode time minus elapsed time; stars already beeping give
				// zero or less and so do not count.
				maxExplodeTime = Mathf.Max(maxExplodeTime, doomStar.explodeTime - doomStar.elapsedExplodeTime);
			}
		}

		if (maxExplodeTime == 0) {
			_explodeTime = UnityEngine.Random.Range(20f, 35f);
		} else {
			// Example: if the latest existing doom star has 18 s left, this one gets 26.5 to 28.8
			// s, so it starts beeping at least a second after the other finishes.
			_explodeTime = maxExplodeTime + TOTAL_BEEP_TIME + UnityEngine.Random.Range(1f, 3.3f);
		}
	}

	private void StartBeeping()
	{
		status = DoomStarStatus.Beeping;
		glowPlane.gameObject.SetActive(true);
		glowLight.SetActive(true);
		beepGlowRatio = 0;
		glowAnimBack = false;
		SetGlow(beepGlowRatio);
		beepTime = 0;
		lastBeepTime = 0;
	}

	private void SetGlow(float ratio)
	{
		glowPlane.SetGlow(ratio, false);
		// Clamping the alpha to minLightOpacity..maxLightOpacity lets the light stay partly lit
		// between beeps.
		beeperMaterial.color = new Color(1f, 1f, 1f, Mathf.Clamp(ratio, minLightOpacity, maxLightOpacity));
	}

	private void SlowDownAndExplode()
	{
		status = DoomStarStatus.WillExplode;

		// StartExplodeAnim is referenced only by this name string in these files.
		_SetInnerCoreSpeedFactor(0f, 1f, "StartExplodeAnim");
	}

	private void StartExplodeAnim()
	{
        // Animation
		var anim = _gameController.assetManager.GetGameObject("Doom Star Explosion");
		var go = Instantiate<GameObject>(anim);
		var transform = go.transform;

		transform.parent = _boundaryShape.fxContainer;
		transform.localPosition = position;
		transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));

		var helper = go.GetComponent<DoomStarExplosionHelper>();
		helper.star = this;

		_gameController.Shake(0.125f, 0.75f, true, 0, false);

		HapticFeedback.Impact(HapticFeedback.ImpactType.Medium);
		_soundManager.Play(soundExplode);

		Detach();
	}

	public void BurnStars()
	{
		float baseAngle = UnityEngine.Random.Range(0f, 360f);
		Vector2 position = gameObject.transform.localPosition;

		for (int i = 0; i < 3; i++) {
			_gameController.AddStar(StarType.DoomChild, position, baseAngle + i * 120);
		}

		Destroy();
	}

	// Events
	private void OnTutorialStart(string tutorialName)
	{
		isActionsEnable = false;
	}

	private void OnTutorialComplete(string tutorialName)
	{
		isActionsEnable = true;
	}

	// Component event functions
	private void OnEnable()
	{
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
	}

	private void OnDisable()
	{
		// Removing a handler that is not subscribed does nothing for C# events, so calling this
		// from both OnDisable and OnDestroy is harmless.
		UnregisterEvents();
	}

	protected override void OnDestroy()
	{
		UnregisterEvents();
	}

	private void UnregisterEvents()
	{
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
	}
}
