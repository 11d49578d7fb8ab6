/*
 * Base class for typed obstacles, adding an optional stand child and a stand-versus-segment hit
 * test to BaseObstacle. Subclasses set _type in Awake. Init applies the optional speed overrides,
 * picks and attaches a stand prefab, then forwards everything to the base Init.
 */
using UnityEngine;
using miraTo;
using Ixtefen;
using Holoville.HOTween;

public class Obstacle : BaseObstacle
{
    public enum ObstacleType
    {
        None,
        Iron,
        FlatIron,
        Wood
    }

    [Header("Obstacle Settings")]
    public GameObject obstacleStandPrefab;
    public GameObject obstacleStandSmallPrefab;

    protected ObstacleType _type;
    protected Transform stand;

    public Obstacle()
    { }

    public ObstacleType type
    {
        get { return _type; }
    }

    /// <summary>
    /// A speed or rotationSpeed of -1 (the default) keeps the current value. Unbinded obstacles get
    /// the large stand. Otherwise the small stand is used only for rotating obstacles with a
    /// positive rotationSpeed, and that case also sets distanceFromShape to 0.03.
    /// </summary>
    public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector3[] points, Vector2 position, float angle, MoveableRotateType rotationType, PathData pathData = null, float speed = -1, float rotationSpeed = -1, bool unbinded = false)
    {
        if (speed > 0)
            _speed = speed;

        if (rotationSpeed > 0)
            _rotationSpeed = rotationSpeed;

        if (unbinded && obstacleStandPrefab != null)
        {
            stand = Instantiate(obstacleStandPrefab).transform;
        }
        else if (rotationSpeed > 0 && obstacleStandSmallPrefab != null && rotationType != MoveableRotateType.DoNotRotate)
        {
            stand = Instantiate(obstacleStandSmallPrefab).transform;
            distanceFromShape = 0.03f;
        }

        if (stand != null)
        {
            // The stand shares this object's layer and sits at its local origin.
            stand.gameObject.layer = gameObject.layer;
            stand.parent = transform;
            stand.localPosition = new Vector3(0, 0, 0);
        }

        base.Init(controller, shape, parent, points, position, angle, rotationType, pathData, unbinded);
    }

    public bool StandCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
    {
        Vector2 p;
        // The stand is treated as a circle of radius 0.2 around its world position projected to x
        // and y. On a miss, collidePoint is zero.
        if (stand != null && Math.CircleCollidesSegment((Vector2)stand.position, 0.2f, point1, point2, out p))
        {
            collidePoint = ConvertLocalPointToWorldPoint(p);
            return true;
        }
        collidePoint = Vector3.zero;
        return false;
    }
}
