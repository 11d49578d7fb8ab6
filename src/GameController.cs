/*
 * The game scene's controller. It reads the level the map asked for (SceneManager's "level" argument
 * in DataManager's current level set and mode), builds each stage's BoundaryShape with its stars
 * and its other objects (iron edges, obstacles, death rings and sticks, dragons), which move on their own,
 * and turns the player's swipes into cuts: a swipe that crosses the shape cuts it along the line,
 * the side holding more stars stays and the other falls away. A stage is done once the shape left
 * is no bigger than the stage's target. A slash over a star (other than a sliceable one) breaks a
 * sword and the stage starts again; in ninja mode running out of the stage's slashes does the same.
 * With no sword left the level fails, unless extra swords are bought. Scores go to NewScoreKeeper,
 * counts to LevelStats, and EventManager's level and stage events tell the rest of the game
 * (SessionManager reports them to the server).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using miraTo;

public class GameController : MonoBehaviour {

	public static Camera cameraOrthographic;
	public static Camera cameraPerspective;

	[Header("Cameras")]
	public Camera orthographicCamera;		// HUD and popups
	public Camera perspectiveCamera;		// the board

	[Header("Linked Objects")]
	public Transform board;				// parent of the stage shapes
	public SliceBar sliceBar;
	public StarBar starBar;
	public StageBar stageBar;
	public SwordButton swordButton;
	public SlashCountWarning slashCountWarning;
	public AssetManager assetManager;
	public PowerUpController powerUpController;
	public Button getBackPieceButton;		// shown while a removed piece can come back

	[Header("Settings")]
	public float minSlashLength = 0.1f;
	public float comboTime = 1.5f;
	public float splitForce = 3f;
	public float stageChangeTime = 0.5f;
	public float popupDelay = 1f;

	[System.NonSerialized] public GameSoundManager soundManager;
	[System.NonSerialized] public MusicManager musicManager;
	[System.NonSerialized] public TutorialManager tutorialManager = new TutorialManager();
	[System.NonSerialized] public bool isTutorialEnabled;

	// Level state
	[System.NonSerialized] public string levelSetName;
	[System.NonSerialized] public LevelMode levelMode;
	[System.NonSerialized] public int level;
	[System.NonSerialized] public int stage;
	[System.NonSerialized] public LevelData levelData;
	[System.NonSerialized] public LevelStats levelStats;
	[System.NonSerialized] public bool isDailyChallengeLevel;
	[System.NonSerialized] public bool hasLevelPlayed;
	[System.NonSerialized] public GameMode gameMode;
	[System.NonSerialized] public float shapePercent = 1f;	// the shape left, of the stage's whole shape
	private UserLevelDifficultyData difficultyData;
	[System.NonSerialized] public float targetPercent;		// the stage is done at or below this
	[System.NonSerialized] public float leftPercent = 1f;	// the part still to cut, from 1 to 0
	[System.NonSerialized] public BoosterType activeBooster;	// the booster taken into the level

	private DataManager dataManager;
	private NewScoreKeeper scoreKeeper;
	private BoundaryShape boundaryShape;
	private List<Star> _stars = new List<Star>();
	private List<LevelBonusData> bonusesToThrow = new List<LevelBonusData>();

	private int swordCount;
	private int slashBudget;	// 0: no limit
	private int slashesLeft;
	private int combo;
	private float lastCutTime = -100f;

	private bool isStagePlaying;
	private bool isPopupLayerVisible;
	private bool isLevelStartPending;
	private bool isLevelCompleted;
	private bool isLevelFailed;
	private bool isNewLevelUnlocked;
	private bool isLeaving;
	private bool isPaused;
	private bool isPowerSlashReady;
	private bool isGetBackReady;

	private bool isTouching;
	private Vector2 slashStart;
	private List<IntersectionPoint> intersections = new List<IntersectionPoint>(4);

	public IEnumerable<Star> stars { get { return _stars; } }

	#region Lifecycle
	private void Awake()
	{
		cameraOrthographic = orthographicCamera;
		cameraPerspective = perspectiveCamera;

		dataManager = DataManager.Instance;
		soundManager = SoundManager.Instance as GameSoundManager;
		musicManager = MusicManager.Instance;
		if (assetManager == null) {
			assetManager = AssetManager.Instance;
		}
		if (powerUpController == null) {
			powerUpController = gameObject.AddComponent<PowerUpController>();
		}
		powerUpController.Init(this);
	}

	private void Start()
	{
		Device.InitDeviceData();
		Hashtable args = SceneManager.GetSceneArguments();
		level = (args != null && args.ContainsKey("level")) ? (int)args["level"] : 1;
		levelSetName = dataManager.currentLevelSetName;
		levelMode = dataManager.currentLevelMode;
		isDailyChallengeLevel = levelSetName == DailyChallenge.generalSetName;

		LevelData[] levels = dataManager.GetLevels(levelSetName);
		if (levels == null || level < 1 || level > levels.Length) {
			Debug.LogError("GameController: no level " + level + " in level set " + levelSetName);
			SceneManager.LoadMap(level, false, MapMenu.ShowReason.PlayerQuitLevel);
			return;
		}
		levelData = levels[level - 1];
		levelStats = new LevelStats(this);

		sliceBar.Init(Device.orthoScreenWidth - 2f * Config.uiContentMargin);
		stageBar.Init(levelData.stages, 0);

		PrepareLevel();
		EventManager.LevelWillStart(levelSetName, levelMode, level);
		isLevelStartPending = true;
		Popup preBoosterPopup = PopupManager.CreatePreBoosterPopup(this);
		preBoosterPopup.SetCloseCallBack(gameObject, "ReStartStage");
		preBoosterPopup.Show();
	}

	private void Update()
	{
		if (levelStats != null) {
			levelStats.Update(Time.deltaTime);
		}
	}

	private void OnEnable()
	{
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_TouchDown += OnTouchDown;
		EasyTouch.On_TouchUp += OnTouchUp;
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
	}

	private void OnDisable()
	{
		UnregisterEvents();
	}

	private void OnDestroy()
	{
		UnregisterEvents();
		if (levelStats != null) {
			levelStats.Dispose();
		}
	}

	private void UnregisterEvents()
	{
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_TouchDown -= OnTouchDown;
		EasyTouch.On_TouchUp -= OnTouchUp;
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
	}
	#endregion

	#region Level flow
	// Fresh counters for a play of the level from its first stage.
	private void PrepareLevel()
	{
		stage = 0;
		hasLevelPlayed = false;
		isLevelCompleted = isLevelFailed = false;
		activeBooster = BoosterType.None;
		isPowerSlashReady = isGetBackReady = false;
		SetSwordCount(isDailyChallengeLevel ? dataManager.dailyChallengeManager.GetCurrentSwordCount(levelMode) : dataManager.basicSettings.maxFailedCountInLevel, false);

		// The server's adjustments for this level: its difficulty goes into the reports, its multipliers into the targets.
		string powerUpToRemind;
		long damageToRemindPowerUp;
		SessionManager.Instance.GetLevelAdjustments(levelSetName, levelMode, out difficultyData, out powerUpToRemind, out damageToRemindPowerUp);
		if (difficultyData != null && difficultyData.level != level) {
			difficultyData = null;
		} else if (difficultyData != null) {
			dataManager.userData.levelData.SetLastDifficulty(levelSetName, levelMode, level, difficultyData.difficulty, true);
		}

		List<LevelStageData> stages = levelData.stages;
		NewScoreKeeper.ShapeScoreParameters[] parameters = new NewScoreKeeper.ShapeScoreParameters[stages.Count];
		for (int i = 0; i < stages.Count; i++) {
			parameters[i] = new NewScoreKeeper.ShapeScoreParameters(levelMode == LevelMode.Ninja, stages[i].slashCount, TargetPercent(i));
		}
		scoreKeeper = new NewScoreKeeper(parameters, level, null, null, OnScoreUpdate);
		starBar.InitWithStarScores(scoreKeeper.starScores[0], scoreKeeper.starScores[1], scoreKeeper.starScores[2]);
	}

	private float TargetPercent(int stageIndex)
	{
		float target = levelData.stages[stageIndex].GetTargetPercent(levelMode);
		return difficultyData != null ? target * difficultyData.GetShapePercentageDelta(stageIndex) : target;
	}

	// The booster chosen before the level: taken from the player's items and used in the level.
	public void UsePreBooster(BoosterType type)
	{
		activeBooster = type;
		if (type == BoosterType.None) {
			return;
		}
		InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
		dataManager.ChangeInGameItemCount(item, item.count - 1, true);
		isPowerSlashReady = type == BoosterType.PowerSlash;
		isGetBackReady = type == BoosterType.GetBackPiece;
		levelStats.BoosterUsed(stage, type);
		EventManager.BoosterUsed(type);
	}

	// Called by the end and pause popups before they close with "ReStartStage".
	public void ResetLevel()
	{
		isStagePlaying = false;
		ClearBoard(false);
		EventManager.GameReset();
		PrepareLevel();
		isLevelStartPending = true;
		EventManager.LevelRestarted(levelSetName, levelMode, level);
	}

	// Starts the current stage again (reached by SendMessage from the popups).
	public void ReStartStage()
	{
		if (isLevelStartPending) {
			isLevelStartPending = false;
			EventManager.LevelStart(levelSetName, levelMode, level);
			if (isDailyChallengeLevel) {
				dataManager.dailyChallengeManager.CurrentPartStarted(levelMode);
			}
		}
		StartCoroutine(StartStage(0f));
	}

	// Builds the current stage's shape and stars, after the given delay.
	private IEnumerator StartStage(float delay)
	{
		isStagePlaying = false;
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		LevelStageData stageData = levelData.stages[stage];

		bool animate = boundaryShape != null;
		ClearBoard(animate);

		GameObject shapeGo = new GameObject("Boundary Shape " + (stage + 1));
		shapeGo.transform.parent = board;
		shapeGo.layer = board.gameObject.layer;
		shapeGo.transform.localPosition = Vector3.zero;
		boundaryShape = shapeGo.AddComponent<BoundaryShape>();
		boundaryShape.Init(this, assetManager, stageData);
		if (activeBooster == BoosterType.GetBackPiece) {
			boundaryShape.EnableHistory();
			scoreKeeper.EnableHistory();
		}
		getBackPieceButton.gameObject.SetActive(false);
		if (animate) {
			boundaryShape.SwipeInAnimation(stageChangeTime, stageChangeTime * 0.5f);
		}

		gameMode = stageData.gameMode;
		targetPercent = TargetPercent(stage);
		shapePercent = leftPercent = 1f;
		slashBudget = (levelMode == LevelMode.Ninja) ? stageData.slashCount : 0;
		if (slashBudget > 0 && activeBooster == BoosterType.ExtraSlash) {
			slashBudget += BoosterController.extraSlashCount;
		}
		slashesLeft = slashBudget;
		combo = 0;
		sliceBar.Reset();
		slashCountWarning.Reset();
		UpdateSlashCountWarning();
		stageBar.SetCurrentStage(stage);

		List<LevelStarData> starDatas = stageData.GetStars(levelMode);
		if (starDatas != null) {
			foreach (LevelStarData starData in starDatas) {
				CreateStar(starData.type, starData.position, GetStartAngle(starData), starData.pathData);
			}
		}
		CreateObjects(stageData);
		bonusesToThrow = stageData.bonuses.FindAll(bonus => bonus.enabled);

		EventManager.StageReady(levelSetName, levelMode, level, stage);
		if (animate) {
			yield return new WaitForSeconds(stageChangeTime * 1.5f);
		}
		isStagePlaying = true;
		EventManager.StageStart(levelSetName, levelMode, level, stage);
	}

	private static float GetStartAngle(LevelStarData starData)
	{
		if (starData.angleType == Star.StarAngleType.Particular) {
			return starData.angle;
		}
		if (starData.angleType == Star.StarAngleType.Range) {
			return Random.Range(starData.angleStart, starData.angle);
		}
		return Random.Range(0f, 360f);
	}

	// Takes the stars and the shape off the board; the shape swipes out when animated.
	private void ClearBoard(bool animate)
	{
		foreach (Star star in _stars.ToArray()) {
			RemoveStar(star);
		}
		if (boundaryShape != null) {
			if (animate) {
				boundaryShape.SwipeOutAnimation(stageChangeTime, true);
			} else {
				boundaryShape.Destroy();
			}
			boundaryShape = null;
		}
	}

	private void CompleteStage()
	{
		isStagePlaying = false;
		isTouching = false;

		if (slashBudget > 0) {
			scoreKeeper.AddNinjaScoreFromExtraMoves(slashBudget, slashesLeft);
		}
		levelStats.StageComplete(stage, slashesLeft, shapePercent, powerUpController.activeBonus, activeBooster);
		EventManager.StageCompleted(levelSetName, levelMode, level, stage);
		scoreKeeper.CurrentShapeFinished();

		if (stage + 1 < levelData.stages.Count) {
			stage++;
			StartCoroutine(StartStage(popupDelay));
		} else {
			CompleteLevel();
		}
	}

	private void FailStage()
	{
		isStagePlaying = false;
		isTouching = false;

		// Enough of the shape cut: the save-me offer (out of slashes in ninja mode, the extra-slash offer) first
		SaveMe.SaveMeOfferReason offerReason;
		if (SaveMe.ShouldOffer(level, stage, leftPercent, levelStats, out offerReason)) {
			levelStats.SaveMePopupOpened();
			bool outOfSlashes = slashBudget > 0 && slashesLeft <= 0;
			PopupManager.CreateSaveMePopup(this, outOfSlashes ? InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash) : InGameItemKeys.GetSaveMeKey()).Show();
			return;
		}

		EventManager.StageFailed(levelSetName, levelMode, level, stage);
		scoreKeeper.CurrentShapeFailed();
		SetSwordCount(swordCount - 1, true);

		if (swordCount > 0) {
			StartCoroutine(StartStage(popupDelay));
		} else {
			StartCoroutine(After(popupDelay, ShowExtraSwordPopup));
		}
	}

	private void ShowExtraSwordPopup()
	{
		PopupManager.CreateExtraSwordBuyPopup(this).Show();
	}

	public void OnExtraSwordPurchasedOnHelperPopup(Popup popup)
	{
		SetSwordCount(swordCount + BoosterController.extraSwordCount, true);
		popup.SetCloseCallBack(gameObject, "ReStartStage");
	}

	// The stage goes on as it was, out of slashes with the extra slashes.
	public void OnSaveMePurchasedOnHelperPopup(Popup popup)
	{
		if (slashBudget > 0 && slashesLeft <= 0) {
			slashesLeft += BoosterController.extraSlashCount;
			UpdateSlashCountWarning();
		}
		popup.SetCloseCallBack(gameObject, "ContinueStage");
	}

	private void ContinueStage()
	{
		isStagePlaying = true;
	}

	public void OnExtraSwordDismissedOnHelperPopup(Popup popup)
	{
		FailLevel();
		if (isDailyChallengeLevel) {
			GoBackToMap();
		} else {
			popup.SetNextPopup(PopupManager.CreateLevelFailedPopup(this), true);
		}
	}

	private void FailLevel()
	{
		isLevelFailed = true;
		EventManager.LevelFailed(levelSetName, levelMode, level);
		levelStats.SendStatistics();
		if (isDailyChallengeLevel) {
			dataManager.dailyChallengeManager.CurrentPartFailed(levelMode);
		}
	}

	private void CompleteLevel()
	{
		isLevelCompleted = true;
		int starCount = scoreKeeper.numStars;
		levelStats.LevelComplete(dataManager.basicSettings.levelCompleteReward * starCount);
		isNewLevelUnlocked = dataManager.LevelCompleted(levelSetName, levelMode, level, starCount);
		EventManager.LevelComplete(levelSetName, levelMode, level);
		levelStats.SendStatistics();

		if (isDailyChallengeLevel) {
			dataManager.dailyChallengeManager.CurrentPartCompleted(levelMode);
			StartCoroutine(After(popupDelay, GoBackToMap));
		} else {
			StartCoroutine(After(popupDelay, ShowLevelCompletePopup));
		}
	}

	private IEnumerator After(float delay, System.Action action)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	private void ShowLevelCompletePopup()
	{
		PopupManager.CreateLevelCompletePopup(this, scoreKeeper).Show();
	}

	public void GoBackToMap()
	{
		GoBackToMap(level);
	}

	public void GoBackToMap(int levelToShow)
	{
		if (isLeaving) {
			return;
		}
		isLeaving = true;

		MapMenu.ShowReason reason = MapMenu.ShowReason.PlayerQuitLevel;
		if (isLevelCompleted) {
			reason = MapMenu.ShowReason.PlayerCompleteLevel;
		} else if (isLevelFailed) {
			reason = MapMenu.ShowReason.PlayerFailedLevel;
		} else {
			levelStats.SendStatistics();
			if (isDailyChallengeLevel) {
				dataManager.dailyChallengeManager.UserLeftFromCurrentPart(levelMode);
			}
		}
		EventManager.LevelQuit(levelSetName, levelMode, level, reason.ToString());
		SceneManager.LoadMap(levelToShow, isNewLevelUnlocked, reason);
	}

	private void SetSwordCount(int count, bool withAnimation)
	{
		swordCount = Mathf.Max(count, 0);
		swordButton.SetSwordCount(swordCount, withAnimation);
		if (isDailyChallengeLevel) {
			dataManager.dailyChallengeManager.SetCurrentSwordCount(swordCount, levelMode);
		}
	}

	private void OnScoreUpdate(NewScoreKeeper.NewScore score)
	{
		starBar.SetBarScore(score.totalScore);
	}
	#endregion

	#region Slashing
	private void OnTouchStart(Gesture gesture)
	{
		isTouching = CanSlash() && (gesture.pickedObject == null || gesture.pickedObject.GetComponent<Button>() == null);
		if (isTouching) {
			slashStart = ScreenToBoard(gesture.position);
		}
	}

	private void OnTouchDown(Gesture gesture)
	{
		if (isTouching) {
			TrySlash(ScreenToBoard(gesture.position));
		}
	}

	private void OnTouchUp(Gesture gesture)
	{
		if (isTouching) {
			TrySlash(ScreenToBoard(gesture.position));
		}
		isTouching = false;
	}

	private bool CanSlash()
	{
		return isStagePlaying && !isPopupLayerVisible && boundaryShape != null;
	}

	// A screen point on the shape's front face, in the shape's own coordinates.
	private Vector2 ScreenToBoard(Vector2 screenPosition)
	{
		Vector3 world = cameraPerspective.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, boundaryShape.distanceFromCamera));
		return boundaryShape.transform.InverseTransformPoint(world);
	}

	// Cuts once the line from the touch's start (or its last cut) crosses the shape.
	private void TrySlash(Vector2 end)
	{
		if (!CanSlash()) {
			isTouching = false;
			return;
		}
		Vector2 start = slashStart;
		if ((end - start).magnitude < minSlashLength) {
			return;
		}

		intersections.Clear();
		boundaryShape.GetSegmentIntersectionPoints(start, end, ref intersections);
		if (intersections.Count < 2) {
			return;
		}
		slashStart = end;
		Slash(start, end, intersections[0], intersections[1]);
	}

	private void Slash(Vector2 start, Vector2 end, IntersectionPoint ip1, IntersectionPoint ip2)
	{
		Vector2 p1 = new Vector2(ip1.x, ip1.y);
		Vector2 p2 = new Vector2(ip2.x, ip2.y);
		hasLevelPlayed = true;

		Transform shapeTransform = boundaryShape.transform;
		Vector3 worldP1 = shapeTransform.TransformPoint(p1);
		Vector3 worldP2 = shapeTransform.TransformPoint(p2);
		Plane[] slicePlanes = new Plane[] { new Plane(Vector3.Cross(worldP2 - worldP1, Vector3.forward), worldP1) };

		// Stars under the slash
		bool collided = false;
		foreach (Star star in boundaryShape.GetComponentsInChildren<Star>()) {
			if (star.isDetached || !star.IsCollideWithSegment(p1, p2)) {
				continue;
			}
			if (star.isSliceable) {
				star.Slice(slicePlanes, Vector3.back * splitForce, Vector3.forward * splitForce);
				levelStats.ObjectSliced(star.type.ToString(), 1);
			} else {
				collided = true;
				levelStats.CollidedWithObject(star.type.ToString(), 1);
			}
		}
		// Hazards under the slash: a visible death ring or stick, or an obstacle's stand, hurts like a star;
		// an invisible stick is cut with the shape
		Vector3 hit;
		List<DeathStick> slicedSticks = new List<DeathStick>();
		foreach (DeathRing ring in boundaryShape.GetComponentsInChildren<DeathRing>()) {
			if (ring.isMoving && !ring.isInvisible && ring.IsCollideWithSegment(p1, p2, out hit)) {
				collided = true;
				levelStats.CollidedWithObject(ring.GetType().Name, 1);
			}
		}
		foreach (DeathStick stick in boundaryShape.GetComponentsInChildren<DeathStick>()) {
			if (stick.status != DeathStick.DeathStickStatus.Normal || !stick.isMoving || !stick.IsCollideWithSegment(p1, p2, out hit)) {
				continue;
			}
			if (stick.isInvisible) {
				slicedSticks.Add(stick);
			} else {
				collided = true;
				levelStats.CollidedWithObject(stick.GetType().Name, 1);
			}
		}
		foreach (Obstacle obstacle in boundaryShape.GetComponentsInChildren<Obstacle>()) {
			if (obstacle.isMoving && obstacle.StandCollideWithSegment(p1, p2, out hit)) {
				collided = true;
				levelStats.CollidedWithObject(obstacle.type + "Obstacle", 1);
			}
		}
		bool powerSlash = isPowerSlashReady;
		if (collided && !powerSlash) {
			EventManager.PlayerCollided();
			if (!powerUpController.UseShield()) {
				FailStage();
				return;
			}
		}

		// Iron (an iron obstacle or iron edge across the slash) stops the cut; wood is cut with the shape
		IntersectionPoint obstacleHit;
		List<Obstacle> slicedObstacles = new List<Obstacle>();
		foreach (BaseObstacle obstacle in boundaryShape.GetComponentsInChildren<BaseObstacle>()) {
			if (!obstacle.isMoving || !obstacle.GetComponent<ObstacleShape>().GetSegmentIntersectionPoint(p1, p2, out obstacleHit)) {
				continue;
			}
			Obstacle sliceable = obstacle as Obstacle;
			if (sliceable != null && sliceable.type == Obstacle.ObstacleType.Wood) {
				slicedObstacles.Add(sliceable);
			} else if (!powerSlash) {
				return;
			}
		}

		// The cut: the side holding more stars (else the bigger one) stays
		ShapePoint[] slices1, slices2;
		bool firstShapeIsToTheRightOfCut;
		if (!boundaryShape.GetSlices(ip1, ip2, out slices1, out slices2, out firstShapeIsToTheRightOfCut)) {
			return;
		}
		int stars1 = CountStarsIn(slices1), stars2 = CountStarsIn(slices2);
		bool firstRemains = (stars1 != stars2) ? stars1 > stars2 : miraTo.Math.ShapeArea(slices1) >= miraTo.Math.ShapeArea(slices2);
		if (!boundaryShape.MeshDoesAllowCut(start, end, firstRemains, firstShapeIsToTheRightOfCut)) {
			return;
		}
		ShapePoint[] remaining = firstRemains ? slices1 : slices2;
		ShapePoint[] removed = firstRemains ? slices2 : slices1;

		Vector2 direction = (miraTo.Math.GetShapeCenter(removed) - miraTo.Math.GetShapeCenter(remaining)).normalized;
		Vector3 force = new Vector3(direction.x, direction.y, -0.5f) * splitForce;
		Vector3 torque = new Vector3(0f, 0f, Random.Range(-1f, 1f) * splitForce);
		float percentBefore = shapePercent;

		RemovedShape removedShape = boundaryShape.CreateSlice(start, end, ref remaining, ref removed, firstRemains, force, torque, direction * 0.05f, slicePlanes, firstRemains, firstShapeIsToTheRightOfCut);

		// Wood and invisible sticks under the slash lose the part on the removed side
		RemovedObstacle removedPart;
		foreach (Obstacle obstacle in slicedObstacles) {
			if (obstacle.GetComponent<ObstacleShape>().Slice(p1, p2, removed, true, out removedPart)) {
				removedPart.Kick(force, torque);
				levelStats.ObjectSliced(obstacle.type + "Obstacle", 1);
			}
		}
		foreach (DeathStick stick in slicedSticks) {
			if (stick.Slice(p1, p2, removed, true, out removedPart)) {
				removedPart.Kick(force, torque);
				levelStats.ObjectSliced(stick.GetType().Name, 1);
			}
		}

		// Obstacles and iron edges on the piece that went fall with it
		foreach (BaseObstacle obstacle in boundaryShape.GetComponentsInChildren<BaseObstacle>()) {
			if (obstacle.isMoving && miraTo.Math.PointInPolygon(obstacle.position, removed)) {
				obstacle.transform.parent = removedShape.transform;
				obstacle.Detach();
			}
		}

		// Stars on the piece that went fall with it, and so do the stars a power slash went through
		foreach (Star star in _stars.ToArray()) {
			if (!star.isDetached && (miraTo.Math.PointInPolygon(star.position, removed) || powerSlash && star.IsCollideWithSegment(p1, p2))) {
				star.Kick(force, torque);
			}
		}

		isPowerSlashReady = false;
		shapePercent = boundaryShape.areaPercentage;
		OnShapeCut(percentBefore - shapePercent);
		getBackPieceButton.gameObject.SetActive(isGetBackReady && isStagePlaying && boundaryShape.IsReadyForGetBackPiece());
	}

	// The get-back booster: the last removed piece comes back with the percentage, slice bar and score it took.
	private void GetBackPiece()
	{
		getBackPieceButton.gameObject.SetActive(false);
		if (!CanSlash() || !boundaryShape.GetBackRemovedPiece()) {
			return;
		}
		scoreKeeper.RewindOneStepInHistory();
		shapePercent = boundaryShape.areaPercentage;
		UpdateLeftPercent();
		sliceBar.SetPercentage(leftPercent, 0f);
		isGetBackReady = false;
	}

	// The part of the stage still to cut, from the shape left and the target.
	private void UpdateLeftPercent()
	{
		float toCut = 1f - targetPercent;
		leftPercent = toCut > 0f ? Mathf.Clamp01((shapePercent - targetPercent) / toCut) : 0f;
	}

	private int CountStarsIn(ShapePoint[] polygon)
	{
		int count = 0;
		foreach (Star star in _stars) {
			if (miraTo.Math.PointInPolygon(star.position, polygon)) {
				count++;
			}
		}
		return count;
	}

	private void OnShapeCut(float cutPercent)
	{
		combo = (Time.time - lastCutTime <= comboTime) ? combo + 1 : 0;
		lastCutTime = Time.time;
		if (combo > levelStats.GetMaxCombo(stage)) {
			levelStats.SetMaxCombo(stage, combo);
		}

		UpdateLeftPercent();
		float toCut = 1f - targetPercent;

		levelStats.ShapeSliced(stage, 1, cutPercent);
		EventManager.ShapeSliced(cutPercent);
		scoreKeeper.AddSliceScore(shapePercent, cutPercent, combo);
		sliceBar.SetPercentage(leftPercent, toCut > 0f ? Mathf.Clamp01(cutPercent / toCut) : 1f);
		if (soundManager != null) {
			soundManager.PlaySlashSound(Mathf.Min(combo, 3));
		}

		if (slashBudget > 0) {
			slashesLeft--;
			UpdateSlashCountWarning();
		}

		if (shapePercent <= targetPercent) {
			CompleteStage();
		} else if (slashBudget > 0 && slashesLeft <= 0) {
			FailStage();
		} else {
			ThrowBonuses();
		}
	}

	// Throws each of the stage's bonuses once the part of the shape cut off reaches its percentage
	// (times the server's threshold multiplier for this player).
	private void ThrowBonuses()
	{
		Dictionary<BonusType, UserLevelDifficultyData.BonusModifier> modifiers = difficultyData != null ? difficultyData.GetBonusModifiers(stage) : null;
		foreach (LevelBonusData bonus in bonusesToThrow.ToArray()) {
			UserLevelDifficultyData.BonusModifier modifier;
			float threshold = bonus.percentage;
			if (modifiers != null && modifiers.TryGetValue(bonus.type, out modifier)) {
				threshold *= modifier.thresholdMultiplier;
			}
			if (1f - shapePercent >= threshold) {
				bonusesToThrow.Remove(bonus);
				powerUpController.ThrowBonus(bonus.type);
			}
		}
	}

	private void UpdateSlashCountWarning()
	{
		SlashCountWarning.WarningTypes type = SlashCountWarning.WarningTypes.None;
		if (slashBudget > 0) {
			if (slashesLeft <= 1) {
				type = SlashCountWarning.WarningTypes.High;
			} else if (slashesLeft == 2) {
				type = SlashCountWarning.WarningTypes.Mid;
			} else if (slashesLeft == 3) {
				type = SlashCountWarning.WarningTypes.Low;
			}
		}
		slashCountWarning.SetWarningType(type);
	}

	private void OnPopupLayerVisible()
	{
		isPopupLayerVisible = true;
		isTouching = false;
	}

	private void OnPopupLayerInvisible()
	{
		isPopupLayerVisible = false;
		if (isPaused) {
			isPaused = false;
			EventManager.GameResumed();
		}
	}

	// The back key or the pause button, while the stage is played with no popup over it.
	private void OnPhysicalBackButtonPressed()
	{
		if (!CanSlash()) {
			return;
		}
		isPaused = true;
		EventManager.GamePaused();
		PopupManager.CreatePausePopup(level, this).Show();
	}

	private void On_ButtonUp(Button button)
	{
		if (button.buttonName == "Pause") {
			OnPhysicalBackButtonPressed();
		} else if (button.buttonName == "GetBackPiece") {
			GetBackPiece();
		}
	}
	#endregion

	#region Stars and objects
	public void AddStar(Star star)
	{
		if (!_stars.Contains(star)) {
			_stars.Add(star);
		}
	}

	public void AddStar(Star.StarType type, Vector2 position, float angle)
	{
		CreateStar(type, position, angle, null);
	}

	private Star CreateStar(Star.StarType type, Vector2 position, float angle, PathData pathData)
	{
		GameObject prefab = assetManager.GetStarPrefab(type);
		Star star = (prefab != null) ? Instantiate(prefab).GetComponent<Star>() : null;
		if (star == null) {
			Debug.LogWarning("GameController: no star prefab for " + type);
			return null;
		}
		star.Init(this, boundaryShape, boundaryShape.starContainer, position, angle, pathData, false, 1f);
		AddStar(star);
		return star;
	}

	// The stage's iron edges, obstacles, death rings and sticks and dragons, on the shape's containers.
	private void CreateObjects(LevelStageData stageData)
	{
		for (int i = 0; i < boundaryShape.shapePoints.Length; i++) {
			if (boundaryShape.shapePoints[i].type == ShapePointType.Iron) {
				NewObject<IronEdge>("Iron Edge").Init(this, boundaryShape, boundaryShape.ironEdgeContainer, i);
			}
		}
		foreach (LevelObstacleData data in stageData.obstacles ?? new List<LevelObstacleData>()) {
			float speed = stageData.woodObstacleSpeed, turn = stageData.woodObstacleRotationSpeed;
			if (data.type == Obstacle.ObstacleType.Iron) {
				speed = stageData.ironObstacleSpeed;
				turn = stageData.ironObstacleRotationSpeed;
			} else if (data.type == Obstacle.ObstacleType.FlatIron) {
				speed = stageData.flatIronObstacleSpeed;
				turn = stageData.flatIronObstacleRotationSpeed;
			}
			Vector3[] points = data.points != null ? data.points.ToArray() : LevelEditorSettings.defaultObstacleShapePoints;
			NewObject<Obstacle>(data.type + " Obstacle").Init(this, boundaryShape, boundaryShape.obstacleContainer, points, data.position, data.angle, data.rotateType, data.pathData, speed, turn, data.unbinded);
		}
		foreach (LevelDeathRingData data in stageData.deathRings ?? new List<LevelDeathRingData>()) {
			DeathRing ring = NewObject<DeathRing>("Death Ring");
			ring.Init(this, boundaryShape, boundaryShape.othersContainer, data.position, data.angle, data.radius, data.speed, data.pathData);
			ring.SetObstacleSettings(data.settings);
		}
		foreach (LevelDeathStickData data in stageData.deathSticks ?? new List<LevelDeathStickData>()) {
			DeathStick stick = NewObject<DeathStick>("Death Stick");
			stick.Init(this, boundaryShape, boundaryShape.othersContainer, data.position, data.angle, data.length, data.rotationStartAngle, data.rotateType, data.speed, data.pathData);
			stick.SetObstacleSettings(data.settings);
		}
		foreach (LevelDragonData data in stageData.dragons ?? new List<LevelDragonData>()) {
			Dragon dragon = NewObject<Dragon>("Dragon");
			dragon.Init(this, boundaryShape, boundaryShape.othersContainer, data.position, data.angle, data.pathData);
			AddStar(dragon);
		}
	}

	public T NewObject<T>(string prefabName) where T : Component
	{
		return Instantiate(assetManager.GetGameObject(prefabName)).GetComponent<T>();
	}

	// Takes the star off the board and destroys it.
	public void RemoveStar(Star star)
	{
		_stars.Remove(star);
		star.Destroy();
	}

	// The object has left the board (kicked, exploded or sliced) and is no longer the game's.
	public void DetachObject(MoveableObject detachedObject)
	{
		Star star = detachedObject as Star;
		if (star != null) {
			_stars.Remove(star);
		}
	}
	#endregion

	#region Effects
	public void Shake()
	{
		Shake(0.1f, 0.3f, true, 0, false);
	}

	// Shakes the shape, or else the board's camera.
	public void Shake(float magnitude, float time, bool shakeShape, int maxMagnitudeTime, bool useUnscaledTime)
	{
		if (shakeShape && boundaryShape != null) {
			boundaryShape.Shake(magnitude, time, maxMagnitudeTime, useUnscaledTime);
			return;
		}
		Shake shake = perspectiveCamera.GetComponent<Shake>();
		if (shake == null) {
			shake = perspectiveCamera.gameObject.AddComponent<Shake>();
		}
		shake.StartShake(magnitude, time, maxMagnitudeTime, useUnscaledTime);
	}
	#endregion
}
