/*
 * One level set's map. InitMap builds it once: a MapPiece per entry of pieces, stacked upwards, and
 * a MapPoint per level of the set (from pointPrefab), on a winding path, all under one content
 * object that a vertical drag scrolls. SetMap shows a mode: it fills every point from the player's
 * progress, scrolls to the level to show, streams in the pieces near the view and, once they are
 * loaded, tells the ready receiver. When start popups are allowed and the level to show is the one
 * just opened, that point plays its unlock, framed by OnMapActionStart and OnMapActionDidFinish, as
 * is the fade of a change of mode.
 * A tap on an open point starts its level, or asks for energy when the player has too little.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour
{
    public delegate void MapAction();
    public static event MapAction OnMapActionStart;
    public static event MapAction OnMapActionDidFinish;

    [Header("Pieces")]
    public List<MapPieceItem> pieces = new List<MapPieceItem>();
    public float pieceHeight = 10f;

    [Header("Points")]
    public GameObject pointPrefab;
    public float firstPointY = -3f;
    public float pointSpacing = 1.5f;
    public float pathWidth = 1.5f;

    [Header("Friends")]
    public GameObject avatarPrefab;

    private DataManager dataManager;
    private string _levelSetName;
    private LevelMode _levelMode;
    private AssetManager _assetManager;
    private Transform content;
    private List<MapPiece> mapPieces = new List<MapPiece>();
    private List<MapPoint> points = new List<MapPoint>();
    private List<MapPlayerAvatar> avatars = new List<MapPlayerAvatar>();
    private LevelData[] levels;

    private GameObject readyReceiver;
    private string readyMethod;

    private bool isInputEnabled = true;
    private bool isDragging;
    private int dragFinger = -1;

    public string levelSetName { get { return _levelSetName; } }
    public LevelMode levelMode { get { return _levelMode; } }
    public AssetManager assetManager { get { return _assetManager; } }

    public void SetMapReadyCallback(GameObject receiver, string method)
    {
        readyReceiver = receiver;
        readyMethod = method;
    }

    public void InitMap(string levelSetName, LevelMode levelMode, AssetManager assetManager, MapMenu mapMenu)
    {
        dataManager = DataManager.Instance;
        _levelSetName = levelSetName;
        _levelMode = levelMode;
        _assetManager = assetManager;

        content = new GameObject("Content").transform;
        content.parent = transform;
        content.localPosition = Vector3.zero;

        for (var i = 0; i < pieces.Count; i++)
        {
            if (pieces[i].prefab == null)
                continue;

            var pieceObject = new GameObject("Piece " + (i + 1));
            pieceObject.transform.parent = content;
            pieceObject.transform.localPosition = new Vector3(0f, i * pieceHeight, 0f);
            var piece = pieceObject.AddComponent<MapPiece>();
            piece.Init(this, pieces[i].spriteNames, pieces[i].prefab);
            mapPieces.Add(piece);
        }

        levels = dataManager.GetLevels(levelSetName) ?? new LevelData[0];

        for (var level = 1; level <= levels.Length; level++)
        {
            var point = Instantiate(pointPrefab).GetComponent<MapPoint>();
            point.transform.parent = content;
            point.transform.localPosition = GetPointPosition(level);
            point.SetLevel(level);
            points.Add(point);
        }
    }

    /// <summary>
    /// levelToShow -1 shows the current level, the first one not finished yet.
    /// </summary>
    public void SetMap(LevelMode levelMode, int levelToShow, bool allowPopupAtStart)
    {
        _levelMode = levelMode;

        var currentLevel = GetCurrentLevel();
        // The level just opened is shown locked first, so its unlock can play once the map is ready.
        var unlockLevel = allowPopupAtStart && levelToShow > 1 && levelToShow == currentLevel ? currentLevel : -1;

        UpdatePoints(unlockLevel);
        ScrollTo(levelToShow > 0 ? levelToShow : currentLevel);
        SetDarknessMode(false);

        StopAllCoroutines();
        StartCoroutine(LoadPieces(unlockLevel > 0 ? points[unlockLevel - 1] : null));
    }

    public void ChangeLevelMode(LevelMode levelMode)
    {
        _levelMode = levelMode;

        UpdatePoints(-1);
        ScrollTo(GetCurrentLevel());
        UpdatePieces();
        SetDarknessMode(true);
        StartCoroutine(ModeChangeAction());
    }

    /// <summary>
    /// The change of darkness is a map action: the menu and the top bar wait for its second.
    /// </summary>
    IEnumerator ModeChangeAction()
    {
        if (OnMapActionStart != null)
            OnMapActionStart();

        yield return new WaitForSeconds(1f);

        if (OnMapActionDidFinish != null)
            OnMapActionDidFinish();
    }

    public virtual void ClearCameraEffects()
    {
    }

    public void SetInputEnabled(bool enabled)
    {
        isInputEnabled = enabled;
        isDragging = false;

        foreach (var point in points)
        {
            point.isActive = enabled;
        }
    }

    int GetCurrentLevel()
    {
        return Mathf.Max(1, Mathf.Min(dataManager.GetLastFinishedLevel(_levelSetName, _levelMode) + 1, levels.Length));
    }

    Vector3 GetPointPosition(int level)
    {
        return new Vector3(Mathf.Sin(level * 1.1f) * pathWidth, firstPointY + (level - 1) * pointSpacing, -0.1f);
    }

    /// <summary>
    /// Points up to the current level are open and show their stars. No OnBecameVisible comes when
    /// nothing is drawn, so each point is made to apply its data at once.
    /// </summary>
    void UpdatePoints(int lockedLevel)
    {
        var currentLevel = GetCurrentLevel();

        for (var i = 0; i < points.Count; i++)
        {
            var level = i + 1;
            var isActive = level <= currentLevel && level != lockedLevel;
            points[i].Init(this, isActive, isActive && level == currentLevel, dataManager.GetLevelStars(_levelSetName, _levelMode, level), levels[i]);
            points[i].ForceRender();
        }
        UpdateFriendAvatars();
    }

    /// <summary>
    /// Each friend's picture at the level they play in this map's mode (maps without an avatar
    /// prefab show none).
    /// </summary>
    void UpdateFriendAvatars()
    {
        foreach (var avatar in avatars)
            Destroy(avatar.gameObject);
        avatars.Clear();
        if (avatarPrefab == null)
            return;

        foreach (var friend in SocialManager.Instance.friendProfiles)
        {
            int level;
            if (friend.levels == null || !friend.levels.TryGetValue(_levelMode.ToString(), out level) || level < 1 || level > points.Count)
                continue;
            var avatar = Instantiate(avatarPrefab).GetComponent<MapPlayerAvatar>();
            avatar.transform.SetParent(points[level - 1].transform, false);
            avatar.Init(level, _levelMode, friend.facebookId);
            avatars.Add(avatar);
        }
    }

    void SetDarknessMode(bool withAnimation)
    {
        foreach (var piece in mapPieces)
        {
            piece.SetDarknessMode(_levelMode == LevelMode.Ninja, withAnimation);
        }
    }

    void ScrollTo(int level)
    {
        if (points.Count == 0)
            return;

        var y = GetPointPosition(Mathf.Clamp(level, 1, points.Count)).y;
        content.localPosition = new Vector3(0f, -y, 0f);
    }

    /// <summary>
    /// Pieces within one and a half piece heights of the view are loaded; the others are unloaded.
    /// </summary>
    void UpdatePieces()
    {
        var viewY = -content.localPosition.y;

        for (var i = 0; i < mapPieces.Count; i++)
        {
            if (Mathf.Abs(i * pieceHeight - viewY) <= pieceHeight * 1.5f)
                mapPieces[i].Load();
            else
                mapPieces[i].Unload();
        }
    }

    IEnumerator LoadPieces(MapPoint unlockPoint)
    {
        UpdatePieces();

        // A piece that finishes loading sets its darkness from the map's mode itself.
        while (mapPieces.Exists(p => p.isLoading))
            yield return null;

        if (readyReceiver != null)
            readyReceiver.SendMessage(readyMethod, SendMessageOptions.DontRequireReceiver);

        if (unlockPoint != null)
        {
            if (OnMapActionStart != null)
                OnMapActionStart();

            unlockPoint.Unlock(null);
        }
    }

    #region Point Callbacks
    public void OnMapPointButtonDown(MapPoint point)
    {
    }

    public void OnMapPointButtonUp(MapPoint point)
    {
        if (!isInputEnabled)
            return;

        var level = point.level;

        if (!dataManager.HasEnoughEnergyForStartLevel(_levelSetName, level))
        {
            PopupManager.CreateOutOfEnergyPopup(dataManager.EnergyCountForStartLevel(_levelSetName, level), "Map").Show();
            return;
        }

        SetInputEnabled(false);

        dataManager.currentLevelSetName = _levelSetName;
        dataManager.currentLevelMode = _levelMode;

        SceneManager.LoadGame(level);
    }

    // Points draw themselves; nothing on the map depends on which of them are in view.
    public void OnPointVisible(MapPoint point)
    {
    }

    public void OnPointInvisible(MapPoint point)
    {
    }

    public void OnMapPointUnlockAnimDidFinish(MapPoint point, object arg)
    {
        if (OnMapActionDidFinish != null)
            OnMapActionDidFinish();
    }
    #endregion

    #region Scrolling
    void OnEnable()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
        GSEventManager.OnFriendsListUpdated += UpdateFriendAvatars;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
        GSEventManager.OnFriendsListUpdated -= UpdateFriendAvatars;
    }

    /// <summary>
    /// A drag scrolls only when it starts on the map itself or on nothing, not on a button over it.
    /// </summary>
    void On_TouchStart(Gesture gesture)
    {
        var picked = gesture.pickedObject;
        dragFinger = (picked == null || picked.transform.IsChildOf(transform)) ? gesture.fingerIndex : -1;
    }

    void On_TouchDown(Gesture gesture)
    {
        if (!isInputEnabled || content == null || gesture.fingerIndex != dragFinger || points.Count == 0)
            return;

        // Past a few pixels the touch is a scroll, so the point it started on must not start a level.
        if (!isDragging && (gesture.position - gesture.startPosition).magnitude > 10f)
        {
            isDragging = true;
            foreach (var point in points)
                point.Release();
        }

        if (!isDragging)
            return;

        var camera = Camera.main;
        var unitsPerPixel = camera.orthographicSize * 2f / Screen.height;
        var y = content.localPosition.y + gesture.deltaPosition.y * unitsPerPixel;
        content.localPosition = new Vector3(0f, Mathf.Clamp(y, -GetPointPosition(points.Count).y, -firstPointY), 0f);
        UpdatePieces();
    }

    void On_TouchUp(Gesture gesture)
    {
        if (gesture.fingerIndex == dragFinger)
        {
            dragFinger = -1;
            isDragging = false;
        }
    }
    #endregion
}
