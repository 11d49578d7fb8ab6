/*
 * The start. Unity is the host that calls this code and no scene file is written, so this class
 * does the host's part: it registers a builder for each scene the code loads, loads the first one,
 * runs frames and reads commands, one a line, from standard input or from the file named as its
 * argument (see README.md).
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// Every member is static, and the only shared value is the board layer constant; Main drives Start
/// once and then Execute per input line.
/// </summary>
public static class Program
{
	/// <summary>
	/// Layer of the game board; both cameras' culling masks are built from it, so changing it moves
	/// them in step.
	/// </summary>
	const int boardLayer = 8;

	/// <summary>
	/// Returns 0 whether input ends or a quit command arrives; with an argument, commands come from
	/// that file, otherwise from the console.
	/// </summary>
	public static int Main(string[] args)
	{
		Start();
		using (TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In) {
			string line;
			while ((line = input.ReadLine()) != null) {
				// Lines are trimmed so stray spaces do not change matching. Execute returns false
				// only for quit, which has already called Engine.Quit, so Main returns without
				// calling it again.
				if (!Execute(line.Trim()))
					return 0;
			}
		}
		Engine.Quit();
		return 0;
	}

	// Registers the scenes and loads the first one.
	public static void Start()
	{
		// Each builder is registered under the name later given to a load call, so these names
		// must match the strings passed to LoadScene.
		Engine.RegisterScene("Loader", BuildLoader);
		Engine.RegisterScene("Menu", BuildMenu);
		Engine.RegisterScene("Game", BuildGame);
		Engine.LoadScene("Loader");
		// One engine step runs before Main reads its first command.
		Engine.Step();
	}

	// The first scene: the game's singletons, kept across scenes, then the scene the loader is asked for.
	static void BuildLoader()
	{
		NewCamera("Loader Camera", true, -10f);
		// The whole block is guarded by DataManager.Instance, so when the loader scene is built
		// again with that instance present, no second set of kept objects is created.
		if (DataManager.Instance == null) {
			Device.InitDeviceData();
			Keep<DataManager>("DataManager");
			Keep<MainTimer>("MainTimer");
			Keep<GSManager>("GSManager");
			Keep<SessionManager>("SessionManager");
			// The callback casts the average to int before logging it, so 58.7 is logged as 58.
			Keep<AverageFPSChecker>("AverageFPSChecker").Init(avgFPS => AnalyticsManager.LogEvent("Performance:AverageFPS", (int)avgFPS));
			Keep<SocialManager>("SocialManager");
			Keep<NewsManager>("NewsManager");
			Keep<AdManager>("AdManager");
			Keep<GameSoundManager>("SoundManager");
			// The extra type passed to Keep puts an AudioSource on the same root object; the music
			// list has one item, loaded from the Resources path Music/Level Complete.
			MusicManager music = Keep<MusicManager>("MusicManager", typeof(AudioSource));
			music.musics = new[] { new MusicManager.MusicItem { name = "Level Complete", sound = Resources.Load<AudioClip>("Music/Level Complete") } };
		}
		// Falls back to the menu when no scene name was requested.
		SceneManager.LoadScene(SceneManager.GetSceneNameToLoad() ?? "Menu");
	}

	// The menu: title screen, map with its points, tabs, dashboard and corner buttons.
	static void BuildMenu()
	{
		NewCamera("Main Camera", true, -10f);
		// Created with Obj rather than Keep, so each scene build gets a fresh AssetManager that is
		// not kept across scenes.
		AssetManager assets = Obj(null, "AssetManager").AddComponent<AssetManager>();
		GameObject root = Obj(null, "Menu");
		MenuController menu = root.AddComponent<MenuController>();
		menu.mainMenu = Obj(root, "Main Menu");
		// The Play button's messages go to the menu root, where MenuController sits.
		Btn<Button>(menu.mainMenu, "Play", "Play", root);
		GameObject mapGo = Obj(root, "Map Menu");
		MapMenu mapMenu = mapGo.AddComponent<MapMenu>();
		menu.mapMenu = mapMenu;
		mapMenu.assetManager = assets;
		mapMenu.menuController = menu;

		GameObject dashGo = Obj(mapGo, "Dashboard");
		Dashboard dash = dashGo.AddComponent<Dashboard>();
		dash.assetManager = assets;
		dash.board = Obj(dashGo, "Board");
		dash.energyCell = Cell(dash.board, "Energy", dash);
		dash.softCoinCell = Cell(dash.board, "Soft Coin", dash);
		dash.hardCoinCell = Cell(dash.board, "Hard Coin", dash);
		GameObject timerGo = Obj(dash.board, "Energy Timer");
		dash.energyTimer = timerGo.AddComponent<DashboardTimer>();
		dash.energyTimer.board = Obj(timerGo, "Board");
		dash.energyTimer.flexLabel = Flex<FlexableLabel>(dash.energyTimer.board, "Time");
		// The same setup is applied to all three cells: each button's name is changed to "Plus",
		// and an Animator registers OnUpdateContentText for the Increase and Decrease clips.
		foreach (DashboardCell cell in new[] { dash.energyCell, dash.softCoinCell, dash.hardCoinCell }) {
			// Replaces the name that Cell gave the button, which was the cell's own name.
			cell.button.buttonName = "Plus";
			Animator animator = cell.gameObject.AddComponent<Animator>();
			animator.AddClipEvents("Increase", "OnUpdateContentText");
			animator.AddClipEvents("Decrease", "OnUpdateContentText");
		}
		dash.storeButton = Btn<Button>(dash.board, "Store", "Store", dashGo);
		dash.storeButton.useSpecificMethod = true;
		dash.storeButton.upMethodName = "OnButtonPressed";
		dash.badge = Badge(dash.board);
		dash.infiniteEnergySprite = new Sprite();
		mapMenu.dashboard = dash;

		// A single point template that both the main map and the event map use.
		GameObject point = Engine.CreatePrefab("Map Point");
		point.AddComponent<SpriteRenderer>().sprite = new Sprite();
		point.AddComponent<BoxCollider2D>().size = Vector2.one;
		MapPoint mapPoint = point.AddComponent<MapPoint>();
		mapPoint.label = Label(point, "Label");
		mapPoint.bossHeadRenderer = NewSprite(point, "Boss Head");
		mapPoint.bossHeadRenderer.gameObject.SetActive(false);
		// Three star objects, all hidden at first.
		mapPoint.stars = new[] { Obj(point, "Star 1"), Obj(point, "Star 2"), Obj(point, "Star 3") };
		foreach (GameObject star in mapPoint.stars)
			star.SetActive(false);
		mapPoint.bossSprites = new List<MapPoint.MapBossSprite>();
		Map map = Obj(mapGo, "Main Map").AddComponent<Map>();
		// Behind the bars and buttons, which take the touches over it.
		map.transform.localPosition = new Vector3(0f, 0f, 1f);
		map.pointPrefab = point;
		GameObject piece = Engine.CreatePrefab("Map Piece");
		NewSprite(piece, "Background");
		// Both map pieces share the same template and differ only in their name string.
		map.pieces.Add(new MapPieceItem(piece, "map_1"));
		map.pieces.Add(new MapPieceItem(piece, "map_2"));
		mapMenu.mainMap = map;
		map.avatarPrefab = Engine.CreatePrefab("Map Player Avatar");
		MapPlayerAvatar friendAvatar = map.avatarPrefab.AddComponent<MapPlayerAvatar>();
		// Offset of a friend's avatar from the point it is placed on.
		friendAvatar.transform.localPosition = new Vector3(-0.6f, 0.4f, -0.1f);
		friendAvatar.frameRenderer = NewSprite(map.avatarPrefab, "Frame");
		friendAvatar.picRenderer = Obj(map.avatarPrefab, "Picture").AddComponent<SpriteRenderer>();
		mapMenu.btnSettings = Btn<Button>(mapGo, "Settings", "Settings", mapGo);
		mapMenu.btnInvite = Btn<FriendInviteButton>(mapGo, "Friend Invite", "FriendInvite", mapGo);
		mapMenu.btnDojo = Btn<Button>(mapGo, "Dojo", "Dojo", mapGo);
		Btn<Button>(mapGo, "Home", "Home", mapGo).transform.localPosition = new Vector3(0f, -4.6f, 0f);

		GameObject offerGo = Obj(mapGo, "Special Offer");
		MapSpecialOfferButton offer = offerGo.AddComponent<MapSpecialOfferButton>();
		offer.button = Btn<Button>(offerGo, "Offer Pack", "OfferPack", offerGo);
		offer.priceTag = Obj(offerGo, "Price Tag").transform;
		offer.priceTagLabel = Label(offer.priceTag.gameObject, "Label");
		offer.labelTitle = Label(offerGo, "Title");
		offer.labelTimer = Label(offerGo, "Timer");
		offer.imageRenderer = NewSprite(offerGo, "Image");
		offer.imageSprites = new List<SpriteListItem>();
		mapMenu.btnSpecialOffer = offer;

		// Awakes when the map first shows it, with its parts linked.
		GameObject starterGo = Obj(mapGo, "Starter Pack");
		starterGo.SetActive(false);
		starterGo.transform.localPosition = new Vector3(-2.5f, -2f, 0f);
		StarterPackButton starter = starterGo.AddComponent<StarterPackButton>();
		starter.button = Btn<Button>(starterGo, "Starter Pack Button", "StarterPack", mapGo);
		starter.imageRenderer = NewSprite(starterGo, "Image");
		starter.imageBgRenderer = NewSprite(starterGo, "Image Bg");
		starter.timerLabel = Label(starterGo, "Timer");
		starter.titleLabel = Label(starterGo, "Title");
		starter.priceTag = Obj(starterGo, "Price Tag").transform;
		starter.priceTagLabel = Label(starter.priceTag.gameObject, "Label");
		// One placeholder sprite is shared by all four pack sprite fields.
		starter.coinPackSprite = starter.starterPackSprite = starter.coinPackBgSprite = starter.starterPackBgSprite = new Sprite();
		mapMenu.btnStarterPack = starter;

		GameObject dcGo = Obj(mapGo, "Daily Challenge");
		DailyChallengeButton dc = dcGo.AddComponent<DailyChallengeButton>();
		dc.button = Btn<Button>(dcGo, "Daily Challenge Button", "DailyChallenge", mapGo);
		dc.rendererIcon = NewSprite(dcGo, "Icon");
		dc.rendererImage = NewSprite(dcGo, "Image");
		dc.labelTitle1 = Label(dcGo, "Title 1");
		dc.labelTitle2 = Label(dcGo, "Title 2");
		dc.labelTimer = Label(dcGo, "Timer");
		dc.badge = Badge(dcGo);
		dc.glow = Obj(dcGo, "Glow");
		// The sprites get distinct names, so they can be told apart.
		dc.spriteActive = new Sprite { name = "Daily Challenge Active" };
		dc.spriteActiveNinja = new Sprite { name = "Daily Challenge Active Ninja" };
		dc.spritePassive = new Sprite { name = "Daily Challenge Passive" };
		dc.spritePlayIcon = new Sprite { name = "Daily Challenge Play" };
		dc.spriteLockIcon = new Sprite { name = "Daily Challenge Lock" };
		dc.spriteCheckIcon = new Sprite { name = "Daily Challenge Check" };
		mapMenu.btnDailyChallenge = dc;

		GameObject tab = Engine.CreatePrefab("Level Mode Button");
		// The tab hangs below its anchor, so the row sits under the top bar.
		BoxCollider2D tabCollider = tab.AddComponent<BoxCollider2D>();
		tabCollider.size = new Vector2(1f, 0.8f);
		tabCollider.offset = new Vector2(0f, -0.6f);
		LevelModeButton tabButton = tab.AddComponent<LevelModeButton>();
		tabButton.label = Label(tab, "Label");
		tabButton.bgRenderer = NewSprite(tab, "Bg");
		tabButton.iconRenderer = NewSprite(tab, "Icon");
		tabButton.badge = Badge(tab);
		tabButton.badge.gameObject.SetActive(false);
		LevelModeButtonController tabs = Obj(mapGo, "Level Mode Buttons").AddComponent<LevelModeButtonController>();
		tabs.buttonPrefab = tab;
		tabs.mapMenu = mapMenu;
		mapMenu.levelModeButtonCtrl = tabs;
		// All four tab sprites share one placeholder sprite.
		mapMenu.spriteCasualLevelButtonOn = mapMenu.spriteCasualLevelButtonOff = mapMenu.spriteNinjaLevelButtonOn = mapMenu.spriteNinjaLevelButtonOff = new Sprite();

		GameObject infoGo = Obj(mapGo, "Player Info");
		MapPlayerInfo info = infoGo.AddComponent<MapPlayerInfo>();
		GameObject avatar = Obj(infoGo, "Avatar");
		info.playerAvatar = avatar.AddComponent<PlayerAvatar>();
		info.playerAvatar.picRenderer = avatar.AddComponent<SpriteRenderer>();
		// The cast is needed because Flex returns the FlexableLabel base type, even though it
		// added a NumberBadge.
		info.playerBadge = (NumberBadge)Flex<NumberBadge>(infoGo, "Messages Badge");
		info.avatarButton = Btn<Button>(infoGo, "Avatar Button", "Avatar", infoGo);
		info.avatarButton.useSpecificMethod = true;
		info.avatarButton.upMethodName = "OnAvatarButtonUp";
		info.starContainer = Obj(infoGo, "Stars").transform;
		info.starLabel = Label(info.starContainer.gameObject, "Star Count");
		mapMenu.playerInfo = info;

		GameObject eventMap = Engine.CreatePrefab("Event Map");
		// The event map reuses the main map's point template.
		eventMap.AddComponent<EventMap>().pointPrefab = point;
		mapMenu.eventMapPrefab = eventMap;
	}

	// The game: the HUD camera, the board camera, the controller and the HUD.
	static void BuildGame()
	{
		// The HUD camera is orthographic at z -10 and is tagged MainCamera, so Camera.main in the
		// tap command resolves to it. The board camera is perspective at z -12 and is not tagged.
		Camera hudCamera = NewCamera("HUD Camera", true, -10f);
		Camera boardCamera = NewCamera("Board Camera", false, -12f);
		Obj(null, "AssetManager").AddComponent<AssetManager>();
		GameController game = Obj(null, "Game Controller").AddComponent<GameController>();
		game.orthographicCamera = hudCamera;
		game.perspectiveCamera = boardCamera;
		game.board = Obj(null, "Board").transform;
		// The board camera draws the board's layer; the HUD camera draws the rest over it.
		game.board.gameObject.layer = boardLayer;
		// With layer 8 the board mask is 1 << 8 = 256, and the HUD mask has every bit except 256,
		// so each camera draws what the other skips.
		boardCamera.cullingMask = 1 << boardLayer;
		hudCamera.cullingMask = ~(1 << boardLayer);

		GameObject hud = Obj(null, "HUD");
		SliceBar slice = Obj(hud, "Slice Bar").AddComponent<SliceBar>();
		slice.bar = Mesh(slice.gameObject, "Bar");
		slice.bg = NewSprite(slice.gameObject, "Bg").gameObject;
		slice.bgGlow = NewSprite(slice.gameObject, "Bg Glow").gameObject;
		slice.bgSprite_iPhone = slice.bgSprite_iPad = new Sprite();
		slice.barMaterial_iPhone = slice.barMaterial_iPad = slice.glowMaterial_iPhone = slice.glowMaterial_iPad = new Material();
		game.sliceBar = slice;
		StarBar starBar = Obj(hud, "Star Bar").AddComponent<StarBar>();
		starBar.barBg = NewSprite(starBar.gameObject, "Bar Bg").gameObject;
		starBar.bar = Mesh(starBar.gameObject, "Bar");
		for (int i = 0; i < 3; i++)
			starBar.stars[i] = NewSprite(starBar.gameObject, "Star " + (i + 1));
		starBar.starOnSprite = starBar.starOffSprite = new Sprite();
		game.starBar = starBar;
		StageBar stageBar = Obj(hud, "Stage Bar").AddComponent<StageBar>();
		stageBar.pointPrefab = Engine.CreatePrefab("Stage Point");
		stageBar.pointPrefab.AddComponent<SpriteRenderer>();
		stageBar.activeSprite = stageBar.passiveSprite = stageBar.pastSprite = new Sprite();
		// One point sprite for each of the two boss types, Dragon and Demon.
		stageBar.bossPointSprites = new[] {
			new StageBar.PointBossSprite { bossType = BossType.Dragon, sprite = new Sprite() },
			new StageBar.PointBossSprite { bossType = BossType.Demon, sprite = new Sprite() } };
		game.stageBar = stageBar;
		GameObject sword = Obj(hud, "Sword Button");
		// The sword sits bottom left, the pause button top right and the get-back-piece button
		// bottom right. These are world positions, set inside the orthographic half-height of 5
		// that NewCamera gives.
		sword.transform.position = new Vector3(-2.2f, -4.3f, 0f);
		Animator swordAnimator = sword.AddComponent<Animator>();
		swordAnimator.AddClipEvents("Break", "OnChangeBadgeNumberWithAnimation");
		swordAnimator.AddClipEvents("Count Fill", "OnChangeBadgeNumberWithAnimation");
		swordAnimator.AddClipEvents("Count Fill From Begining", "OnChangeBadgeNumberWithAnimation");
		// A 3D collider, unlike the 2D ones Btn adds; the tap command searches for both kinds.
		sword.AddComponent<BoxCollider>();
		game.swordButton = sword.AddComponent<SwordButton>();
		game.swordButton.badgeLabel = Label(sword, "Badge");
		game.slashCountWarning = Obj(hud, "Slash Count Warning").AddComponent<SlashCountWarning>();
		game.slashCountWarning.material = new Material();
		// Pause and Get Back Piece send their messages to the Game Controller object.
		Btn<Button>(hud, "Pause", "Pause", game.gameObject).transform.position = new Vector3(2.2f, 4.3f, 0f);
		game.getBackPieceButton = Btn<Button>(hud, "Get Back Piece", "GetBackPiece", game.gameObject);
		game.getBackPieceButton.transform.position = new Vector3(2.2f, -4.3f, 0f);
	}

	/// <summary>
	/// Both orthographicSize and fieldOfView are set, and the camera's projection decides which one
	/// applies. Only orthographic cameras are tagged MainCamera.
	/// </summary>
	static Camera NewCamera(string name, bool orthographic, float z)
	{
		Camera camera = Obj(null, name).AddComponent<Camera>();
		camera.orthographic = orthographic;
		camera.orthographicSize = 5f;
		camera.fieldOfView = 60f;
		camera.transform.position = new Vector3(0, 0, z);
		if (orthographic)
			camera.gameObject.tag = "MainCamera";
		return camera;
	}

	/// <summary>
	/// With a null parent, the object is left at the root.
	/// </summary>
	static GameObject Obj(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	static SpriteRenderer NewSprite(GameObject parent, string name)
	{
		SpriteRenderer sprite = Obj(parent, name).AddComponent<SpriteRenderer>();
		// Each renderer gets a new empty sprite, so it is never left without one.
		sprite.sprite = new Sprite();
		return sprite;
	}

	static GameObject Mesh(GameObject parent, string name)
	{
		GameObject go = Obj(parent, name);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static TextMeshPro Label(GameObject parent, string name)
	{
		return Obj(parent, name).AddComponent<TextMeshPro>();
	}

	// A button that sends its messages to the receiver's components.
	static T Btn<T>(GameObject parent, string name, string buttonName, GameObject receiver) where T : Button
	{
		// The GameObject takes the display name, while buttonName is the identifier the button
		// carries. The unit box collider lets both touches and the tap command find it.
		SpriteRenderer sprite = NewSprite(parent, name);
		sprite.sharedMaterial = new Material();
		sprite.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one;
		T button = sprite.gameObject.AddComponent<T>();
		button.buttonName = buttonName;
		// With useBroadcast set, the button's messages go to receiverGameObject.
		button.useBroadcast = true;
		button.receiverGameObject = receiver;
		return button;
	}

	static TextBadge Badge(GameObject parent)
	{
		GameObject go = Obj(parent, "Badge");
		TextBadge badge = go.AddComponent<TextBadge>();
		badge.label = Label(go, "Label");
		badge.badgeRenderer = go.AddComponent<SpriteRenderer>();
		return badge;
	}

	/// <summary>
	/// The caller picks the concrete label type, but the result is typed as the base class, so
	/// callers that need the subtype must cast it.
	/// </summary>
	static FlexableLabel Flex<T>(GameObject parent, string name) where T : FlexableLabel
	{
		GameObject go = Obj(parent, name);
		FlexableLabel flex = go.AddComponent<T>();
		flex.label = Label(go, "Label");
		flex.bgLeft = NewSprite(go, "Left");
		flex.bgRight = NewSprite(go, "Right");
		flex.bgMid = NewSprite(go, "Mid");
		return flex;
	}

	static DashboardCell Cell(GameObject parent, string name, Dashboard dashboard)
	{
		GameObject go = Obj(parent, name);
		DashboardCell cell = go.AddComponent<DashboardCell>();
		cell.cellName = name;
		cell.dashboard = dashboard;
		cell.iconSprite = cell.iconGlowSprite = cell.bgSprite = cell.longBgSprite = new Sprite();
		cell.icon = NewSprite(go, "Icon");
		cell.iconGlow = NewSprite(go, "Glow");
		cell.contentImage = NewSprite(go, "Image");
		cell.contentLabel = Label(go, "Text");
		cell.bg = NewSprite(go, "Bg");
		// The cell's button is named after the cell and sends its messages to the cell's own
		// object.
		cell.button = Btn<Button>(go, name + " Button", name, go);
		return cell;
	}

	// A root object with the component, kept across scenes.
	static T Keep<T>(string name, params Type[] others) where T : Component
	{
		// The extra component types are added when the object is created, and DontDestroyOnLoad
		// keeps this root object when a new scene loads.
		GameObject go = new GameObject(name, others);
		UnityEngine.Object.DontDestroyOnLoad(go);
		return go.AddComponent<T>();
	}

	// Runs one command line; false after quit.
	public static bool Execute(string line)
	{
		// Runs of spaces split into one gap, blank lines are skipped, and a line whose first word
		// starts with # is a comment; both return true.
		string[] a = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
			return true;
		switch (a[0]) {
		case "tap":
			Vector2 p;
			// With two numbers, tap uses those screen coordinates directly. Any other argument
			// list is read as an object name, so "tap 1 2 3" looks for an object called "1 2 3".
			if (a.Length == 3 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out p.x)
			    && float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out p.y)) {
				Touch(p, p, 1);
			} else if (a.Length >= 2) {
				// The name is cut from the raw line after its first space rather than from the
				// split words, so names with spaces such as "Daily Challenge Button" keep them.
				string name = line.Substring(line.IndexOf(' ') + 1).Trim();
				// Takes the first active object with that exact name that has a collider of either
				// kind; a 3D collider is preferred when the object has both.
				GameObject go = Engine.ActiveObjects().Find(o => o.name == name && (o.GetComponent<Collider>() != null || o.GetComponent<Collider2D>() != null));
				Collider c = go ? go.GetComponent<Collider>() : null;
				Collider2D c2 = go ? go.GetComponent<Collider2D>() : null;
				if ((c == null && c2 == null) || Camera.main == null) {
					Console.WriteLine("tap: no active object with a collider named " + name);
				} else {
					// The tap lands on the collider's bounds centre, converted to screen space
					// through the camera tagged MainCamera.
					p = Camera.main.WorldToScreenPoint(c != null ? c.bounds.center : c2.bounds.center);
					Touch(p, p, 1);
				}
			}
			return true;
		case "swipe":
			float[] v = new float[4];
			// Exactly five words are required and all four values must parse as invariant floats;
			// otherwise a usage message is printed and the line is skipped.
			for (int i = 0; i < 4; i++)
				if (a.Length != 5 || !float.TryParse(a[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) {
					Console.WriteLine("swipe: needs X1 Y1 X2 Y2");
					return true;
				}
			// The swipe moves over six frames: "swipe 0 0 60 0" moves through x = 10, 20, ... 60,
			// one step per frame.
			Touch(new Vector2(v[0], v[1]), new Vector2(v[2], v[3]), 6);
			return true;
		case "back":
			// The back press is followed by one step, so it is handled before the next command.
			EventManager.PhysicalBackButtonPressed();
			Engine.Step();
			return true;
		case "wait":
			float s;
			// The time is read in seconds, and Engine.Run is given those seconds.
			if (a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s))
				Engine.Run(s);
			else
				Console.WriteLine("wait: needs seconds");
			return true;
		case "pause":
			// The real thread sleeps between the pause and the resume, and the resume is passed
			// the same duration. The milliseconds are truncated: 1.5 gives 1500 and 0.0019 gives
			// 1.
			if (a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s)) {
				Engine.ApplicationPause(true, 0f);
				System.Threading.Thread.Sleep((int)(s * 1000));
				Engine.ApplicationPause(false, s);
				Engine.Step();
			} else
				Console.WriteLine("pause: needs seconds");
			return true;
		case "dump":
			Console.WriteLine("--- screen");
			// Prints each active object as a slash-joined path from its root, for example
			// "Menu/Map Menu/Dashboard/Board/Energy/Text: 5". Text is added only for an enabled
			// TextMeshPro, and objects hidden from the hierarchy are skipped.
			foreach (GameObject go in Engine.ActiveObjects()) {
				if ((go.hideFlags & HideFlags.HideInHierarchy) != 0)
					continue;
				string path = go.name;
				for (Transform t = go.transform.parent; t != null; t = t.parent)
					path = t.name + "/" + path;
				TMPro.TextMeshPro text = go.GetComponent<TMPro.TextMeshPro>();
				Console.WriteLine(text != null && text.enabled ? path + ": " + text.text : path);
			}
			Console.WriteLine("---");
			return true;
		case "quit":
			// Returning false is what ends Main's read loop.
			Engine.Quit();
			return false;
		default:
			// An unknown command is reported and reading goes on.
			Console.WriteLine("Unknown command: " + line);
			return true;
		}
	}

	// A touch down at one screen point that moves to the other over some frames, then lifts.
	static void Touch(Vector2 from, Vector2 to, int frames)
	{
		// The sequence is start, step, then one move and one step for each frame, then end and
		// step, which is frames + 2 steps in all; a tap with frames = 1 takes three steps.
		EasyTouch.HostTouchStart(from);
		Engine.Step();
		for (int i = 1; i <= frames; i++) {
			// The loop starts at i = 1, so the first move already leaves the start point and the
			// last move lands exactly on the end point.
			EasyTouch.HostTouchMove(Vector2.Lerp(from, to, (float)i / frames));
			Engine.Step();
		}
		EasyTouch.HostTouchEnd(to);
		Engine.Step();
	}
}
