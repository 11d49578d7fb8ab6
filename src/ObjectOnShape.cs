// Base of everything placed on a BoundaryShape: keeps the controller and shape, sits on the shape's front face
// (distanceFromShape above it) in the shape's space, and knows its model parts and their centre.
using UnityEngine;

public class ObjectOnShape : MonoBehaviour
{
    public GameObject shadow;
    public float distanceFromShape = 0f;

    [SerializeField]
    protected GameObject[] _parts;

    protected GameController _gameController;
    protected BoundaryShape _boundaryShape;
    protected bool _unbinded;
    protected Vector3 _center;

    public GameController gameController { get { return _gameController; } }
    public BoundaryShape boundaryShape { get { return _boundaryShape; } }
    public GameObject[] parts { get { return _parts; } }
    public virtual Vector3 center { get { return _center; } }

    protected void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, Quaternion rotation, bool unbinded)
    {
        _gameController = controller;
        _boundaryShape = shape;
        _unbinded = unbinded;

        transform.parent = parent;
        transform.localPosition = new Vector3(position.x, position.y, GetShapeOnZ());
        transform.localRotation = rotation;

        UpdateSizes();
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    // Local z of the object: the shape's front face less distanceFromShape.
    protected float GetShapeOnZ()
    {
        float frontZ = _boundaryShape != null ? _boundaryShape.frontZ : 0f;
        return frontZ - distanceFromShape;
    }

    // A point of the shape's plane (in the parent's space) in world space, at the object's depth.
    protected Vector3 ConvertLocalPointToWorldPoint(Vector2 point)
    {
        Vector3 local = new Vector3(point.x, point.y, GetShapeOnZ());
        Transform parent = transform.parent;
        return parent != null ? parent.TransformPoint(local) : local;
    }

    // Centre of the first part's renderer relative to the object, unrotated.
    public virtual void UpdateSizes()
    {
        Renderer r = null;
        if (_parts != null && _parts.Length > 0 && _parts[0] != null)
            r = _parts[0].GetComponent<Renderer>();
        if (r == null)
            r = GetComponentInChildren<Renderer>();
        if (r == null)
        {
            _center = Vector3.zero;
            return;
        }

        Vector3 c = transform.InverseTransformPoint(r.bounds.center);
        Vector3 scale = transform.localScale;
        _center = new Vector3(c.x * scale.x, c.y * scale.y, 0f);
    }
}
