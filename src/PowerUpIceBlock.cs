/*
 * Encases a star in an ice block for a set time: Init parents the block to the star, changes the
 * star's inner core speed factor, runs a scale sequence and a fade-in, and plays the freeze sound.
 * LateUpdate counts time; in the last shakeDuration seconds it jitters the star, steps through
 * crack sprites and plays the crack sound once. At the end UnFreeze restores the star, throws ice
 * pieces with physics impulses and detaches, which destroys this object. Stage failure, stage
 * completion, level completion or the ice tutorial stop the countdown, while LateUpdate keeps
 * pinning the star's local z inside the block.
 */
using UnityEngine;
using Holoville.HOTween;
using miraTo;

public class PowerUpIceBlock : StarAddOn {

	// Linked Objects
	[Header("Linked Objects")]
	public Transform iceBlock;
	public SpriteRenderer shatter;
	public ParticleSystem smoke;

	// Prefabs
	[Header("Prefabs")]
	public GameObject explodeSmokePrefab;
	public GameObject[] explodePieces;

	// Sprites
	[Header("Sprites")]
	public Sprite[] shatterSprites;

	// Sounds
	[Header("Sounds")]
	public AudioClip soundFreeze;
	public AudioClip soundCrack;
	public AudioClip soundExplode;

	// Variables
	private Transform starTransform;
	private GameSoundPlayer soundPlayer;
	private float time = 0f;
	private float duration = 0f;
	/// <summary>
	/// Length in seconds of the final stretch in which the block cracks and shakes.
	/// </summary>
	private float shakeDuration = 4f;
	/// <summary>
	/// Divides the star's current speed before it is passed as the inner core factor: speed 2 gives
	/// 2.5.
	/// </summary>
	private float breakSpeed = 0.8f;
	private Material iceMaterial;
	private Renderer iceRenderer;
	private float starZ;
	private float iceHeight;
	/// <summary>
	/// Tweened by name in Init; OnIceCubeColorAnimUpdate copies it to the material on each tween
	/// step.
	/// </summary>
	[System.NonSerialized]
	public Color _iceColor;
	/// <summary>
	/// Starts at -1 so the first ChangeShatterSprite call always assigns a sprite.
	/// </summary>
	private int shatterSpriteIndex = -1;
	/// <summary>
	/// False halts the countdown and shaking, leaving the star frozen.
	/// </summary>
	private bool isActive = true;
	private bool isShatterStarted;

	// Constants
	private const float frozenStarScale = 0.95f;

	void Awake(){
		soundPlayer = GetComponent<GameSoundPlayer>();
	}

	// Use this for initialization
	public void Init(Star aStar, float aDuration, Vector3 offset, Vector3 scale) {
		Init (aStar);

		duration = aDuration;
		starTransform = star.transform;
		transform.parent = starTransform;
		transform.localPosition = offset;
		transform.localRotation = Quaternion.Euler(0f,0f,Random.Range(0f,360f));

		iceRenderer = iceBlock.GetComponent<Renderer>();
		// Renderer.material returns an instance for this renderer, which OnDestroy destroys.
		iceMaterial = iceRenderer.material;

		star._SetInnerCoreSpeedFactor(0, star.currentSpeed/breakSpeed);

		iceHeight = iceRenderer.bounds.size.z;
		// Example: frontZ 1, offset.z 0.2, iceHeight 1 and scale.z 1 give 1 - 0.19 - 0.5 = 0.31.
		starZ = star.boundaryShape.frontZ - offset.z * frozenStarScale - iceHeight * scale.z * 0.5f;

		// === Scale ===
		transform.localScale = scale * 1.5f;
		Tweener scaleShapeTweener = HOTween.To(
			transform, 
			0.15f,
			new TweenParms()
				.Prop("localScale", scale)
				.Ease(EaseType.Linear)
			);

		Tweener scaleStarTweener1 = HOTween.To(
			star.transform,
			0.05f, 
			new TweenParms()
				.Prop("localScale", new Vector3(0.75f, 0.75f, 0.75f))
				.Ease(EaseType.EaseInSine)
			);

		Tweener scaleStarTweener2 = HOTween.To(
			star.transform, 
			0.1f, 
			new TweenParms()
				.Prop("localScale", new Vector3(frozenStarScale, frozenStarScale, frozenStarScale))
				.Ease(EaseType.EaseInSine)
			);

		var seq = new Sequence(new SequenceParms());
		// Tags the sequence with the game tween id.
		seq.intId = Config.tweenIdGame;
		seq.Append(scaleShapeTweener);
		seq.Append(scaleStarTweener1);
		seq.Append(scaleStarTweener2);
		
		seq.Play ();

		// === Color ===
		_iceColor = iceMaterial.color;

		Color color = _iceColor;

		// The block starts transparent and fades to its material color over 0.15 s; the tween
		// writes only the field, so the OnUpdate callback must push it to the material.
		_iceColor.a = 0f;
		iceMaterial.color = _iceColor;

		HOTween.To(this, 0.15f, new TweenParms().Prop ("_iceColor", color)
				.OnUpdate(OnIceCubeColorAnimUpdate));

		soundPlayer.Play(soundFreeze);

		var controller = star.gameController;
		// During the ice tutorial the countdown never runs.
		if (controller.isTutorialEnabled && controller.tutorialManager.currentTutorialName == Tutorial.TUTORIAL_ICE_BONUS) {
			isActive = false;
		}
	}

