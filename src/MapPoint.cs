/*
 * Shows one level on the map as a button with plain or boss art, a level label, up to three stars
 * and a marker for the current level. Data from Init is applied by SetButton only while the
 * renderer is on screen; otherwise it waits in tmpPointData until OnBecameVisible or ForceRender.
 * SetButton compares the new data with the last applied data and boss type and changes only what
 * differs. The map is told of visibility changes, presses and the end of an unlock.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class MapPoint : Button
{
    private Map _map;

    [SerializeField]
    private int _level;
    public int level { get { return _level; } }

    private MapPointData _pointData;
    private MapPointData tmpPointData;
    private bool isPointDataDirty;
    private BossType _bossType;
    private bool _hasContainsMoreThanOneBoss;
    private GameObject currentPointAnim;

    private SpriteRenderer spriteRenderer;

    public Sprite activeSprite, passiveSprite;
    public Sprite activeBasicBossSprite, passiveBasicBossSprite;
    public Sprite bossBottomActiveSprite, bossBottomPassiveSprite;

    [System.Serializable]
    public struct MapBossSprite
    {
        public BossType bossType;
        public Sprite activeSprite;
        public Sprite passiveSprite;
    }
    public List<MapBossSprite> bossSprites;

    public TMPro.TextMeshPro label;
    public SpriteRenderer bossHeadRenderer;

    public Material activeFontMaterial, passiveFontMaterial;

    public GameObject[] stars = new GameObject[3];

    protected override void Awake()
    {
        base.Awake();
        // Points start non-interactive with an inactive, zero-star state, so the first SetButton
        // compares against that.
        isDisabled = true;
        _pointData = new MapPointData(false, false, 0, null);
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Init(Map map, bool isActiveLevel, bool isCurrentLevel, int starCount, LevelData levelData)
    {
        _map = map;
        // Off-screen points only store the data; calling Init again before they appear replaces
        // it, so only the latest is applied.
        if (_isVisible)
        {
            SetButton(new MapPointData(isActiveLevel, isCurrentLevel, starCount, levelData));
        }
        else
        {
            tmpPointData = new MapPointData(isActiveLevel, isCurrentLevel, starCount, levelData);
            isPointDataDirty = true;
        }
    }
    private void SetButton(MapPointData data)
    {
        // Update point visibility.
        bool containsMoreThanOneBoss;
        // The boss type and whether the level holds more than one boss choose the artwork; art and
        // label layout are redone only when one of these or the active state changes.
        BossType bossType = data.levelData.GetBossType(out containsMoreThanOneBoss);
        if ((bossType != _bossType) || (containsMoreThanOneBoss != _hasContainsMoreThanOneBoss) || (data.isActive != _pointData.isActive))
        {
            if (bossType == BossType.None)
            {
                // Without a boss type, a level with several bosses gets the basic boss sprite and
                // any other level the plain sprite, each in active or passive form.
                spriteRenderer.sprite = containsMoreThanOneBoss
                    ? (data.isActive ? activeBasicBossSprite : passiveBasicBossSprite)
                    : (data.isActive ? activeSprite : passiveSprite);
                bossHeadRenderer.sprite = null;
                bossHeadRenderer.gameObject.SetActive(false);

                // Level
                label.transform.localPosition = new Vector3(0, 0.17f, -0.1f);
                label.transform.localRotation = Quaternion.Euler(45, 0, 0);
                label.fontSize = 3f;
            }
            else
            {
                spriteRenderer.sprite = data.isActive ? bossBottomActiveSprite : bossBottomPassiveSprite;
                MapBossSprite bossSprite = GetBossSprites(bossType);

                bossHeadRenderer.gameObject.SetActive(true);
                bossHeadRenderer.sprite = data.isActive ? bossSprite.activeSprite : bossSprite.passiveSprite;

                // Level
                label.transform.localPosition = new Vector3(0, -0.201f, -0.1f);
                label.transform.localRotation = Quaternion.Euler(0, 0, 0);
                label.fontSize = 2.3f;
            }
        }
        // Update font material.
        if (data.isActive != _pointData.isActive)
        {
            label.fontSharedMaterial = data.isActive ? activeFontMaterial : passiveFontMaterial;
        }
        label.gameObject.SetActive(true);

        // Update point label.
        label.text = _level.ToString();

        // Update star positions if boss type is changed.
        if (bossType != _bossType)
        {
            if (bossType == BossType.None)
            {
                stars[0].transform.localPosition = new Vector3(-0.14f, 0.428f, -0.2f);
                stars[1].transform.localPosition = new Vector3(0.136f, 0.432f, -0.2f);
                stars[2].transform.localPosition = new Vector3(0f, 0.38f, -0.3f);
            }
            else
            {
                stars[0].transform.localPosition = new Vector3(-0.14f, 0.08f, -0.2f);
                stars[1].transform.localPosition = new Vector3(0.136f, 0.084f, -0.2f);
                stars[2].transform.localPosition = new Vector3(0f, 0.032f, -0.3f);
            }
        }

        // Update star visibility.
        if (data.starCount != _pointData.starCount)
        {
            // One star lights only stars[2], the centred one; otherwise the first starCount stars
            // show, so 2 shows stars[0] and stars[1]. Since the state starts at 0, a first count
            // of 0 leaves the stars as they were.
            if (data.starCount == 1)
            {
                stars[0].SetActive(false);
                stars[1].SetActive(false);
                stars[2].SetActive(true);
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    stars[i].SetActive(data.starCount > i);
                }
            }
        }

        // Active current cursor.
        SetCurrentLevel(data.isCurrent);

        // Make button interactable.
        isDisabled = !data.isActive;

        // Store level data for later use.
        _pointData = data;
        // These are stored last because every comparison above, and SetCurrentLevel, read the
        // previous values; setting _pointData first would make SetCurrentLevel see no change and
        // never add or remove the marker.
        _bossType = bossType;
        _hasContainsMoreThanOneBoss = containsMoreThanOneBoss;
    }
    private MapBossSprite GetBossSprites(BossType type)
    {
        // A boss type missing from bossSprites yields an empty entry whose null sprites leave the
        // head renderer blank.
        foreach (var i in bossSprites)
        {
            if (i.bossType == type)
            {
                return i;
            }
        }
        return new MapBossSprite();
    }

    public void Unlock(object onCompleteArg)
    {
        // The unlock effect is placed unparented, 0.2 above the point and 0.25 lower on z.
        GameObject anim = Instantiate(_map.assetManager.GetGameObject("Map Point Unlock"));
        Vector3 pos = transform.position;
        pos.y += 0.2f;
        pos.z -= 0.25f;
        anim.transform.position = pos;

        // Update level to active.
        SetButton(new MapPointData(true, false, _pointData.starCount, _pointData.levelData));

        // Set as current level.
        HOTweenTools.Invoke(SetAsCurrentLevel, 0.6f, UpdateType.TimeScaleIndependentUpdate);

        // Both calls use time-scale-independent updates: the point becomes current after 0.6 s,
        // and after 1.15 s it is enabled and the map receives onCompleteArg.
        HOTweenTools.Invoke1(OnUnlockAnimDidFinish, onCompleteArg, 1.15f, UpdateType.TimeScaleIndependentUpdate);

        soundManager.Play("New Level Unlock", 1f);
    }
    private void SetAsCurrentLevel()
    {
        SetCurrentLevel(true);
    }
    private void OnUnlockAnimDidFinish(object arg)
    {
        isDisabled = false;
        _map.OnMapPointUnlockAnimDidFinish(this, arg);
    }
    private void SetCurrentLevel(bool current)
    {
        // Only a change in the current state adds or removes the marker, so repeated calls never
        // stack markers.
        if (current == _pointData.isCurrent) return;
        _pointData.isCurrent = current;

        if (current)
        {
            currentPointAnim = Instantiate(_map.assetManager.GetGameObject("Map Point Current"));
            currentPointAnim.transform.parent = transform;
            currentPointAnim.transform.localPosition = new Vector3(0, -0.17f, 0.1f);
        }
        else if (currentPointAnim != null)
        {
            GameObject.Destroy(currentPointAnim);
            currentPointAnim = null;
        }
    }
    public void SetLevel(int level)
    {
        _level = level;
        if (transform.parent != null)
        {
            name = "Level - " + level;
        }
    }

    private bool _isVisible;
    public bool isVisible { get { return _isVisible; } }

    /// <summary>
    /// Unity calls this when the renderer comes into view of any camera; pending data is applied
    /// before the map is told.
    /// </summary>
    private void OnBecameVisible()
    {
        _isVisible = true;

        if (isPointDataDirty)
        {
            isPointDataDirty = false;
            SetButton(tmpPointData);
        }

        if (_map)
        {
            _map.OnPointVisible(this);
        }
        else
        {
            Debug.LogError("Map reference is not found when become visible. Map Point #" + _level);
        }
    }

    private void OnBecameInvisible()
    {
        _isVisible = false;

        if (_map)
        {
            _map.OnPointInvisible(this);
        }
        else
        {
            Debug.LogError("Map reference is not found when become invisible. Map Point #" + _level);
        }
    }

    public void ForceRender()
    {
        // Applies pending data even while off screen; without pending data nothing is redone.
        if (!isPointDataDirty) return;

        SetButton(tmpPointData);
        isPointDataDirty = false;
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        _map.OnMapPointButtonDown(this);
    }

    protected override void OnButtonUp(bool byTouch)
    {
        base.OnButtonUp(byTouch);

        // Releases not caused by touch still reach the base class but are not reported to the map.
        if (byTouch)
        {
            _map.OnMapPointButtonUp(this);
        }
    }

    public Color color
    {
        get
        {
            return spriteRenderer.color;
        }
        set
        {
            // Active points keep a white label whatever the tint; passive labels take the tint.
            spriteRenderer.color = bossHeadRenderer.color = value;
            label.color = _pointData.isActive ? Color.white : value;
        }
    }
    
    /// <summary>
    /// A value type, so changing _pointData.isCurrent edits the stored copy in place, and assigning
    /// one copies all fields.
    /// </summary>
    private struct MapPointData
    {
        public bool isActive;
        public bool isCurrent;
        public int starCount;
        public LevelData levelData;

        public MapPointData(bool isActive, bool isCurrent, int starCount, LevelData levelData)
        {
            this.isActive = isActive;
            this.isCurrent = isCurrent;
            this.starCount = starCount;
            this.levelData = levelData;
        }
    }
}
