/*
 * A star moving on the boundary shape: it bounces inside the shape's outline (or follows its path)
 * and turns along its way. A slash that crosses it hurts the player, except for a sliceable kind
 * (bamboo). The game can slice, explode, freeze, change, kick or detach it; subclasses add their
 * own looks and actions. GameController keeps the list of the stars on the board.
 */
using System;
using UnityEngine;

public class Star : MoveableObject {

	// Stored as numbers in level XML (<str><t>).
	public enum StarType {
		Gold = 0,
		Saw = 1,
		Bamboo = 2,
		Big = 3,
		Comet = 4,
		CometChild = 5,
		Doom = 6,
		DoomChild = 7
	}

	// How the start direction is given in level XML (<str><at>): random, one angle, or a range.
	public enum StarAngleType {
		None = 0,
		Particular = 1,
		Range = 2
	}

	public enum StarStatus {
		Normal,
		Frozen
	}

	[Header("Star Settings")]
	[SerializeField] protected StarType _type = StarType.Gold;
	[SerializeField] protected float _radius = 0.25f;
	[SerializeField] protected bool _freezable = true;
	[SerializeField] protected bool _explodable = true;
	[SerializeField] protected bool _changableToBamboo = true;

	protected SoundManager _soundManager;
	protected bool _isDebugMode;
	protected StarStatus _coreStatus = StarStatus.Normal;

	private bool _isDetached;
	private bool _isDestroyed;

	private const string iceBlockAssetName = "Power Up Ice Block";
	private const float fallbackSpeed = 1f;

	// Properties
	public StarType type { get { return _type; } }
	public SoundManager soundManager { get { return _soundManager; } }
	// A star in debug mode (an editor preview) stands still.
	public bool isDebugMode { set { _isDebugMode = value; } }
	public virtual float radiusForSlice { get { return _radius; } }
	public bool isSliceable { get { return _type == StarType.Bamboo; } }
	public bool isDetached { get { return _isDetached; } }

	public Vector3 size {
		get {
			Renderer r = GetComponentInChildren<Renderer>();
			return r != null ? r.bounds.size : Vector3.one * _radius * 2f;
		}
	}

	// Runtime methods
	protected override void Awake()
	{
		base.Awake();
		_soundManager = SoundManager.Instance;
		// A star always moves; MoveableObject times its path by the speed.
		if (_speed <= 0f) {
			_speed = fallbackSpeed;
		}
	}

	public virtual void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 pos, float angle, PathData pathData, bool changing, float scale)
	{
		transform.localScale = Vector3.one * scale;
		_radius *= scale;

		base.Init(controller, shape, parent, pos, angle, angle, MoveableRotateType.ByDirection, pathData);
	}

	protected override void UpdateLogic(float delta)
	{
		if (!_isMoving || _isDebugMode) {
			return;
		}

		if (path != null) {
			base.UpdateLogic(delta);
			return;
		}

		Vector3 oldPosition = _position;
		bool collided;
		GetFreeMovementPositionAndVelocity(delta, true, out _position, out _velocity, out collided);
		UpdateFreeMovementRotation(delta, _position - oldPosition);
	}

	// One step of free movement bouncing inside the shape. With applyCorrection a star found outside
	// the outline (the shape was cut under it) is moved back toward the shape's centre.
	protected void GetFreeMovementPositionAndVelocity(float delta, bool applyCorrection, out Vector3 newPosition, out Vector3 newVelocity, out bool collided)
	{
		Vector3 target = new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z);
		collided = CollideWithShape(target, out newPosition, out newVelocity);

		if (applyCorrection && !_boundaryShape.PointIsInside(newPosition)) {
			Vector2 center = miraTo.Math.GetShapeCenter(_boundaryShape.shapePoints);
			Vector2 toCenter = center - (Vector2)newPosition;
			float step = Mathf.Min(toCenter.magnitude, Mathf.Max(_speed, _radius) * delta);
			if (step > 0f) {
				Vector2 move = toCenter.normalized * step;
				newPosition.x += move.x;
				newPosition.y += move.y;
			}
		}
	}

	protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
	{
		float t = 0f;
		Vector2 v = Vector2.zero;
		miraTo.Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, _radius, ref t, ref v);
		return v;
	}

	// Whether the slash from point1 to point2 (on the shape's plane) passes over the star.
	public bool IsCollideWithSegment(Vector2 point1, Vector2 point2)
	{
		return miraTo.Math.CircleCollidesSegment(_position, radiusForSlice, point1, point2);
	}

	// Star methods
	public virtual void Slice(Plane[] slicePlanes, Vector3 force, Vector3 torque)
	{
		_isMoving = false;
		Detach();
	}

	public virtual void Explode()
	{
		if (!_explodable) {
			return;
		}
		_gameController.RemoveStar(this);
	}

	// Puts a new star of the given kind in this one's place.
	public virtual void ChangeTo(StarType newType)
	{
		if (newType == _type || (newType == StarType.Bamboo && !_changableToBamboo)) {
			return;
		}
		float angle = miraTo.Math.Angle2D(0f, 0f, _velocity.x, _velocity.y);
		_gameController.AddStar(newType, _position, angle);
		_gameController.RemoveStar(this);
	}

	// Stops the star inside an ice block for the given seconds.
	public virtual void Freeze(float duration)
	{
		if (!_freezable || _coreStatus == StarStatus.Frozen) {
			return;
		}
		GameObject prefab = _gameController.assetManager.GetGameObject(iceBlockAssetName);
		PowerUpIceBlock iceBlock = prefab != null ? Instantiate(prefab).GetComponent<PowerUpIceBlock>() : null;
		if (iceBlock == null) {
			return;
		}
		_coreStatus = StarStatus.Frozen;
		iceBlock.Init(this, duration, Vector3.zero, Vector3.one);
	}

	public void OnFreezeDidFinish()
	{
		_coreStatus = StarStatus.Normal;
	}

	// Takes the star off the board: the game no longer moves it against the slash.
	public virtual void Detach()
	{
		if (_isDetached) {
			return;
		}
		_isDetached = true;
		_gameController.DetachObject(this);

		foreach (StarAddOn addOn in GetComponentsInChildren<StarAddOn>()) {
			addOn.OnStarDetached();
		}
	}

	// Throws the star off the board; it falls and is removed once out of sight.
	public virtual void Kick(Vector3 force, Vector3 torque)
	{
		Detach();
		_isMoving = false;
		enabled = false;

		Rigidbody body = gameObject.AddComponent<Rigidbody>();
		body.AddForce(force, ForceMode.Impulse);
		body.AddTorque(torque, ForceMode.Impulse);
		gameObject.AddComponent<Remover>().model = gameObject;
	}

	public void Destroy()
	{
		if (_isDestroyed) {
			return;
		}
		_isDestroyed = true;
		PrepareForDestroy(true);
		Destroy(gameObject);
	}

	// triggeredByGame is false when the object goes with its scene.
	protected virtual void PrepareForDestroy(bool triggeredByGame)
	{
		if (triggeredByGame) {
			_gameController.DetachObject(this);
		}
	}

	protected override void OnDestroy()
	{
		if (!_isDestroyed) {
			_isDestroyed = true;
			PrepareForDestroy(false);
		}
		base.OnDestroy();
	}
}