	void LateUpdate(){
		// Read every frame, even when inactive, so the z pin below still applies.
		Vector3 pos = starTransform.localPosition;

		if (isActive) {
			float deltaTime = Time.deltaTime;
			time += deltaTime;

			if (time >= duration){
				UnFreeze();
			} else if (time > duration - shakeDuration){
				// Rate goes from 0 to 1 across the shake window: duration 10, time 8 gives 0.5,
				// sprite index 2 of 4 and shake factor 0.0045. Time stays below duration here, so
				// the index stays under the array length.
				float rate = 1f - (duration - time)/shakeDuration;
				ChangeShatterSprite((int)(rate * shatterSprites.Length));
				float factor = rate * 0.009f;
				// Random.Range with ints excludes the maximum, so the power is 0 or 1 and the sign
				// is plus or minus at random.
				pos.x += Random.Range(0f, 1f) * factor * Mathf.Pow(-1f, Random.Range(0,2));
				pos.y += Random.Range(0f, 1f) * factor * Mathf.Pow(-1f, Random.Range(0,2));

				if (!isShatterStarted) {
					isShatterStarted = true;
					soundPlayer.Play(soundCrack);
				}
			}
		}

		pos.z = starZ;
		starTransform.localPosition = pos;

	}

	private void ChangeShatterSprite(int index){
		if (shatterSpriteIndex == index) {
			return;
		}
		shatterSpriteIndex = index;
		shatter.sprite = shatterSprites [index];
	}

	private void OnIceCubeColorAnimUpdate() {
		iceMaterial.color = _iceColor;
	}

	private void UnFreeze(){
		// Restores scale and core speed before the star is notified the freeze ended.
		star.transform.localScale = Vector3.one;
		star._SetInnerCoreSpeedFactor(1, 1);
		star.OnFreezeDidFinish();
		Explode();
		Detach();
	}

	private void Explode(){
		int len = explodePieces.Length;
		Vector3 iceSize = iceRenderer.bounds.size;
		float radius = (iceSize.x + iceSize.y) * 0.5f;
		Vector3 pos = transform.position;
		Vector3 blockScale = transform.localScale;

		// Always spawns 15 pieces, cycling through the prefabs with i % len.
		for (int i=0; i<15; i++){
			
			GameObject piece = Instantiate(explodePieces[i % len]);
			Transform pieceTransform = piece.transform;

			// Each piece starts at a random offset up to half the radius from the block centre in
			// x and y.
			Vector3 piecePosition = pos + new Vector3(
				radius * 0.5f - Random.Range(0f,radius),
				radius * 0.5f - Random.Range(0f,radius),
				0
			);
			pieceTransform.position = piecePosition;

			float rndScale = Random.Range(0.7f,1f);
			Vector3 scale = pieceTransform.localScale;
			pieceTransform.localScale = new Vector3(
				blockScale.x * scale.x * rndScale,
				blockScale.y * scale.y * rndScale,
				blockScale.z * scale.z * rndScale
			);

			piece.AddComponent<Remover>();
			Rigidbody rb = piece.AddComponent<Rigidbody>();

			float power = Random.Range(4f, 6f);
			float dx = piecePosition.x - pos.x;
			float dy = piecePosition.y - pos.y;
			// Converts the angle Math.Angle2D returns for the piece's offset to radians, so the x
			// and y impulse follows that offset with magnitude 4 to 6.
			float angle = Math.Angle2D(1, 0, dx, dy) * Mathf.Deg2Rad;
			rb.AddForce(new Vector3(
				Mathf.Cos(angle) * power,
				Mathf.Sin(angle) * power, 
				Random.Range(-1f, -2f)
			), ForceMode.Impulse);
			rb.AddTorque(new Vector3(
				Random.Range(0f, 15f),
				Random.Range(0f, 15f),
				Random.Range(0f, 15f)
			), ForceMode.Impulse);




		}

		GameObject explodeSmokeObject = Instantiate(explodeSmokePrefab);
		Transform explodeSmokeTransform = explodeSmokeObject.transform;
		explodeSmokeTransform.position = pos;

		star.soundManager.Play(soundExplode);

	}

	public override void OnStarDetached() {
		base.OnStarDetached();
		transform.localPosition = Vector3.zero;

		Vector3 scale = transform.localScale;
		// Scales the block's depth to the star's depth, then enlarges the whole block by 10%.
		scale.z = star.size.z/iceHeight;
		scale *= 1.1f;
		transform.localScale = scale;

		soundPlayer.Stop();
	}



	public override void Detach(){
		base.Detach();
		// Detaching always destroys this object.
		Destroy(gameObject);
	}

	private void Disable(){
		isActive = false;
	}

	// Events

	private void OnStageFailed(string levelSetName, LevelMode levelMode, int level, int stage) {
        Disable();
	}
		
	private void OnStageCompleted(string levelSetName, LevelMode levelMode, int level, int stage) {
        Disable();
	}
	
	private void OnLevelCompleted(string levelSetName, LevelMode levelMode, int level) {
        Disable();
	}


	// Life Cycle

	void OnEnable() {
		EventManager.OnStageFailed += OnStageFailed;
		EventManager.OnStageCompleted += OnStageCompleted;
		EventManager.OnLevelCompleted += OnLevelCompleted;
	}

	void OnDisable() {
        UnregisterEvents();
	}

	void OnDestroy(){
        UnregisterEvents();
		// Destroys the material instance taken in Init.
		Destroy(iceMaterial);
	}

	private void UnregisterEvents() {
		EventManager.OnStageFailed -= OnStageFailed;
		EventManager.OnStageCompleted -= OnStageCompleted;
		EventManager.OnLevelCompleted -= OnLevelCompleted;
	}
}
