/*
 * Moves a game object inside a boundary shape, either freely with velocity and bounces or back and
 * forth along a polyline or spline path, and turns it by a chosen rotation mode. Init captures
 * default speeds, sets velocity from an angle and then calls SetPath. Each Update runs UpdateLogic
 * and then UpdateTransform, both using one clamped time step. Subclasses supply collisions by
 * overriding GetBoundaryShapeIntersectionVector. SetCoreSpeedFactor and _SetInnerCoreSpeedFactor
 * tween the factors that scale both the time step and currentSpeed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Holoville.HOTween;
using miraTo;

public class MoveableObject : ObjectOnShape {

	[SerializeField]
	protected float _speed;
		
	/// <summary>
	/// Share of the remaining angle gap closed per step in ByDirection mode; a value of exactly 1
	/// snaps straight to the target angle.
	/// </summary>
	[SerializeField][Range(0, 1)]
	protected float rotationResponseOnRoute = 0.1f;

	protected  Vector3 _position = Vector3.zero;
	protected  Vector3 _velocity = Vector3.zero;
	protected  Quaternion _rotation = Quaternion.identity;
	
	/// <summary>
	/// Upper bound for one step's scaled time, so a long frame cannot move the object far in one
	/// jump, for example through a boundary.
	/// </summary>
	protected const float MAX_DELTA = 0.05f;
	public bool isMoving { get { return _isMoving; } }
	public bool isRotating { get { return _rotateType != MoveableRotateType.DoNotRotate; } }
	public float rotationAngle { get { return _rotationAngle; } }
	public float rotationSpeed { get { return _rotationSpeed; } }
	public Vector3 position { get { return _position; } }
	public Vector3 velocity { get { return _velocity; } }
	public Quaternion rotation { get { return _rotation; } }
	public bool hasPath { get { return _hasPath; } }
	/// <summary>
	/// The local center offset turned by the current rotation angle, so callers get it in the
	/// object's present orientation.
	/// </summary>
	public override Vector3 center { get { return miraTo.Math.RotateVector(_center, _rotationAngle); } }
	/// <summary>
	/// Nominal speed times both speed factors; with speed 4, core factor 0.5 and inner factor 1
	/// this gives 2.
	/// </summary>
	public float currentSpeed { get { return _speed * _coreSpeedFactor * _innerCoreSpeedFactor; } }
	public float coreSpeedFactor {
		get {
			return _coreSpeedFactor;
		}
		set {
			_coreSpeedFactor = value;
		}
	}

	[HeaderAttribute("Moveable Object Settings")]
	/** Defines should the object move or not */
	[SerializeField]
	protected bool _isMoving = true;
	
	[SerializeField]
	protected float _rotationSpeed = 100.0f;
	
	protected float _rotationAngle;
	protected float _rotationAngleTo;
	
	/** Defines a type of rotation */
	protected MoveableRotateType _rotateType;

	/// <summary>
	/// Path points with z forced to the shape's z; null means the object moves freely.
	/// </summary>
	protected Vector3[] path;
	protected float pathTotalLength;
	protected Direction directionOnPath;
	protected float percentOnPath;
	protected float positionOnPath;
	protected float durationOnPath;
	protected float timeOnPath;
	protected int splineSegments;
	protected const int splineSegmentsUnit = 150;
	protected bool closedPath;
	protected bool _hasPath;
	/// <summary>
	/// State computed once by GetInitialPathPosition and reused by later SetPath calls; oTimeOnPath
	/// equal to -1 marks that it has not been computed yet.
	/// </summary>
	private float oPositionOnPath = 0f;
	private float oPercentOnPath = -1f;
	private float oTimeOnPath = -1f;
	private float oRotationAngleOnPath;
	private Vector3 oPosition;
	/// <summary>
	/// Time since the last direction flip on the path, used with shortDirectionChangeCount to
	/// detect an object that keeps bouncing in place.
	/// </summary>
	protected float directionChangeTime = 0.0f;
	protected int shortDirectionChangeCount = 0;
	protected bool stacked = false;
	protected bool isSpline = true;

	protected float defaultSpeed;
	protected float defaultRotationSpeed;
	protected float _coreSpeedFactor = 1.0f;
	[NonSerialized]
	public float _innerCoreSpeedFactor = 1.0f;

	/// <summary>
	/// Defaults are captured here so SetMovementSpeedMultiplier can scale from them later. The
	/// velocity built from velocityAngle is zeroed again by SetPath when a valid path is given.
	/// </summary>
	protected void Init(GameController controller, BoundaryShape shape, Transform parent,
		Vector2 position, float velocityAngle, float rotationAngle, MoveableRotateType rotationType, PathData pathData, bool unbinded = false)
	{
		Quaternion rotation = Quaternion.AngleAxis(rotationAngle, Vector3.forward);
		
		base.Init(controller, shape, parent, position, rotation, unbinded);

		defaultSpeed = _speed;
		defaultRotationSpeed = _rotationSpeed;
		
		_position = transform.localPosition;
		_rotation = rotation;
		
		_rotateType = rotationType;
		
		float angleRad = velocityAngle * Mathf.Deg2Rad;
		
		_velocity.x = Mathf.Cos(angleRad) * _speed;
		_velocity.y = Mathf.Sin(angleRad) * _speed;
		
		SetPath(pathData);
	}
	
	protected override void Start() {
	}
	
	protected override void Update()
	{
		// Example: a 0.1 s frame with both factors at 1 gives 0.1, which is clamped to 0.05; with
		// the core factor at 0 the object stops.
		float delta = Mathf.Min(Time.deltaTime * _coreSpeedFactor * _innerCoreSpeedFactor, MAX_DELTA);

		UpdateLogic(delta);
		UpdateTransform(delta);
	}
	
	protected virtual void UpdateLogic(float delta)
	{
		// If the moveable is not moving then do nothing
		if (!_isMoving) {
			return;
		}
		
		// Update the position on the path if it is set
		if (this.path != null)
		{
			this.UpdatePositionByPath(delta);
		}
		// Just move forward otherwise
		else {
			Vector3 newPosition;
			
			// Tests the position one velocity step ahead; on a hit, both the position and
			// _velocity are replaced with the corrected and reflected values.
			bool collided = this.CollideWithShape(
				new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z),
				out newPosition, out _velocity);
			
			// Rotation uses the real displacement after collision correction, not the raw
			// velocity.
			UpdateFreeMovementRotation(delta, newPosition - _position);
			
			_position = newPosition;
		}
	}
	
	protected virtual void UpdateTransform(float delta) {
		transform.localPosition = _position;
		transform.localRotation = _rotation;
	}
	
	/// <summary>
	/// CW lowers the angle and CCW raises it, by rotation speed times step. ByDirection eases
	/// toward the heading of the last movement.
	/// </summary>
	protected virtual void UpdateFreeMovementRotation(float delta, Vector3 positionDiff, float speedFactor = 1.0f) {
		if (_rotateType == MoveableRotateType.CW) {
			_rotationAngle -= _rotationSpeed * delta * speedFactor;
			_rotation = Quaternion.Euler(0, 0, _rotationAngle);
		}
		else if (_rotateType == MoveableRotateType.CCW) {
			_rotationAngle += _rotationSpeed * delta * speedFactor;
			_rotation = Quaternion.Euler(0, 0, _rotationAngle);
		}
		if (_rotateType == MoveableRotateType.ByDirection) {
			// A zero displacement keeps the previous target so the object does not snap to angle 0
			// while standing still.
			if (Mathf.Abs(positionDiff.x) > 0.000001f || Mathf.Abs(positionDiff.y) > 0.000001f) {
				_rotationAngleTo = miraTo.Math.Angle2D(1.0f, 0.0f, positionDiff.x, positionDiff.y);
			}

			if (rotationResponseOnRoute == 1.0f) {
				_rotationAngle = _rotationAngleTo;
			}
			else if (_rotationAngleTo != _rotationAngle) {
				// C# % keeps the sign, so the target lands in (-360, 360). The loop then shifts it
				// by 360 until it is within 180 of the current angle, so the turn takes the short
				// way. Example: current 350 and target 10 give a gap of 340, so the target becomes
				// 370 and, with response 0.1, the angle moves to 352.
				_rotationAngleTo %= 360.0f;
				while (Mathf.Abs(_rotationAngle - _rotationAngleTo) > 180.0f) {
					if (_rotationAngleTo > _rotationAngle)
						_rotationAngleTo -= 360.0f;
					else 
						_rotationAngleTo += 360.0f;
				}
				_rotationAngle += (_rotationAngleTo - _rotationAngle) * rotationResponseOnRoute * speedFactor;
			}
			
			_rotation = Quaternion.Euler(0, 0, _rotationAngle);
		}
	}
	
	/** Checks collision with the boundary shape */
	protected bool CollideWithShape(Vector3 position, out Vector3 newPosition, out Vector3 newVelocity)
	{
		newPosition = position;
		
		// The intersection vector is how far the shape reaches past the boundary; subtracting it
		// pushes the object back inside, and the velocity is reflected across the line
		// perpendicular to that vector.
		Vector2 vectorIntersect = this.GetBoundaryShapeIntersectionVector(position, _rotationAngle);
		if (vectorIntersect.x != 0f || vectorIntersect.y != 0f) {
			newPosition.x -= vectorIntersect.x;
			newPosition.y -= vectorIntersect.y;
			newVelocity = (Vector3)miraTo.Math.ReflectVector(_velocity, miraTo.Math.GetVectorPerpendicular(vectorIntersect));
			return true;
		}
		
		newPosition.x = position.x;
		newPosition.y = position.y;
		newVelocity = _velocity;
		return false;
	}

	/// <summary>
	/// Advances along the path by time, turns the object, and undoes the step and reverses
	/// direction on a boundary hit. The previous state is saved first so that rollback can restore
	/// it.
	/// </summary>
	protected void UpdatePositionByPath(float delta, bool ignoreStack = false)
	{
		float oTimeOnPath = this.timeOnPath;
		float oPercentOnPath = this.percentOnPath;
		float oPositionOnPath = this.positionOnPath;
		float oRotationAngle = _rotationAngle;
		Vector3 oPosition = _position;
		bool startFromBack = false;
		bool endFromFront = false;
		
		if (directionOnPath == Direction.Forward) {

			timeOnPath += delta;
			
			// A closed path wraps to its start; an open path clamps at its end and flags a
			// direction flip, giving ping-pong motion.
			if (timeOnPath > durationOnPath) {
				if (this.closedPath) {
					this.timeOnPath = 0;
					this.positionOnPath = 0;
					this.percentOnPath = 0f;
					startFromBack = true;
				}else {
					timeOnPath = durationOnPath;
					positionOnPath = pathTotalLength;
					this.percentOnPath = 1.0f;
					endFromFront = true;
				}
			}
		}else {
			
			timeOnPath -= delta;
			
			if (timeOnPath < 0) {
				if (this.closedPath) {
					this.timeOnPath = durationOnPath;
					this.positionOnPath = pathTotalLength;
					this.percentOnPath = 1.0f;
					startFromBack = true;
				}else {
					this.timeOnPath = 0;
					this.percentOnPath = 0;
					this.positionOnPath = 0;
					endFromFront = true;
				}
			}
		}

		// Open paths are eased with SineEaseInOut so the object slows near both ends; closed paths
		// run at constant pace so the wrap has no pause.
		float percentLinear = this.closedPath ? this.timeOnPath / this.durationOnPath : Ixtefen.Tweens.Tweens.SineEaseInOut(this.timeOnPath / this.durationOnPath);
		float deltaPositionDiff = pathTotalLength * percentLinear - positionOnPath;

		// Clamps the step so it never moves against the current direction, which easing rounding
		// or a wrap reset could otherwise cause.
		if ((directionOnPath == Direction.Forward && deltaPositionDiff < 0) || (directionOnPath == Direction.Reverse && deltaPositionDiff > 0)) {
			deltaPositionDiff = 0;
		}
		
		Vector3 pathPosition;
		float p0;
		if (this.isSpline) {
			float deltaPositionA;
			// On a spline the arc distance is turned into a new percent so the speed stays even
			// along the curve; deltaPositionA returns the distance actually covered.
			this.percentOnPath = miraTo.Math.SplinePercentWithConstantSpeed (this.path, this.percentOnPath, deltaPositionDiff, this.splineSegments, out deltaPositionA);
			
			this.positionOnPath += deltaPositionA;
			pathPosition = iTween.PointOnPath(this.path, this.percentOnPath);
			p0 = this.pathTotalLength * this.percentOnPath - this.positionOnPath;
		}else {
			this.percentOnPath = percentLinear;
			this.positionOnPath = this.pathTotalLength * percentOnPath;
			pathPosition = miraTo.Math.PointOnLine(this.path, this.pathTotalLength, this.percentOnPath);
			p0 = 0;
		}

		// Ping-pong modes spin in proportion to distance travelled, scaled by rotation speed over
		// speed. After a wrap the path length is added or subtracted so the reset position does
		// not count as a huge jump backwards.
		if (_rotateType == MoveableRotateType.PinponOnPath || _rotateType == MoveableRotateType.ReversePinponOnPath) {
			if (!startFromBack) {
				deltaPositionDiff = this.positionOnPath - oPositionOnPath;
			}else {
				deltaPositionDiff = directionOnPath == Direction.Forward ? this.positionOnPath + this.pathTotalLength - oPositionOnPath :
					this.positionOnPath - oPositionOnPath - this.pathTotalLength;
			}

			float rotDiff = deltaPositionDiff / this._speed * this._rotationSpeed;
			if (_rotateType == MoveableRotateType.PinponOnPath) {
				rotDiff *= -1;
			}

			this._rotationAngle += rotDiff;
		}else if (_rotateType == MoveableRotateType.ByDirection) {
			// Heading is updated only strictly inside the time range, because at the clamped ends
			// the position does not change and gives no direction.
			if (timeOnPath > 0 && timeOnPath < durationOnPath) {
				float dX = pathPosition.x - _position.x;
				float dY = pathPosition.y - _position.y;

				if (Mathf.Abs(dX) > 0.000001f || Mathf.Abs(dY) > 0.000001f) {
					_rotationAngleTo = miraTo.Math.Angle2D (1.0f, 0.0f, dX, dY);
					// Adding 180 keeps the object facing the same way along the path while it
					// travels backwards.
					if ((directionOnPath == Direction.Reverse && !endFromFront) || (directionOnPath == Direction.Forward && endFromFront)) {
						_rotationAngleTo += 180.0f;
					}
				}
				
				if (rotationResponseOnRoute == 1.0f) {
					_rotationAngle = _rotationAngleTo;
				}
				else if (_rotationAngleTo != _rotationAngle) {
					_rotationAngleTo %= 360.0f;
					while (Mathf.Abs(_rotationAngle - _rotationAngleTo) > 180.0f) {
						if (_rotationAngleTo > _rotationAngle)
							_rotationAngleTo -= 360.0f;
						else 
							_rotationAngleTo += 360.0f;
					}
					_rotationAngle += (_rotationAngleTo - _rotationAngle) * rotationResponseOnRoute;
				}
			}
		}else if (_rotateType == MoveableRotateType.CW || _rotateType == MoveableRotateType.CCW) {
			_rotationAngle += _rotationSpeed * delta * (_rotateType == MoveableRotateType.CW ? -1 : 1);
		}
		
		this.UpdatePositionAndRotation(pathPosition, this._rotationAngle);
		
		// After the move, a boundary overlap restores the saved time, percent, position and angle
		// and forces a direction flip, so the object bounces back on the path.
		Vector2 vectorIntersect = this.GetBoundaryShapeIntersectionVector(pathPosition, this._rotationAngle);
		if (vectorIntersect.x != 0f || vectorIntersect.y != 0f) {
			endFromFront = true;
			this.timeOnPath = oTimeOnPath;
			this.percentOnPath = oPercentOnPath;
			this.positionOnPath = oPositionOnPath;
			UpdatePositionAndRotation(oPosition, oRotationAngle);
			this._rotationAngle = oRotationAngle;
		}

		if (endFromFront) {
			this.directionOnPath = directionOnPath == Direction.Reverse ? Direction.Forward : Direction.Reverse;

			if (!ignoreStack) {
				if (!stacked) {
					if (directionChangeTime < 0.2f) {
						// More than three flips, each coming under 0.2 s after the previous one,
						// tween the core speed to 0 over 0.5 s; stacked stops this from firing
						// again. The count is not reset after a longer gap, so short flips add up
						// over time.
						if (++shortDirectionChangeCount > 3) {
							SetCoreSpeedFactor(0.0f, 0.5f); // speed down
							stacked = true;
						}
					}
				}
			
				directionChangeTime = 0.0f;
			}
		}else if (!ignoreStack) {
			directionChangeTime += delta;
		}
	}

	protected virtual void SetPath (PathData data)
	{
		// Inputs that are null or have fewer than two points leave the object in free movement.
		if (data == null)
			return;

		List<Vector3> dataPoints = data.points;
		if (dataPoints == null || dataPoints.Count < 2)
			return;
		_hasPath = true;

		int count = dataPoints.Count;
		var shapeOnZ = GetShapeOnZ();
		path = dataPoints.ToArray ();
		for (int i = 0; i < count; i++) {
			path [i].z = shapeOnZ;
		}
		directionOnPath = data.reverseDir ? Direction.Reverse : Direction.Forward;
		// Two points can only form a line, so spline mode needs at least three.
		isSpline = count > 2 ? data.spline : false;
		// A path is closed when its first and last points share x and y. On closed paths the
		// ping-pong rotations become plain CW or CCW spin, because the object never turns back.
		closedPath = path[0].x == path[count-1].x && path[0].y == path[count-1].y;
		pathTotalLength = 0.0f;
		
		this._velocity = Vector3.zero;

		if (closedPath) {
			if (_rotateType == MoveableRotateType.PinponOnPath) {
				_rotateType = MoveableRotateType.CW;
			}else if (_rotateType == MoveableRotateType.ReversePinponOnPath) {
				_rotateType = MoveableRotateType.CCW;
			}
		}
		
		if (isSpline) {
			pathTotalLength = iTween.PathLength (path);
			// The cast applies to the length before multiplying, so a length of 2.7 gives 2 × 150
			// = 300 segments, with 150 as the minimum.
			splineSegments = Mathf.Max((int) pathTotalLength * splineSegmentsUnit, splineSegmentsUnit);
		}else {
			pathTotalLength = miraTo.Math.LineLength(path);
		}
		
		// Path timing uses the nominal _speed, so the path duration does not depend on the speed
		// factors.
		durationOnPath = pathTotalLength / _speed;
		
		// The start position is computed only on the first call; later calls put the object back
		// at that cached start.
		if (oTimeOnPath == -1f) {
			GetInitialPathPosition(data.positionOnPath, out this.oPositionOnPath, out this.oPercentOnPath, out this.oTimeOnPath, out this.oRotationAngleOnPath, out this.oPosition);
		}
		
		this.positionOnPath = oPositionOnPath;
		this.percentOnPath = oPercentOnPath;
		this.timeOnPath = oTimeOnPath;
		this._rotationAngleTo = this._rotationAngle = oRotationAngleOnPath;
		
		this.UpdatePositionAndRotation (oPosition, oRotationAngleOnPath);
		UpdateTransform (0.01f);
	}

	/// <summary>
	/// Finds the starting state for a target percent by replaying the path motion in 0.016 s steps
	/// from time 0. It stops at the last step whose percent does not exceed the target, or at the
	/// path's end.
	/// </summary>
	protected void GetInitialPathPosition(float targetPercent, out float position, out float percent, out float time, out float angle, out Vector3 worldPosition)
	{
		position = 0;
		percent = 0;
		time = 0;
		angle = 0;
		float oTimeOnPath = 0;
		float oPositionOnPath = 0;
		float oPercentOnPath = 0;
		float previousPercent = 0;

		do 
		{
			oTimeOnPath += 0.016f;
			
			if (oTimeOnPath > this.durationOnPath) {
				oTimeOnPath = this.durationOnPath;
			}
			
			float percentLinear = this.closedPath ? oTimeOnPath / this.durationOnPath : Ixtefen.Tweens.Tweens.SineEaseInOut(oTimeOnPath / this.durationOnPath);
			float deltaPositionDiff = pathTotalLength * percentLinear - oPositionOnPath;
			
			// Only forward motion is simulated here, so a negative step is clamped the same way
			// UpdatePositionByPath clamps it for the forward direction.
			if (deltaPositionDiff < 0) {
				deltaPositionDiff = 0;
			}
			
			if (this.isSpline) {
				float deltaPositionA;
				oPercentOnPath = miraTo.Math.SplinePercentWithConstantSpeed (this.path, oPercentOnPath, deltaPositionDiff, this.splineSegments, out deltaPositionA);
				
				oPositionOnPath += deltaPositionA;
			}else {
				oPercentOnPath = percentLinear;
				oPositionOnPath = this.pathTotalLength * oPercentOnPath;
			}

			if (oPercentOnPath > targetPercent)
				break;

			position = oPositionOnPath;
			previousPercent = percent;
			percent = oPercentOnPath;
			time = oTimeOnPath;
		} while (oTimeOnPath < this.durationOnPath && this._speed > 0f);

		worldPosition = this.isSpline ? iTween.PointOnPath(this.path, percent) : miraTo.Math.PointOnLine(this.path, this.pathTotalLength, percent);
		if (_rotateType == MoveableRotateType.ByDirection) {
			float dX, dY;
			// The heading points from the chosen point toward the next, overshooting step. When
			// the target is at or past the end, it points from the previous step to the chosen
			// point instead, because there is no next step.
			if (targetPercent < 1f) {
				Vector3 worldPosition2 = this.isSpline ? iTween.PointOnPath(this.path, oPercentOnPath) : miraTo.Math.PointOnLine(this.path, this.pathTotalLength, oPercentOnPath);
				dX = worldPosition2.x - worldPosition.x;
				dY = worldPosition2.y - worldPosition.y;
			} else {
				Vector3 worldPosition2 = this.isSpline ? iTween.PointOnPath(this.path, previousPercent) : miraTo.Math.PointOnLine(this.path, this.pathTotalLength, previousPercent);
				dX = worldPosition.x - worldPosition2.x;
				dY = worldPosition.y - worldPosition2.y;
			}
			
			if (Mathf.Abs(dX) > 0.000001f || Mathf.Abs(dY) > 0.000001f) {
				angle = miraTo.Math.Angle2D (1.0f, 0.0f, dX, dY);
			}
		}else {
			// Modes other than ByDirection keep the angle the object already has.
			angle = this._rotationAngle;
		}
	}

	/// <summary>
	/// Keeps the position, the angle and the quaternion in step; UpdateTransform later copies them
	/// to the transform.
	/// </summary>
	protected virtual void UpdatePositionAndRotation(Vector3 newPosition, float angle) {
		this._position = newPosition;
		this._rotationAngle = angle;
		this._rotation = Quaternion.Euler(0, 0, _rotationAngle);
	}

	/// <summary>
	/// Returns no overlap here, so CollideWithShape never detects a hit unless a subclass overrides
	/// this.
	/// </summary>
	protected virtual Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle) {
		return Vector2.zero;
	}

	public void SetLayer(int newLayer) {
		Ixtefen.Utils.SetLayerRecursively(gameObject, newLayer);
	}

	/// <summary>
	/// The target is clamped to 0..1 and tweened by property name over time under the game tween
	/// id. onCompleteFunc, if not empty, is a message sent to this game object when the tween ends.
	/// </summary>
	public void SetCoreSpeedFactor(float to, float time, string onCompleteFunc = null) {
		to = Mathf.Clamp (to, 0f, 1f);
		TweenParms parms = new TweenParms();
		parms.IntId(Config.tweenIdGame);
		parms.Prop("coreSpeedFactor", to);
		parms.UpdateType(Holoville.HOTween.UpdateType.Update);
		if (onCompleteFunc != null && onCompleteFunc != string.Empty) {
			parms.OnComplete(gameObject, onCompleteFunc);
		}
		HOTween.To (this, time, parms);
	}

	/// <summary>
	/// Same as SetCoreSpeedFactor but tweens the public _innerCoreSpeedFactor field.
	/// </summary>
	public void _SetInnerCoreSpeedFactor(float to, float time, string onCompleteFunc = null) {
		to = Mathf.Clamp (to, 0f, 1f);
		TweenParms parms = new TweenParms();
		parms.IntId(Config.tweenIdGame);
		parms.Prop("_innerCoreSpeedFactor", to);
		parms.UpdateType(Holoville.HOTween.UpdateType.Update);
		if (onCompleteFunc != null && onCompleteFunc != string.Empty) {
			parms.OnComplete(gameObject, onCompleteFunc);
		}
		HOTween.To (this, time, parms);
	}

	/// <summary>
	/// Scales speed and rotation speed from the defaults captured in Init, so calls do not
	/// compound. Velocity is rebuilt from an angle that Angle2D derives from its current components
	/// and from the new speed.
	/// </summary>
	public void SetMovementSpeedMultiplier(float multiplier) {
		_speed = defaultSpeed * multiplier;

		float angleRad = miraTo.Math.Angle2D(0f, 0f, _velocity.x, _velocity.y) * Mathf.Deg2Rad;
		_velocity.x = Mathf.Cos(angleRad) * _speed;
		_velocity.y = Mathf.Sin(angleRad) * _speed;

		_rotationSpeed = defaultRotationSpeed * multiplier;
	}
}
