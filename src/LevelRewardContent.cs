/*
 * Runs the level-complete reward popup as a small game: the player swipes across a box outline
 * until enough slashes fill slashPower, then the box opens and the reward is shown for collection.
 * Init caches managers, hides the result widgets and subscribes to EasyTouch. HandleTouch turns
 * each finger move into crossings of the boxPoints polygon, and SliceBox converts two or more
 * crossings into ray effects and power. Update shakes the box harder as power rises, drains power
 * after a pause, and starts a hint tutorial when idle. Repeated failed slashes or taps reveal a
 * helper button whose show count is kept in RewardManager, and the animation callbacks reveal the
 * reward and the Collect button.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class LevelRewardContent : PopupContent {
	
	private Camera cam;
	
	/// <summary>
	/// Z value copied into each slash ray when it is created.
	/// </summary>
	private float rayZ = -0.3f;
	
	private DataManager dataManager;
	private RewardManager rewardManager;
	private GameSoundManager soundManager;
	
	/// <summary>
	/// Number of slash rays pooled up front; GetSlashRay grows the pool past this when every ray is
	/// busy.
	/// </summary>
	private const int SLASH_RAY_COUNT = 5;
	
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public Transform boxContainer;
	public GameObject boxIcon;
	public ItemBuyPopupIcon rewardIcon;
	public StandardButton buttonCollect;
	public StandardButton buttonOpenBox;
	public Transform glow;
	
	[Header("Prefabs")]
	public GameObject slashPrefab;
	public GameObject boxOpenParticlePrefab;
	public GameObject tutorialPrefab;
	
	[Header("Sprites")]
	public Sprite boxWhiteSprite;
	
	[Header("Sounds")]
	public AudioClip soundBoxAppear;
	public AudioClip soundBoxOpening;
	
	private Animator animator;
	private AudioSource audioSource;
	private RewardData rewardData;
	
	private Vector3 defaultBoxPosition;
	
	// Slash Box Variables
	private float shakeTime;
	/// <summary>
	/// Progress toward opening, from 0 to 1: each slash adds
	/// 1/levelRewardPopupSlashCountForSlashTheBox, and it drains after a second without slashing.
	/// It also sets how fast and how far the box shakes.
	/// </summary>
	private float slashPower;
	private float lastSlashTime;
	/// <summary>
	/// Set once the box is slashed or forced open; it stops the drain and makes ShapeSlashed run
	/// its body only once.
	/// </summary>
	private bool shapeSlashed;
	/// <summary>
	/// Set when the open animation finishes, after which Update does nothing.
	/// </summary>
	private bool isBoxOpened;
	
	/// <summary>
	/// True while the box sits at a shake offset, so Update knows to put it back at rest.
	/// </summary>
	private bool isBoxShaked;
	
	private Vector3 touchPosition;
	private Vector3 lastTouchPosition;
	/// <summary>
	/// Crossing where the finger entered the box and is still inside, or IntersectionPoint.zero for
	/// none, so one slash can span several move events.
	/// </summary>
	private miraTo.IntersectionPoint lastIntersection;
	
	/// <summary>
	/// Reused buffers, so touch handling allocates no new lists per move: intersections gathers the
	/// crossings of one move, and the other two are filled by GetSegmentIntersectionPoints.
	/// </summary>
	List<miraTo.IntersectionPoint> intersections = new List<miraTo.IntersectionPoint>(25);
	List<miraTo.IntersectionPoint> moveIntersections = new List<miraTo.IntersectionPoint>(10);
	List<miraTo.IntersectionPoint> entryIntersections = new List<miraTo.IntersectionPoint>(10);
	
	List<RewardSlashRay> slashRays;
	
	/// <summary>
	/// Seconds of idle time, with no slash power, before the hint tutorial appears.
	/// </summary>
	private float tutorialShowTime = 4f;
	private float tutorialTime;
	private LevelRewardTutorial tutorial;
	
	private int slashSoundIndex;
	private float lastSlashSoundPlayTime;
	
	/// <summary>
	/// totalSlashCount counts slashes that didn't open the box, toward the helper button.
	/// slashCountWithoutFingerUp resets on each touch start so a release can be told apart from a
	/// tap. touchCountWithoutSlash counts such taps inside the box.
	/// </summary>
	private int totalSlashCount;
	private int slashCountWithoutFingerUp;
	private int touchCountWithoutSlash;
	
	/// <summary>
	/// Outline of the box as a closed polygon, used both for crossing tests and for inside-the-box
	/// tests; the last point joins back to the first.
	/// </summary>
	private miraTo.ShapePoint[] boxPoints = {
		new miraTo.ShapePoint(-1.4f, 0.7f, miraTo.ShapePointType.Normal, 0, 0),
		new miraTo.ShapePoint(-1.4f, 0.7f, miraTo.ShapePointType.Normal, 0, 0),
		new miraTo.ShapePoint(-0.1f, 1.5f, miraTo.ShapePointType.Normal, 0, 0),
		new miraTo.ShapePoint(1.4f, 1f, miraTo.ShapePointType.Normal, 0, 0),
		new miraTo.ShapePoint(1.2f, -0.7f, miraTo.ShapePointType.Normal, 0, 0),
		new miraTo.ShapePoint(0.2f, -1.7f, miraTo.ShapePointType.Normal, 0, 0),
		new miraTo.ShapePoint(-1.2f, -0.9f, miraTo.ShapePointType.Normal, 0, 0),
	};
	
	#region Initialize
	
	/// <summary>
	/// Must run before the popup is used: it caches the managers and components that touch
	/// handling, Update and the callbacks rely on, records the box's rest position and subscribes
	/// to touch input. Once the helper button has been shown
	/// levelRewardPopupHelperButtonShowCountForPermanent times across popups, it appears from the
	/// start.
	/// </summary>
	public void Init(RewardData aRewardData) {
		rewardData = aRewardData;
		
		// the game scene's HUD camera, or the menu's camera where the box opens on the map
		cam = GameController.cameraOrthographic ? GameController.cameraOrthographic : Camera.main;
		
		dataManager = DataManager.Instance;
		rewardManager = dataManager.rewardManager;
		soundManager = (GameSoundManager)SoundManager.Instance;
		
		audioSource = GetComponent<AudioSource>();
		animator = GetComponent<Animator>();
		
		popup.SetTitleText(LocalizationManager.GetTermTranslation("LEVEL_REWARD/TITLE", false, 0));
		popup.closeButtonVisible = false;
		
		rewardIcon.gameObject.SetActive(false);
		
		buttonCollect.gameObject.SetActive(false);
		buttonOpenBox.gameObject.SetActive(false);
		
		descLabel.gameObject.SetActive(false);
		
		// Rest position that shaking offsets from and returns to; VerticallyAlignContentForButton
		// later changes its y.
		defaultBoxPosition = boxContainer.transform.localPosition;
		
		StartSlashTheBox();
		
		if (rewardManager.levelRewardPopupHelperButtonShowCount >= rewardManager.levelRewardPopupHelperButtonShowCountForPermanent) {
			ShowOpenTheBoxButton();
		}
		
		LogEvent("Open");
	}
	#endregion
	
	#region Show Reward
	
	/// <summary>
	/// Fills the label, icon and badge for one reward kind only, chosen in the order hard coin,
	/// soft coin, then virtual goods. If none applies, the label and icon are activated with their
	/// content unchanged.
	/// </summary>
	private void ShowReward(RewardData aRewardData) {
		if (aRewardData == null) {
			return;
		}
		
		AssetManager assetManager = (AssetManager) GameObject.FindObjectOfType(typeof(AssetManager));
		
		int hardCoin = aRewardData.hardCoin;
		int softCoin = aRewardData.softCoin;
		Dictionary<string, int> vGoods = aRewardData.vGoods;
		
		rewardIcon.gameObject.SetActive(true);
		descLabel.gameObject.SetActive(true);
		
		if (hardCoin > 0) {
			descLabel.text = string.Format(LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN", false, 0), hardCoin);
			rewardIcon.SetIcon(assetManager.GetSprite("Hard Coin Item Icon"));
			rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, hardCoin));
		}
		else if (softCoin > 0) {
			descLabel.text = string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS", false, 0), softCoin);
			rewardIcon.SetIcon(assetManager.GetSprite("Soft Coin Item Icon"));
			rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, softCoin));
		}
		else if (vGoods != null && vGoods.Count > 0) {
			
			string firstGoodKey = string.Empty;
			int firstGoodAmount = 0;
			
			string countedItemsString = string.Empty;
			
			int index = 0;
			// Each good whose key VGoodLocalizedName recognises is added to a comma-separated
			// label, so two boosters give "A, B", and unrecognised keys are left out of the text.
			// The icon and count badge come from the first entry enumerated, whether or not it was
			// recognised.
			foreach (KeyValuePair<string, int> goodPair in vGoods) {
				string goodName = goodPair.Key;
				int goodAmount = goodPair.Value;
				
				if (index == 0) {
					firstGoodKey = goodName;
					firstGoodAmount = goodAmount;
				}
				
				string localizedName = VGoodLocalizedName(goodName);
				if (localizedName != null) {
					if (!string.IsNullOrEmpty(countedItemsString)) {
						countedItemsString += ", ";
					}
					countedItemsString += localizedName;
				}
				
				index++;
			}
			
			descLabel.text = countedItemsString;
			rewardIcon.SetIcon(assetManager.GetSprite(firstGoodKey + " Item Icon"));
			rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, firstGoodAmount));
		}
	}
	
	/// <summary>
	/// Returns the energy name for the energy key, a booster's localized name for a booster key,
	/// and null for anything else so ShowReward can skip it.
	/// </summary>
	private string VGoodLocalizedName(string inGameItemKey) {
		if (inGameItemKey == InGameItemKeys.GetEnergyKey()) {
			return LocalizationManager.GetTermTranslation("ENERGY/NAME", false, 0);
		}
		
		BoosterType boosterType = Booster.GetType(inGameItemKey);
		if (boosterType != BoosterType.None) {
			return Booster.GetLocalizedName(boosterType, true);
		}
		
		return null;
	}
	
	/// <summary>
	/// Moves the box and glow to fixed y values to make room for a button. The box's rest position
	/// changes too, so later shaking centres on the new spot.
	/// </summary>
	private void VerticallyAlignContentForButton() {
		defaultBoxPosition.y = 0.11f;
		boxContainer.localPosition = defaultBoxPosition;
		
		Vector3 glowLocalPosition = glow.localPosition;
		glowLocalPosition.y = 0.3f;
		glow.localPosition = glowLocalPosition;
	}
	
	private void CollectRewards() {
		rewardManager.CollectReward(rewardData, "LevelComplete");
		
		LogEvent("RewardCollected");
	}
	
	#endregion
	
	#region Update
	
	/// <summary>
	/// Uses unscaled time so shaking and the tutorial timer keep running when the game's time scale
	/// changes.
	/// </summary>
	void Update() {
		if (isBoxOpened) {
			return;
		}
		
		float deltaTime = Time.unscaledDeltaTime;
		
		// While power is above 0 the box shakes. After the box is slashed, power stays at 1 and
		// shaking runs at full speed until the open animation sets isBoxOpened.
		if (slashPower > 0) {
			if (!shapeSlashed) {
				// Power drains at 1 per second once a second has passed since the last slash, so
				// 0.5 power is gone half a second after that.
				if (Time.unscaledTime - lastSlashTime > 1) {
					slashPower -= 1 * deltaTime;
				}
				
				if (slashPower <= 0) {
					slashPower = 0;
					isBoxShaked = false;
					boxContainer.transform.localPosition = defaultBoxPosition;
					return;
				}
			}
			
			// More power shortens the wait between shakes: power 0.5 gives 0.055 s and power 1
			// gives 0.01 s.
			float shakeInterval = Mathf.Lerp(0.01f, 0.1f, 1 - slashPower);
			
			shakeTime += deltaTime;
			// An offset lasts only one frame, because shakeTime is then below the interval again
			// and the box snaps back, which gives a jitter. Strength runs from 0.025 at no power
			// to 0.06 at full.
			if (shakeTime >= shakeInterval) {
				ShakeBox(Mathf.Lerp(0.025f, 0.06f, slashPower));
			}
			else if (isBoxShaked) {
				isBoxShaked = false;
				boxContainer.transform.localPosition = defaultBoxPosition;
			}
		}
		else if (tutorial == null) {
			tutorialTime += deltaTime;
			if (tutorialTime > tutorialShowTime) {
				StartTutorial();
			}
		}
	}
	#endregion
	
	#region Slash The Box
	
	/// <summary>
	/// Resets progress, fills the ray pool with inactive rays and subscribes the touch handlers,
	/// which StopSlashTheBox removes again.
	/// </summary>
	private void StartSlashTheBox() {
		slashPower = 0;
		shapeSlashed = false;
		
		slashRays = new List<RewardSlashRay>(SLASH_RAY_COUNT);
		for (int i = 0; i < SLASH_RAY_COUNT; i++) {
			RewardSlashRay slashRay = CreateSlashRay();
			slashRay.gameObject.SetActive(false);
			
			slashRays.Add(slashRay);
		}
		
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_TouchDown += OnTouchDown;
		EasyTouch.On_TouchUp += OnTouchUp;
	}
	
	/// <summary>
	/// Destroys the pooled rays and removes the touch handlers so no further input reaches this
	/// popup.
	/// </summary>
	private void StopSlashTheBox() {
		if (slashRays != null) {
			for (int i = 0; i < slashRays.Count; i++) {
				Destroy(slashRays[i].gameObject);
			}
			
			slashRays = null;
		}
		
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_TouchDown -= OnTouchDown;
		EasyTouch.On_TouchUp -= OnTouchUp;
	}
	
	/// <summary>
	/// Draws a ray between each pair of neighbouring crossings, then counts one slash however many
	/// pairs there were. With levelRewardPopupSlashCountForSlashTheBox at 4, four quick slashes
	/// reach power 1 and open the box. A slash that doesn't reach 1 counts toward the helper button
	/// instead.
	/// </summary>
	private void SliceBox(List<miraTo.IntersectionPoint> intersectionPoints) {
		for (int i = 0; i < intersectionPoints.Count - 1; i++) {
			miraTo.IntersectionPoint point1 = intersectionPoints[i];
			miraTo.IntersectionPoint point2 = intersectionPoints[i + 1];
			PlaySlashRayAnim(new Vector2(point1.x, point1.y), new Vector2(point2.x, point2.y));
		}
		
		slashPower += 1.0f / rewardManager.levelRewardPopupSlashCountForSlashTheBox;
		lastSlashTime = Time.unscaledTime;
		slashCountWithoutFingerUp++;
		
		if (slashPower >= 1) {
			ShapeSlashed();
		} else if (++totalSlashCount >= rewardManager.levelRewardPopupSlashCountForHelperButton) {
			UserNeedsHelpToSlashTheBox();
		}
		
		float currentTime = Time.unscaledTime;
		// Slash sounds play at most once per 0.1 s and alternate between indices 4 and 5.
		if (currentTime - lastSlashSoundPlayTime >= 0.1f) {
			slashSoundIndex = slashSoundIndex == 0 ? 1 : 0;
			soundManager.PlaySlashSound(4 + slashSoundIndex);
			lastSlashSoundPlayTime = currentTime;
		}
		
		if (tutorial != null) {
			StopTutorial();
		}
	}
	
	/// <summary>
	/// The guard stops a slash and a helper-button press from opening the box twice. Pinning power
	/// at 1 keeps the box shaking at full strength during the open animation.
	/// </summary>
	private void ShapeSlashed() {
		if (shapeSlashed) {
			return;
		}
		slashPower = 1;
		
		shapeSlashed = true;
		StopSlashTheBox();
		
		PlayBoxOpenAnimation();
		
		if (tutorial != null) {
			StopTutorial();
		}
		buttonOpenBox.gameObject.SetActive(false);
		
		LogEvent("ShapeSlashed");
	}
	
	private void PlaySlashRayAnim(Vector2 point1, Vector2 point2) {
		RewardSlashRay slashRay = GetSlashRay();
		slashRay.Init(point1, point2);
	}
	
	private RewardSlashRay CreateSlashRay() {
		GameObject tmpSlashGo = Instantiate(slashPrefab);
		tmpSlashGo.transform.parent = transform;
		
		RewardSlashRay slashRay = tmpSlashGo.GetComponent<RewardSlashRay>();
		slashRay.z = rayZ;
		
		return slashRay;
	}
	
	/// <summary>
	/// Reuses the first inactive pooled ray and activates it; if every ray is active, a new one is
	/// created and added to the pool.
	/// </summary>
	private RewardSlashRay GetSlashRay() {
		foreach(RewardSlashRay slashRay in slashRays) {
			GameObject slashRayGo = slashRay.gameObject;
			if (!slashRayGo.activeSelf) {
				slashRayGo.SetActive(true);
				return slashRay;
			}
		}
		
		RewardSlashRay newSlashRay = CreateSlashRay();
		slashRays.Add(newSlashRay);
		
		return newSlashRay;
	}
	
	/// <summary>
	/// Offsets x and y separately by 75 to 100 percent of magnitude, each with a random sign, and
	/// keeps z. Resetting shakeTime makes the next shake wait a full interval.
	/// </summary>
	private void ShakeBox(float magnitude) {
		shakeTime = 0;
		
		boxContainer.transform.localPosition = new Vector3(
			defaultBoxPosition.x + magnitude * Random.Range(.75f, 1.0f) * (Random.Range(0, 2) == 0 ? 1 : -1),
			defaultBoxPosition.y + magnitude * Random.Range(.75f, 1.0f) * (Random.Range(0, 2) == 0 ? 1 : -1),
			defaultBoxPosition.z
		);
		
		isBoxShaked = true;
	}
	
	/// <summary>
	/// Both positions start at the touch point, so the first move segment begins where the finger
	/// went down.
	/// </summary>
	void OnTouchStart(Gesture gesture) {
		touchPosition = lastTouchPosition = GetTouchPosition(gesture.position);
		slashCountWithoutFingerUp = 0;
	}
	
	void OnTouchDown(Gesture gesture) {
		HandleTouch(GetTouchPosition(gesture.position));
	}
	
	/// <summary>
	/// Handles the release point as a last move, then clears the stroke state so the next touch
	/// starts fresh. A release inside the box with no slash since the finger went down counts as a
	/// tap: enough taps bring up the helper button, and fewer start the tutorial if none is
	/// showing.
	/// </summary>
	void OnTouchUp(Gesture gesture) {
		Vector3 touchUpPosition = GetTouchPosition(gesture.position);
		HandleTouch(touchUpPosition);
		touchPosition = lastTouchPosition = Vector3.zero;
		lastIntersection = miraTo.IntersectionPoint.zero;
		
		if (slashCountWithoutFingerUp == 0 && miraTo.Math.PointInPolygon(touchUpPosition, boxPoints)) {
			if (++touchCountWithoutSlash >= rewardManager.levelRewardPopupTouchCountForHelperButton) {
				UserNeedsHelpToSlashTheBox();
			} else if (tutorial == null) {
				StartTutorial();
			}
		}
	}
	
	/// <summary>
	/// Converts screen coordinates to world space on a plane 10 units in front of the camera.
	/// </summary>
	Vector3 GetTouchPosition(Vector2 position) {
		return cam.ScreenToWorldPoint(new Vector3(position.x, position.y, 10));
	}
	
	/// <summary>
	/// Finds where the segment from the previous to the current touch point crosses the box
	/// outline, and slices when there are at least two crossings. A stroke may enter in one move
	/// and leave in a later one: entering gives one crossing, which is stored with no slice, and
	/// leaving then puts the stored entry first to give [entry, exit] and a slice.
	/// </summary>
	private void HandleTouch(Vector3 pos) {
		lastTouchPosition = touchPosition;
		touchPosition = pos;
		
		if (touchPosition.x - lastTouchPosition.x != 0 || touchPosition.y - lastTouchPosition.y != 0) {
			intersections.Clear();
			GetSegmentIntersectionPoints(lastTouchPosition, touchPosition, ref moveIntersections);
			
			int moveIntersectionCount = moveIntersections.Count;
			
			// With an entry stored, the segment from the entry point to the current position is
			// tested too. Crossings sharing an index with the entry or with this move's last
			// crossing are skipped, since the entry is already added and the move's own crossings
			// are appended next.
			if (lastIntersection.x != 0 || lastIntersection.y != 0) {
				intersections.Add(lastIntersection);
	
				GetSegmentIntersectionPoints(new Vector2(lastIntersection.x, lastIntersection.y), touchPosition, ref entryIntersections);
	
				int entryIntersectionCount = entryIntersections.Count;
				if (entryIntersectionCount > 0) {
					miraTo.IntersectionPoint lastMoveIntersection = moveIntersectionCount > 0 ? moveIntersections[moveIntersectionCount - 1] : miraTo.IntersectionPoint.zero;
					
					for (int i = 0; i < entryIntersectionCount; i++) {
						miraTo.IntersectionPoint entryIntersection = entryIntersections[i];

						if (entryIntersection.index != lastIntersection.index && lastMoveIntersection.index != entryIntersection.index && entryIntersection.x != 0 && entryIntersection.y != 0) {
							intersections.Add(entryIntersection);
						}
					}
					
					entryIntersections.Clear();
				}
			}
			
			if (moveIntersectionCount > 0) {
				for (int i = 0; i < moveIntersectionCount; i++) {
					intersections.Add(moveIntersections[i]);
				}
				
				moveIntersections.Clear();
			}
			
			int intersectionsCount = intersections.Count;
			if (intersectionsCount > 1) {
				SliceBox(intersections);
			}
			
			// The entry is kept only while the finger stays inside the box; leaving clears it so
			// the next entry starts a new stroke.
			if (miraTo.Math.PointInPolygon(touchPosition, boxPoints)) {
				if (intersectionsCount > 0) {
					lastIntersection = intersections[intersectionsCount - 1];
				}
			}
			else {
				lastIntersection = miraTo.IntersectionPoint.zero;
			}
		}
	}
	
	/// <summary>
	/// Squared distances kept in the same order as the list being filled, used to sort the
	/// crossings.
	/// </summary>
	protected List<float> tmpDistances;
	
	/// <summary>
	/// Tests the segment against each polygon edge, joining the last point to the first, and
	/// inserts every hit so the list stays ordered by squared distance from point1. For a segment
	/// from (-3, 0) to (3, 0), the right edge is hit first near x 1.28 (squared distance about
	/// 18.3). The left edge, hit near x -1.31 (about 2.85), is then inserted before it, giving left
	/// then right.
	/// </summary>
	private void GetSegmentIntersectionPoints(Vector2 point1, Vector2 point2, ref List<miraTo.IntersectionPoint> intersections) {
		int boxPointsLength = boxPoints.Length;
		int tmpIndex = 0;
		
		for (int i = 0; i < boxPointsLength; i++) {
			miraTo.ShapePoint boxPoint1 = boxPoints[i];
			miraTo.ShapePoint boxPoint2 = boxPoints[(i + 1)%boxPointsLength];
			
			miraTo.IntersectionPoint intersection;
			bool hasIntersection = miraTo.Math.SegmentsIntersection(point1, point2, boxPoint1, boxPoint2, out intersection, 0.1f);
			if (hasIntersection) {
				float distance = (miraTo.Math.DistanceSquared(point1, new Vector2(intersection.x, intersection.y)));
				
				tmpIndex = 0;
				// Finds the insertion index; with an empty list the loop ends before reading
				// tmpDistances, which is created on first use below.
				for (; tmpIndex < intersections.Count && distance > tmpDistances[tmpIndex]; tmpIndex++) {}
				
				if (tmpDistances == null) {
					tmpDistances = new List<float>(boxPointsLength);
				}
				
				tmpDistances.Insert(tmpIndex, distance);
				
				intersections.Insert(tmpIndex, intersection);
			}
		}
		
		if (tmpIndex > 0) {
			tmpDistances.Clear();
		}
	}
	#endregion
	
	#region Tutorial
	
	/// <summary>
	/// Only one tutorial exists at a time. It is parented to this popup at z -0.3 and given this
	/// object to receive its animation-complete callback.
	/// </summary>
	private void StartTutorial() {
		if (tutorial != null) {
			return;
		}
		
		Transform tutorialTransform = Instantiate(tutorialPrefab).transform;
		tutorialTransform.parent = transform;
		tutorialTransform.localPosition = new Vector3(0, 0, -0.3f);
		
		tutorial = tutorialTransform.GetComponent<LevelRewardTutorial>();
		
		tutorial.onAnimCompleteReceiverObject = gameObject;
	}
	
	/// <summary>
	/// Both stopping the tutorial and its animation finishing reset the idle timer, so Update shows
	/// it again after another tutorialShowTime seconds without slashing.
	/// </summary>
	private void StopTutorial() {
		tutorialTime = 0;
		DestroyTutorial();
	}
	
	private void OnTutorialAnimDidFinish() {
		tutorialTime = 0;
		DestroyTutorial();
	}
	
	private void DestroyTutorial() {
		if (tutorial != null) {
			Destroy(tutorial.gameObject);
			tutorial = null;
		}
	}
	#endregion

	#region Open the box

	/// <summary>
	/// Helper button path: opens the box as if it were fully slashed.
	/// </summary>
	private void OpenTheBox() {
		ShapeSlashed();
		
		LogEvent("HellperButtonPressed");
	}
	
	/// <summary>
	/// Does nothing while the button is already showing. Otherwise it raises the stored show count,
	/// and once that reaches levelRewardPopupHelperButtonShowCountForPermanent, later popups show
	/// the button from Init.
	/// </summary>
	private void UserNeedsHelpToSlashTheBox() {
		if (buttonOpenBox.gameObject.activeSelf) {
			return;
		}
		
		int showCount = rewardManager.levelRewardPopupHelperButtonShowCount + 1;
		rewardManager.SetLevelRewardPopupHelperButtonShowCount(showCount, true);
		
		if (showCount == rewardManager.levelRewardPopupHelperButtonShowCountForPermanent) {
			LogEvent("HelperButtonIsPermenant");
		}
		
		ShowOpenTheBoxButton();
		LogEvent("UserNeedsHelp");
	}
	
	#endregion
	
	#region Animation Events
	
	/// <summary>
	/// Reveals the reward, spawns the opening particles at the reward icon, and shifts the content
	/// up for the Collect button.
	/// </summary>
	private void OnRewardWillVisible() {
		ShowReward(rewardData);
		
		GameObject tmpParticle = Instantiate(boxOpenParticlePrefab);
		
		tmpParticle.transform.parent = transform;
		tmpParticle.transform.position = rewardIcon.transform.position;
		
		VerticallyAlignContentForButton();
	}
	
	private void PlayBoxOpenAnimation() {
		animator.SetTrigger("Open");
	}
	
	/// <summary>
	/// Setting isBoxOpened stops Update's shaking and tutorial timer; the Collect button appears.
	/// </summary>
	private void OnBoxOpenAnimationDidFinish() {
		isBoxOpened = true;
		
		buttonCollect.gameObject.SetActive(true);
		buttonCollect.text = LocalizationManager.GetTermTranslation("BUTTON/COLLECT", false, 0);
	}
	
	private void OnPlayBoxOpenSound() {
		if (soundBoxOpening != null) {
			audioSource.PlayOneShot(soundBoxOpening);
		}
	}

	#endregion

	#region Analytics

	/// <summary>
	/// Builds names like Reward:LevelComplete:Open:&lt;reward id&gt;, with an empty id when there
	/// is no reward data.
	/// </summary>
	private void LogEvent(string eventName) {
		AnalyticsManager.LogEvent("Reward:LevelComplete:" + eventName + ":" + (rewardData != null ? rewardData.id : string.Empty));
	}

	#endregion

	#region PopupContent Implementations
	
	public override void OnEnterScreen() {
		base.OnEnterScreen();
		
		if (soundBoxAppear != null) {
			audioSource.PlayOneShot(soundBoxAppear);
		}
	}
	
	#endregion
	
	private void ShowOpenTheBoxButton() {
		buttonOpenBox.gameObject.SetActive(true);
		buttonOpenBox.text = LocalizationManager.GetTermTranslation("LEVEL_REWARD/OPEN_THE_BOX", false, 0);
		
		VerticallyAlignContentForButton();
	}
	
	#region Button Action

	/// <summary>
	/// Enables or disables both buttons together.
	/// </summary>
	public override void OnButtonStatusChanged(bool enabled) {
		buttonCollect.isActive = buttonOpenBox.isActive = enabled;
	}
	
	/// <summary>
	/// Collect credits the reward before closing the popup; Open forces the box open through the
	/// helper path.
	/// </summary>
	private void On_ButtonUp(Button button) {
		switch(button.buttonName) {
		case "Collect":
			CollectRewards();
			popup.Close(true, true);
			break;
		case "Open":
			OpenTheBox();
			break;
		}
	}
	#endregion
}
