/// <summary>
/// Map avatar that stores a level and level mode, and keeps its frame and picture hidden from Init
/// until SetProfilePicture receives a sprite, so no empty frame shows.
/// </summary>
public class MapPlayerAvatar : PlayerAvatar
{
    private int _level;
    public int level { get { return _level; } }

    private LevelMode _levelMode;
    public LevelMode levelMode { get { return _levelMode; } }

    public UnityEngine.SpriteRenderer frameRenderer;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(int level, LevelMode levelMode, string facebookId)
    {
        _level = level;
        _levelMode = levelMode;

        SetVisible(false);

        base.Init(facebookId, 40, 40);
    }

    protected override void SetProfilePicture(UnityEngine.Sprite sprite)
    {
        SetVisible(true);
        base.SetProfilePicture(sprite);
    }

    private void SetVisible(bool visible)
    {
        frameRenderer.gameObject.SetActive(visible);
        picRenderer.gameObject.SetActive(visible);
    }
}
