/*
 * A sliceable rectangular obstacle that moves each frame, either along a path or freely inside a
 * screen-sized rectangle it bounces off, and then runs an optional timed action mode that toggles
 * invisibility or fire. Init builds the rectangle for ObstacleShape and a closed polygon for the
 * screen bound. Free movement splits the frame into sub-steps, tests the shape against each bound
 * edge, reflects velocity and nudges the stick back inward. Fire mode swaps a material on the
 * shape's renderer and tweens its tint and blend, and a dragon-breath event pauses it for a while.
 * Kick ends all of this and hands the object to physics.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

using miraTo;

public class DeathStick : MoveableObject
{
	/// <summary>
	/// Kicked is set once by Kick, which then returns early on any later call.
	/// </summary>
	public enum DeathStickStatus { Normal, Kicked }

	[Header("Fire Settings")]
	public Material fireMaterial;
	public GameObject fireAnimPrefab;

	private DeathStickStatus _status;

	/// <summary>
	/// Closed screen rectangle whose first point is repeated at the end. Segment i runs from point
	/// i to point i+1, so indexes 0 to 3 are the top, right, bottom and left edges that
	/// GetBoundaryShapeIntersectionVector switches on.
	/// </summary>
	private ShapePoint[] _screenBound;
	private ObstacleShape _shape;

	/// <summary>
	/// Selects which timed behaviour UpdateObstacleActionMode runs; StopActions sets it to None.
	/// </summary>
	private LevelObjectActionSettings.ActionMode _actionMode;
	/// <summary>
	/// Pending direction of the last toggle. When _actionModeStatusChangeTime runs out, the flag it
	/// names is written and the status returns to None.
	/// </summary>
	private ActionModeChangeStatus _actionModeChangeStatus;
	private float _actionModeStatusChangeTime;

	/// <summary>
	/// Seconds between toggles (zero or less disables them), seconds to wait before counting
	/// starts, and the time counted since the last toggle.
	/// </summary>
	private float _actionModeInterval;
	private float _actionModeDelay;
	private float _actionModeTime;

	private bool _isInvisible;
	private bool _isBurning;

	/// <summary>
	/// While active, UpdateFireMode counts down _dragonBreathBreakTime instead of running the
	/// toggle cycle. Afterwards it relights only if the stick was burning when the breath hit.
	/// </summary>
	private bool _isDragonBreathActive;
	private bool _isBurningWhenDragonBreathActivated;
	private float _dragonBreathBreakTime;

	/// <summary>
	/// Each frame's movement is split into this many sub-steps, so a delta of 0.02 s moves in five
	/// steps of 0.004 s.
	/// </summary>
	protected const int COLLIDE_ITERATION = 5;

	/// <summary>
	/// The rectangle's top sits at y = THICKNESS (0.075) and its bottom at 0.075 - 0.15 = -0.075,
	/// so it is centred on the local x axis.
	/// </summary>
	protected const float HEIGHT = 0.15f;
	protected const float THICKNESS = 0.075f;

	/// <summary>
	/// HOTween tweens this field through the string name "_fireAmount" in SetTextureFireAmount, so
	/// renaming the field must change that string too.
	/// </summary>
	[NonSerialized] public float _fireAmount;
	private Material fireMaterialInstance;
	private FireObstacleAnimation fireAnim;
	private Color defaultColor = Color.white;
	private Color fireColor = new Color(0.9333f, 0.835f, 0.274f);

	public DeathStickStatus status
	{
		get { return _status; }
	}

	public bool isBurning
	{
		get { return _isBurning; }
	}

	public bool isInvisible
	{
		get { return _isInvisible; }
	}

	public float shapeAreaPercentage 
	{
		get { return _shape.areaPercentage; }
	}

	/// <summary>
	/// Builds the local rectangle in the order top-left, top-right, bottom-right, bottom-left; for
	/// length 2 it spans x from -1 to 1. The shape, screen bound and nudgeLength are all set before
	/// the base Init call.
	/// </summary>
	public virtual void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, float length, float rotationAngle, MoveableRotateType rotateType, float speed, PathData pathData = null)
	{
		_speed = speed;

        var p1 = new Vector3 (-length * 0.5f, THICKNESS, 0.0375f);

		var points = new Vector3[4];

        points[0] = p1;
        points[1] = new Vector3 (p1.x + length, p1.y, p1.z);
        points[2] = new Vector3 (p1.x + length, p1.y - HEIGHT, p1.z);
		points[3] = new Vector3 (p1.x, p1.y - HEIGHT, p1.z);
        
        
		_shape = GetComponent<ObstacleShape>();
        _shape.Init (points, position, rotationAngle);

		_parts = new GameObject[1] { _shape.shape.gameObject }; 

		float contentScale = Device.contentScale;

		// The bound is the visible ortho area divided by contentScale, with the bottom raised by
		// 0.5 / contentScale. For width 10, height 20 and scale 2, it runs x from -2.5 to 2.5 and
		// y from -4.75 to 5.
		var width = Device.orthoScreenWidth / contentScale;
        var height = Device.orthoScreenHeight / contentScale;

        _screenBound = new ShapePoint[5] { 
			new ShapePoint (-width * 0.5f, height * 0.5f, ShapePointType.Normal, 0, 0), 
			new ShapePoint (width * 0.5f, height * 0.5f, ShapePointType.Normal, 1, 0), 
			new ShapePoint (width * 0.5f, -height * 0.5f + 0.5f / contentScale, ShapePointType.Normal, 2, 0), 
			new ShapePoint (-width * 0.5f, -height * 0.5f + 0.5f / contentScale, ShapePointType.Normal, 3, 0), 
			new ShapePoint (-width * 0.5f, height * 0.5f, ShapePointType.Normal, 4, 0) 
		};

		// Length used to size the push-back after a bound hit, 15% longer than the stick; length 2
		// gives 2.3.
		nudgeLength = length * 1.15f;

		Init (controller, shape, parent, position, velocityAngle, rotationAngle, rotateType, pathData, true);
	}

	/// <summary>
	/// Does nothing, not even the action-mode timers, while _isMoving is false. Free movement runs
	/// five sub-steps that each read and overwrite _position and _velocity, so a bounce in one step
	/// steers the next. Rotation then uses the whole delta and the summed displacement.
	/// </summary>
	protected override void UpdateLogic(float delta)
	{
		if (!_isMoving)
			return;
            
        float deltaSmall = delta / (float)COLLIDE_ITERATION;

        if (path != null)
		{
			for (int i = 1; i <= COLLIDE_ITERATION; i++)
				UpdatePositionByPath(deltaSmall, false);
		}
		else
		{
			bool isCollideEdge;

			Vector3 oldPosition = _position;

			for (int i = 1; i <= COLLIDE_ITERATION; i++)
				GetFreeMovementPositionAndVelocity(deltaSmall, out _position, out _velocity, out isCollideEdge, i == COLLIDE_ITERATION);

			UpdateFreeMovementRotation(delta, _position - oldPosition);
		}

		UpdateObstacleActionMode(delta);
	}

	/// <summary>
	/// Refreshes the shape's points after rotating, so later bound tests in GetShapeIntersection
	/// see the new position and angle.
	/// </summary>
	protected override void UpdateFreeMovementRotation(float delta, Vector3 positionDiff, float speedFactor = 1.0f)
	{
		base.UpdateFreeMovementRotation(delta, positionDiff, speedFactor);

		_shape.UpdateShapePointsByPositionAndAngle(_position, _rotationAngle);
	}

	/// <summary>
	/// Steps x and y by velocity times delta, keeping z, then lets DSCollideWithShape resolve any
	/// bound hit.
	/// </summary>
	public void GetFreeMovementPositionAndVelocity(float delta, out Vector3 newPosition, out Vector3 newVelocity, out bool isCollideEdge, bool applyCorrection)
	{
		var position = new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z);

        isCollideEdge = DSCollideWithShape (position, out newPosition, out newVelocity);
	}

    /// <summary>
    /// On a fresh edge hit, the nudge is added, the velocity is reflected and the method returns
    /// true. Otherwise the nudge is still added and the velocity is kept; the nudge can be non-zero
    /// when the same edge is hit again.
    /// </summary>
    protected bool DSCollideWithShape(Vector3 position, out Vector3 newPosition, out Vector3 newVelocity)
    {
		newPosition = position;

		Vector2 nudge = Vector2.zero;
		Vector2 normal = GetBoundaryShapeIntersectionVector(position, _rotationAngle, out nudge);

		if (normal.x != 0 || normal.y != 0) 
		{
			newPosition.x += nudge.x;
			newPosition.y += nudge.y;
			
			newVelocity = miraTo.Math.ReflectVector(_velocity, miraTo.Math.GetVectorPerpendicular(normal));
				
			return true;
		}

		newPosition.x = position.x + nudge.x;
		newPosition.y = position.y + nudge.y;

		newVelocity = _velocity;

		return false;
    }

	/// <summary>
	/// For a position inside the bound, returns a vector pointing toward the touched edge, with its
	/// length equal to the distance to that edge. This happens only when the edge index differs
	/// from the last one hit; a repeat returns zero and sets only the nudge. The nudge uses
	/// nudgeLength projected on each axis. With half-height 5, position.y 4.5 and a 90 degree
	/// angle, size.y is 2.3 and nudge.y is min(0, 5 - 5.65) = -0.65.
	/// </summary>
	protected Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle, out Vector2 nudge)
	{
        var normal = Vector2.zero;

		nudge = Vector2.zero;

        bool sliceNudgeEnabled = true;

		IntersectionPoint intersectionPoint;
		int shapePointIndex;

		if (GetShapeIntersection(_screenBound, out intersectionPoint, out shapePointIndex)) 
		{
			float contentScale = Device.contentScale;
			float height = Device.orthoScreenHeight / contentScale;
			float width = Device.orthoScreenWidth / contentScale;

			Vector2 size;
			float ang = angle * Mathf.Deg2Rad;
			size.x = Mathf.Abs (nudgeLength * Mathf.Cos (ang));
			size.y = Mathf.Abs (nudgeLength * Mathf.Sin (ang));

			if (shapePointIndex != lastCollidedPointIndex) 
			{
				lastCollidedPointIndex = shapePointIndex;

				float d = 0;

				if (shapePointIndex == 0) 
				{
					d = (_screenBound [0].y - position.y);
					normal = new Vector2 (0, d);

					if (sliceNudgeEnabled) 
						nudge.y = Mathf.Min (0, height * 0.5f - (position.y + size.y * 0.5f));
				} 
				else if (shapePointIndex == 1) 
				{
					d = (_screenBound [1].x - position.x);
					normal = new Vector2 (d, 0);

					if (sliceNudgeEnabled) 
						nudge.x = Mathf.Min (0, width * 0.5f - (position.x + size.x * 0.5f));
				} 
				else if (shapePointIndex == 2) 
				{
					d = -(_screenBound [2].y - position.y);
					normal = new Vector2 (0, -d);

					if (sliceNudgeEnabled) 
						nudge.y = Mathf.Max (0, -height * 0.5f - (position.y - size.y * 0.5f));
				} 
				else if (shapePointIndex == 3) 
				{
					d = -(_screenBound [3].x - position.x);
					normal = new Vector2 (-d, 0);

					if (sliceNudgeEnabled) 
						nudge.x = Mathf.Max (0, -width * 0.5f - (position.x - size.x * 0.5f));
				}
			} 
			else if (sliceNudgeEnabled) 
			{
					if (shapePointIndex == 0) 
						nudge.y = Mathf.Min (0, height * 0.5f - (position.y + size.y * 0.5f));
					else if (shapePointIndex == 1) 
						nudge.x = Mathf.Min (0, width * 0.5f - (position.x + size.x * 0.5f));
					else if (shapePointIndex == 2) 
						nudge.y = Mathf.Max (0, -height * 0.5f - (position.y - size.y * 0.5f));
					else if (shapePointIndex == 3) 
						nudge.x = Mathf.Max (0, -width * 0.5f - (position.x - size.x * 0.5f));
			}
		}

		return normal;
	}

	/// <summary>
	/// Edge index of the last bound hit, -1 until the first hit; it changes only on a hit.
	/// </summary>
	private int lastCollidedPointIndex = -1;

	private float nudgeLength;

	/// <summary>
	/// Tests each segment from point i to the next, wrapping with modulo, and reports the first one
	/// that crosses the shape. At a corner the lower index wins, so top beats right, and so on.
	/// With no hit it outputs -1 and IntersectionPoint.zero.
	/// </summary>
	private bool GetShapeIntersection(ShapePoint[] points, out IntersectionPoint intersection, out int shapePointIndex)
	{
		int cnt = points.Length;

		for (int i = 0; i < cnt; i++) 
		{
			var p1 = points[i];
			var p2 = points[(i + 1) % cnt];

			if (_shape.GetSegmentIntersectionPoint (new Vector2 (p1.x, p1.y), new Vector2 (p2.x, p2.y), out intersection)) 
			{
				shapePointIndex = i;

				return true;
			}
		}

		shapePointIndex = -1;
		intersection = IntersectionPoint.zero;

		return false;
	}

	/// <summary>
	/// Tests any segment against the shape and converts the hit from local to world space; returns
	/// Vector3.zero and false when there is no hit.
	/// </summary>
	public bool IsCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
	{
		IntersectionPoint intersectionPoint;

		if (_shape.GetSegmentIntersectionPoint (point1, point2, out intersectionPoint)) 
		{
			collidePoint = ConvertLocalPointToWorldPoint (new Vector2(intersectionPoint.x, intersectionPoint.y));

			return true;
		} 
		else 
		{
			collidePoint = Vector3.zero;

			return false;
		}
	}

	protected override void UpdatePositionAndRotation(Vector3 newPosition, float angle)
	{
		base.UpdatePositionAndRotation(newPosition, angle);

		_shape.UpdateShapePointsByPositionAndAngle(newPosition, angle);
	}

	/// <summary>
	/// Acts only on a successful cut. A piece cut off while the stick is invisible is hidden as
	/// well, then sizes and collider are rebuilt from the new shape before a medium haptic pulse.
	/// </summary>
	public virtual bool Slice(Vector2 point1, Vector2 point2, ShapePoint[] shapePoints, bool isRemovedShapePoints, out RemovedObstacle removedObstacle)
	{
		var sliced = _shape.Slice(point1, point2, shapePoints, isRemovedShapePoints, out removedObstacle);

		if (sliced)
		{
			if (removedObstacle != null)
			{
				if (_isInvisible)
					removedObstacle.shape.SetActive(false);
			}
			
			UpdateSizes();

			_shape.UpdateCollider();

			HapticFeedback.Impact(HapticFeedback.ImpactType.Medium, false);
		}

		return sliced;
	}

	/// <summary>
	/// Handles only the Invisible and Fire modes; any other mode leaves the current action mode
	/// unchanged.
	/// </summary>
	public void SetObstacleSettings(LevelObjectActionSettings settings)
	{
		switch (settings.actionMode)
		{
		case LevelObjectActionSettings.ActionMode.Invisible :
			SetInvisibleMode(settings.modeInterval, settings.modeDelay, settings.isModeOn);
			break;
		case LevelObjectActionSettings.ActionMode.Fire :
			SetFireModeEnabled(settings.modeInterval, settings.modeDelay, settings.isModeOn);
			break;
		}
	}

	private void UpdateObstacleActionMode(float delta)
	{
		switch (_actionMode)
		{
		case LevelObjectActionSettings.ActionMode.Fire :
			UpdateFireMode(delta);
			break;
		case LevelObjectActionSettings.ActionMode.Invisible :
			UpdateInvisibleMode(delta);
			break;
		}
	}

	//Invisible
	private void SetInvisibleMode(float interval, float delay, bool isOn)
	{
		_actionMode = LevelObjectActionSettings.ActionMode.Invisible;

		_actionModeInterval = interval;
		_actionModeDelay = delay;

		_actionModeChangeStatus = ActionModeChangeStatus.None;

		SetInvisible(isOn);
	}

	/// <summary>
	/// Hides or shows only the shape's mesh object; calling again with the same value does nothing.
	/// </summary>
	private void SetInvisible(bool invisible)
	{
		if (_isInvisible == invisible)
			return;

		_isInvisible = invisible;

		_shape.shape.gameObject.SetActive(!invisible);
	}
		
	/// <summary>
	/// Waits out the delay, then toggles whenever the counted time reaches the interval. With delay
	/// 1 and interval 2, the first toggle comes about 3 s after the first update, then every 2 s.
	/// The pending status rewrites _isInvisible after 0.5 s when becoming visible, or 0.75 s when
	/// becoming invisible.
	/// </summary>
	private void UpdateInvisibleMode(float delta)
	{
		if (_actionModeInterval > 0)
		{
			if (_actionModeDelay > 0)
			{
				_actionModeDelay -= delta;
			}
			else
			{
				_actionModeTime += delta;

				if (_actionModeTime >= _actionModeInterval)
				{
					if (_isInvisible)
					{
						_actionModeChangeStatus = ActionModeChangeStatus.WillOff;
						_actionModeStatusChangeTime = 0.5f;

						SetInvisible(false);
					}
					else
					{
						_actionModeChangeStatus = ActionModeChangeStatus.WillOn;
						_actionModeStatusChangeTime = 0.75f;

						SetInvisible(true);
					}

					_actionModeTime = 0;
				}
			}

			if (_actionModeChangeStatus != ActionModeChangeStatus.None)
			{
				_actionModeStatusChangeTime -= delta;

				if (_actionModeStatusChangeTime < 0)
				{
					_isInvisible = _actionModeChangeStatus == ActionModeChangeStatus.WillOn;

					_actionModeChangeStatus = ActionModeChangeStatus.None;
				}
			}
		}
	}

	//Fire
	private void SetFireModeEnabled(float interval, float delay, bool isOn)
	{
		_actionMode = LevelObjectActionSettings.ActionMode.Fire;

		_actionModeInterval = interval;
		_actionModeDelay = delay;
		_isBurning = isOn;
		_actionModeTime = 0;

		_actionModeChangeStatus = ActionModeChangeStatus.None;

		if (fireMaterial != null && fireAnimPrefab != null)
		{
			if (fireMaterial != null && fireAnimPrefab != null)				
			{
				// Uses the last material slot marked Top, or slot 1 when none is.
				var index = 1;
					
				var materialTypes = _shape.meshCreator.materialTypes;

				for (var i = 0; i < materialTypes.Count; i++)
				{
					if (materialTypes[i] == MeshCreator.MCMaterialType.Top)
						index = i;
				}
					
				// Renderer.materials returns a copy of the array, so the array is edited and
				// assigned back. The material read back afterwards is the renderer's own instance,
				// which later tint and blend changes act on.
				var materials = _shape.meshRenderer.materials;

				materials[index] = fireMaterial;

				_shape.meshRenderer.materials = materials;

				fireMaterialInstance = _shape.meshRenderer.materials[index];
				fireMaterialInstance.SetFloat("_Blend", UnityEngine.Random.Range(0f, 1f));

				// The fire animation is parented here at zero offset and rotation, and is
				// initialised before ShowFire or HideFire first uses it.
				var fireAnimTransform = Instantiate(fireAnimPrefab).transform;

				fireAnimTransform.parent = transform;
				fireAnimTransform.localPosition = Vector3.zero;
				fireAnimTransform.localRotation = Quaternion.identity;

				fireAnim = fireAnimTransform.GetComponent<FireObstacleAnimation>();
				fireAnim.Init(_shape, new Vector3(0, 0, 0.1f));

				if (isOn)
					ShowFire(0);
				else
					HideFire(0);
			}
		} 
		else 
		{
			Debug.LogWarning("Fire Material and Fire Animastion is not setted!");
			StopActions();
		}
	}

	private void OnFireEnabled()
	{
		_isBurning = true;
	}

	/// <summary>
	/// Starts the animation and raises the fire-on event at once, while the texture may still be
	/// fading in over time seconds.
	/// </summary>
	private void ShowFire(float time = 0)
	{
		fireAnim.Play();
		SetTextureFireAmount(1, time);

		EventManager.ObjectActionFireStatusChanged(this, true);
	}

	private void HideFire(float time = 0)
	{
		fireAnim.Stop(time);
		SetTextureFireAmount(0, time);

		EventManager.ObjectActionFireStatusChanged(this, false);
	}

	/// <summary>
	/// A positive time tweens _fireAmount toward amount with HOTween and pushes each tween step
	/// into the material through UpdateTextureFireAmount. Zero or less sets the amount at once.
	/// </summary>
	private void SetTextureFireAmount(float amount, float time)
	{
		if (time > 0)
		{
			HOTween.To(this, time, new TweenParms().Prop("_fireAmount", amount).OnUpdate(UpdateTextureFireAmount));
		}
		else
		{
			SetTextureFireAmount(amount);
		}
	}

	/// <summary>
	/// Lerps the tint from defaultColor to fireColor and sets _Blend to the same amount, so 0.5
	/// gives a colour halfway between white and fireColor.
	/// </summary>
	private void SetTextureFireAmount(float amount)
	{
		_fireAmount = amount;

		fireMaterialInstance.SetColor("_Color", Color.Lerp(defaultColor, fireColor, amount));
		fireMaterialInstance.SetFloat("_Blend", amount);
	}

	private void UpdateTextureFireAmount()
	{
		SetTextureFireAmount(_fireAmount);
	}

	/// <summary>
	/// While dragon breath is active, its countdown takes over and the regular cycle pauses. When
	/// it ends, fire returns with a 1 s fade only if it was burning before. Otherwise the cycle
	/// matches UpdateInvisibleMode but fades fire over 1 s. _isBurning changes only when the
	/// pending countdown ends: 0.75 s after lighting, 0.5 s after going out.
	/// </summary>
	private void UpdateFireMode(float delta)
	{
		if (_isDragonBreathActive)
		{
			_dragonBreathBreakTime -= delta;

			if (_dragonBreathBreakTime <= 0)
			{
				_dragonBreathBreakTime = 0;
				_isDragonBreathActive = false;

				if (_isBurningWhenDragonBreathActivated)
				{
					_isBurning = true;

					ShowFire(1);
				}
			}
		}
		else if (_actionModeInterval > 0)
		{
			if (_actionModeDelay > 0)
			{
				_actionModeDelay -= delta;
			}
			else
			{
				_actionModeTime += delta;

				if (_actionModeTime >= _actionModeInterval)
				{
					if (_isBurning)
					{
						_actionModeChangeStatus = ActionModeChangeStatus.WillOff;
						_actionModeStatusChangeTime = 0.5f;

						HideFire(1);
					}
					else
					{
						_actionModeChangeStatus = ActionModeChangeStatus.WillOn;
						_actionModeStatusChangeTime = 0.75f;

						ShowFire(1);
					}

					_actionModeTime = 0;
				}
			}

			if (_actionModeChangeStatus != ActionModeChangeStatus.None)
			{
				_actionModeStatusChangeTime -= delta;

				if (_actionModeStatusChangeTime < 0)
				{
					_isBurning = _actionModeChangeStatus == ActionModeChangeStatus.WillOn;

					_actionModeChangeStatus = ActionModeChangeStatus.None;
				}
			}
		}
	}

	/// <summary>
	/// Only sets the mode to None, which stops UpdateObstacleActionMode; fire visuals and flags
	/// stay as they are.
	/// </summary>
	private void StopActions()
	{
		_actionMode = LevelObjectActionSettings.ActionMode.None;
	}

	/// <summary>
	/// Works once: it detaches, adds a box collider and disables this component, which also runs
	/// OnDisable and unsubscribes from events. Each part is unparented and given a Rigidbody
	/// impulse and a Remover. Index 0 moves this whole object with the exact force and torque;
	/// later parts get them scaled by a random 1 to 1.25.
	/// </summary>
	public virtual void Kick(Vector3 force, Vector3 torque)
	{
		if (_status == DeathStickStatus.Kicked)
			return;

		_status = DeathStickStatus.Kicked;

		Detach();

		_shape.AddCollider(ShapeColliderType.BoxCollider);

		this.enabled = false;

		GameObject go = null, part = null;

		for (var i = 0; i < parts.Length; i++)
		{
			go = parts[i];

			Vector3 f, t;

			if (i > 0) 
			{
				part = go;

				f = force * UnityEngine.Random.Range (1f, 1.25f);
				t = torque * UnityEngine.Random.Range (1f, 1.25f);
			} 
			else 
			{
				part = this.gameObject;

				f = force;
				t = torque;
			}

			part.transform.parent = null;

			var rig = part.GetComponent<Rigidbody>();

			if (rig == null)
				rig = part.AddComponent<Rigidbody>();

			rig.AddForce(f, ForceMode.Impulse);
			rig.AddTorque(t, ForceMode.Impulse);

			var r = part.AddComponent<Remover>();
			r.model = _shape.shape;
		}
	}

	/// <summary>
	/// Clearing _isMoving makes UpdateLogic return early from now on, and the action mode is
	/// stopped before the controller is told.
	/// </summary>
	public void Detach()
	{
		_isMoving = false;

		StopActions();

		_gameController.DetachObject(this);
	}

	/// <summary>
	/// Acts only in fire mode. It records whether the stick was burning, clears burning and any
	/// pending toggle, and restarts the cycle time. It then blows the animation away in the wind
	/// direction and fades the texture out over 2 s.
	/// </summary>
	private void OnDragonBreathPowerUpUsed(Direction windDirection)
	{
		if (_actionMode == LevelObjectActionSettings.ActionMode.Fire)
		{
			_isDragonBreathActive = true;
			_dragonBreathBreakTime = BoosterController.dragonBreathObstacleFireBreakTime;

			_actionModeTime = 0;
			_isBurningWhenDragonBreathActivated = _isBurning;
			_isBurning = false;

			_actionModeChangeStatus = ActionModeChangeStatus.None;

			fireAnim.Dissipate(windDirection);
			SetTextureFireAmount(0, 2);

			EventManager.ObjectActionFireStatusChanged(this, false);
		}
	}

	public bool isDebugMode
	{
		set
		{
			
		}
	}

	/// <summary>
	/// Subscription follows enable state, and OnDestroy also unsubscribes; removing a handler that
	/// is not subscribed leaves the event unchanged.
	/// </summary>
	private void OnEnable()
	{
		RegisterEvents();
	}

	private void OnDisable()
	{
		UnregisterEvents();
	}

	protected override void OnDestroy()
	{
		UnregisterEvents();
	}

	private void RegisterEvents()
	{
		EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
	}

	private void UnregisterEvents()
	{
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
	}

	/// <summary>
	/// Direction of a toggle whose flag update is still counting down.
	/// </summary>
	private enum ActionModeChangeStatus
	{
		None = 0, WillOn = 1, WillOff = 2
	}
}
