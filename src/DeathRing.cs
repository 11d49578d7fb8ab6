/*
 * Implements a ring obstacle that moves inside a screen-sized rectangle, either along a path or by
 * free movement with collision, and can switch periodically between visible and invisible or
 * between burning and not burning. Init sets the tube radii, builds the closed boundary polygon
 * used for intersection tests, and then calls the base Init. Each UpdateLogic call first moves the
 * ring and then advances whichever action mode SetObstacleSettings chose. Both modes share one set
 * of timer fields. The dragon breath event interrupts fire mode for a break time and then restores
 * the earlier burning state. Slice shatters the mesh and then calls Detach, which stops movement
 * and actions.
 */
using System;
using UnityEngine;
using PrimitivesPro.GameObjects;
using Holoville.HOTween;
using miraTo;

public class DeathRing : MoveableObject {

	/// <summary>
	/// Marks a toggle whose flag change is still pending: after the toggle a short countdown runs,
	/// and when it ends the mode flag is set to on for WillOn or off for WillOff.
	/// </summary>
	private enum ActionModeChangeStatus {
		None,
		WillOn,
		WillOff
	}

	[Header("Death Ring Settings")]
	public Tube ring;
	public ShatterTool shatter;

	[Header("Fire Settings")]
	public Material fireMaterial;
	public GameObject fireAnimPrefab;

	private float _radius;
	/// <summary>
	/// Closed polygon of the screen edges in local units, used by
	/// GetBoundaryShapeIntersectionVector.
	/// </summary>
	private miraTo.ShapePoint[] _screenBound;

	// Action
	private LevelObjectActionSettings.ActionMode _actionMode;
	/// <summary>
	/// The fields from here to _actionModeTime are shared by invisible mode and fire mode, because
	/// only one action mode is active at a time.
	/// </summary>
	private ActionModeChangeStatus _actionModeChangeStatus;
	private float _actionModeStatusChangeTime;
	private float _actionModeInterval;
	private float _actionModeDelay;
	private float _actionModeTime;
	private bool _isInvisible;

	// Fire Mode
	private bool _isBurning;
	/// <summary>
	/// Dragon breath state: whether the break is running, whether the ring was burning when it
	/// began, and the seconds left.
	/// </summary>
	private bool _isDragonBreathActive;
	private bool _isBurningWhenDragonBreathActivated;
	private float _dragonBreathBreakTime;

	/// <summary>
	/// HOTween finds this field by the string name "_fireAmount", so renaming it breaks the fade
	/// tweens.
	/// </summary>
	[NonSerialized]
	public float _fireAmount;
	private Material fireMaterialInstance;
	private FireDeathRingAnimation fireAnim;

	private Color defaultColor = Color.white;
	/// <summary>
	/// Target tint at full fire. The tint is lerped from white toward this colour by the fire
	/// amount.
	/// </summary>
	private Color fireColor = new Color(0.9333f, 0.835f, 0.274f);

	public bool isBurning{
		get {
			return _isBurning;
		}
	}

	public bool isInvisible{
		get {
			return _isInvisible;
		}
	}


	#region Init & Update

	/// <summary>
	/// The outer tube radius is the given radius and the inner radius is THICKNESS smaller. For
	/// example, radius 1 gives an inner radius of 0.925.
	/// </summary>
	public virtual void Init (GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, float radius, float speed, PathData pathData = null) {

		this._radius = radius;
		base._speed = speed;

		ring.radius1 = radius;
		ring.radius0 = radius - THICKNESS;

		// Regenerates the tube mesh so the new radii take effect.
		ring.GenerateGeometry ();

		float renderScale = Device.contentScale;

		// Converts orthographic screen size into content units by dividing by contentScale.
		float screenWidth = Device.orthoScreenWidth / renderScale;
		float screenHeight = Device.orthoScreenHeight / renderScale;

		this._screenBound = new ShapePoint[5];
		this._screenBound [0] = new ShapePoint (-screenWidth * 0.5f, screenHeight * 0.5f, ShapePointType.Normal, 0);
		this._screenBound [1] = new ShapePoint (screenWidth * 0.5f, screenHeight * 0.5f, ShapePointType.Normal, 1);
		// The bottom edge is raised by 0.5 / renderScale. For example, a scale of 2 lifts it by
		// 0.25.
		this._screenBound [2] = new ShapePoint (screenWidth * 0.5f, -screenHeight * 0.5f + 0.5f / (renderScale), ShapePointType.Normal, 2);
		this._screenBound [3] = new ShapePoint (-screenWidth * 0.5f, -screenHeight * 0.5f + 0.5f / (renderScale), ShapePointType.Normal, 3);
		// Repeats the first corner so the segment list closes the rectangle.
		this._screenBound [4] = new ShapePoint (-screenWidth * 0.5f, screenHeight * 0.5f, ShapePointType.Normal, 4);

		// Init
		base.Init (controller, shape, parent, position, velocityAngle, velocityAngle, MoveableRotateType.DoNotRotate, pathData);
	}

	protected const int COLLIDE_ITERATION = 5;
	protected const float THICKNESS = 0.075f;

	/// <summary>
	/// When not moving, the method returns early, so the action-mode timers also freeze once the
	/// ring is detached.
	/// </summary>
	protected override void UpdateLogic (float delta) {

		if (!_isMoving)
			return;

		bool isCollideEdge;
		// Splits the frame into five collision substeps. For example, delta 0.02 gives 0.004 per
		// substep. Each substep reads _position and _velocity and writes both back through its out
		// parameters.
		float iterationDelta = delta / (float) COLLIDE_ITERATION;

		if (path != null)
			UpdatePositionByPath (delta);
		else
		for (int i=0; i< COLLIDE_ITERATION; i++)
			GetFreeMovementPositionAndVelocity (iterationDelta, out _position, out _velocity, out isCollideEdge);

		UpdateObstacleActionMode (delta);
	}

	public void GetFreeMovementPositionAndVelocity (float delta, out Vector3 newPosition, out Vector3 newVelocity, out bool isCollideEdge) {
		// One explicit Euler step in x and y, with z kept unchanged. CollideWithShape then
		// resolves any contact with the boundary.
		Vector3 nextPosition = new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z);
		isCollideEdge = CollideWithShape (nextPosition, out newPosition, out newVelocity);
	}

	/// <summary>
	/// Ignores the angle and intersects a circle of _radius at the given position with the screen
	/// rectangle.
	/// </summary>
	protected override Vector2 GetBoundaryShapeIntersectionVector (Vector2 position, float angle) {
		Vector2 intersectionVector = Vector2.zero;
		float timeOfIntersect = 0.0f;
		miraTo.Math.CircleSegmentIntersectionVector (this._screenBound, true, position, this._radius, ref timeOfIntersect, ref intersectionVector);
		return intersectionVector;
	}

	public bool IsCollideWithSegment (Vector2 point1, Vector2 point2, out Vector3 collidePoint) {
		Vector2 localCollidePoint;

		// On a hit, the local contact point is converted to world space. A miss returns false with
		// a zero point.
		if (miraTo.Math.CircleCollidesSegment (this._position, this._radius, point1, point2, out localCollidePoint)) {
			collidePoint = ConvertLocalPointToWorldPoint (localCollidePoint);
			return true;
		}

		collidePoint = Vector3.zero;
		return false;
	}

	#endregion

	#region Slice

	public void Slice (Plane[] slicePlane) {
		this.Slice (slicePlane, Vector3.zero, Vector3.zero);
	}

	/// <summary>
	/// Uses half of the given force and torque. The ShatteredObjectPiece carrying them is added
	/// before Shatter runs with a single cut at the ring's world origin.
	/// </summary>
	public void Slice (Plane[] slicePlane, Vector3 baseSliceForce, Vector3 baseSliceTorque) {

		Vector3 position = transform.localToWorldMatrix.MultiplyPoint (Vector3.zero);
		Vector3 force = baseSliceForce * 0.5f;
		Vector3 torque = baseSliceTorque * 0.5f;

		var piece = shatter.gameObject.AddComponent <ShatteredObjectPiece>();
		piece.force = force;
		piece.torque = torque;

		shatter.Cuts = 1;
		shatter.Shatter (position);

		Detach ();
	}

	#endregion

	#region Obstacle Actions

	/// <summary>
	/// ActionMode.None returns immediately, so any mode set earlier stays in effect.
	/// </summary>
	public void SetObstacleSettings (LevelObjectActionSettings settings) {

		LevelObjectActionSettings.ActionMode mode = settings.actionMode;

		if (mode == LevelObjectActionSettings.ActionMode.None) {
			return;

		} else if (mode == LevelObjectActionSettings.ActionMode.Invisible) {
			this.SetInvisibleMode (settings.modeInterval, settings.modeDelay, settings.isModeOn);

		} else if (mode == LevelObjectActionSettings.ActionMode.Fire) {
			this.SetFireModeEnabled (settings.modeInterval, settings.modeDelay, settings.isModeOn);
		}
	}

	private void UpdateObstacleActionMode (float delta) {

		if (this._actionMode == LevelObjectActionSettings.ActionMode.Fire) {
			this.UpdateFireMode (delta);
		} else if (this._actionMode == LevelObjectActionSettings.ActionMode.Invisible) {
			this.UpdateInvisibleMode (delta);
		}
	}

	#region Invisible mode

	private void SetInvisibleMode (float interval, float delay, bool isOn) {
		this._actionMode = LevelObjectActionSettings.ActionMode.Invisible;

		this._actionModeInterval = interval;
		this._actionModeDelay = delay;
		this._actionModeChangeStatus = ActionModeChangeStatus.None;

		this.SetInvisible (isOn);
	}

	/// <summary>
	/// Does nothing when the state is unchanged. Otherwise it hides or shows the ring mesh object.
	/// </summary>
	private void SetInvisible (bool invisible) {

		if (_isInvisible == invisible)
			return;

		_isInvisible = invisible;
		ring.gameObject.SetActive (!invisible);
	}

	/// <summary>
	/// An interval of zero or less disables toggling. Otherwise the delay counts down first, and
	/// then the state flips every interval. For example, delay 1 and interval 2 give the first flip
	/// after 3 seconds.
	/// </summary>
	private void UpdateInvisibleMode (float delta) {

		if (this._actionModeInterval > 0.0f) {
			if (this._actionModeDelay > 0.0f) {
				this._actionModeDelay -= delta;

			} else {
				this._actionModeTime += delta;

				if (this._actionModeTime >= this._actionModeInterval) {

					if (this._isInvisible) {
						this._actionModeChangeStatus = ActionModeChangeStatus.WillOff;
						this._actionModeStatusChangeTime = 0.5f;

						this.SetInvisible (false);
					} else {
						this._actionModeChangeStatus = ActionModeChangeStatus.WillOn;
						this._actionModeStatusChangeTime = 0.75f;

						this.SetInvisible (true);
					}

					this._actionModeTime = 0.0f;
				}
			}

			if (this._actionModeChangeStatus != ActionModeChangeStatus.None) {
				this._actionModeStatusChangeTime -= delta;

				if (this._actionModeStatusChangeTime < 0.0f) {
					// Sets the flag to match the direction of the last toggle once the 0.5 or 0.75
					// second countdown ends.
					this._isInvisible = this._actionModeChangeStatus == ActionModeChangeStatus.WillOn;
					this._actionModeChangeStatus = ActionModeChangeStatus.None;
				}
			}
		}
	}

	#endregion

	#region Fire mode

	/// <summary>
	/// Unlike invisible mode, this resets the interval timer. It needs both fireMaterial and
	/// fireAnimPrefab, and without them the mode is cleared to None.
	/// </summary>
	private void SetFireModeEnabled (float interval, float delay, bool isOn) {
		this._actionMode = LevelObjectActionSettings.ActionMode.Fire;

		this._actionModeInterval = interval;
		this._actionModeDelay = delay;

		this._isBurning = isOn;

		this._actionModeTime = 0.0f;
		this._actionModeChangeStatus = ActionModeChangeStatus.None;

		if (this.fireMaterial != null && this.fireAnimPrefab != null) {
			MeshRenderer render = ring.GetComponent<MeshRenderer>();

			// Unity's renderer.materials returns copies, so slot 0 is replaced in the array, the
			// array is assigned back, and the per-renderer instance is kept for tinting.
			Material[] materials = render.materials;
			materials [0] = this.fireMaterial;

			render.materials = materials;

			this.fireMaterialInstance = render.materials[0];

			this.fireMaterialInstance.SetFloat("_Blend", UnityEngine.Random.Range(0.0f, 1.0f));

			// Spawns the fire animation as a child of the ring, centred on it, and sized from the
			// ring radius and THICKNESS.
			Transform animationTransform = Transform.Instantiate (this.fireAnimPrefab).transform;
			animationTransform.parent = transform;
			animationTransform.localPosition = Vector3.zero;
			animationTransform.localRotation = Quaternion.identity;

			this.fireAnim = animationTransform.GetComponent <FireDeathRingAnimation> ();
			this.fireAnim.Init (ring, this._radius, THICKNESS);

			// A zero time applies the starting fire state immediately, without a tween.
			if (isOn) {
				ShowFire (0.0f);
			} else {
				this.HideFire (0.0f);
			}

		} else {
			Debug.LogWarning ("Fire Material and Fire Animastion is not setted!");
			StopActions ();
		}
	}

	#region Fire

	private void OnFireEnabled () {
		this._isBurning = true;
	}

	private void ShowFire (float time = 0.0f) {
		this.fireAnim.Play ();
		this.SetTextureFireAmount (1.0f, time);

		EventManager.ObjectActionFireStatusChanged (this, true);
	}

	private void HideFire (float time = 0.0f) {
		this.fireAnim.Stop (time);
		this.SetTextureFireAmount (0.0f, time);

		EventManager.ObjectActionFireStatusChanged (this, false);
	}

	/// <summary>
	/// A positive time tweens _fireAmount, and OnUpdate pushes each tweened value to the material.
	/// A zero or negative time sets the value at once.
	/// </summary>
	private void SetTextureFireAmount (float amount, float time) {

		if (time > 0.0f) {
			HOTween.To (this, time, new TweenParms ().Prop ("_fireAmount", amount).OnUpdate (UpdateTextureFireAmount));
		} else {
			this.SetTextureFireAmount (amount);
		}
	}

	/// <summary>
	/// For example, amount 0.5 gives a tint of about (0.967, 0.918, 0.637) and a blend of 0.5.
	/// </summary>
	private void SetTextureFireAmount (float amount) {
		this._fireAmount = amount;

		this.fireMaterialInstance.SetColor ("_Color", Color.Lerp (this.defaultColor, this.fireColor, amount));
		this.fireMaterialInstance.SetFloat ("_Blend", amount);
	}

	private void UpdateTextureFireAmount () {
		this.SetTextureFireAmount (this._fireAmount);
	}

	/// <summary>
	/// An active dragon breath break takes priority over the regular cycle. When the break expires,
	/// fire fades back in over one second, but only if the ring was burning when the break began.
	/// </summary>
	private void UpdateFireMode (float delta) {

		if (this._isDragonBreathActive) {
			this._dragonBreathBreakTime -= delta;

			if (this._dragonBreathBreakTime <= 0.0f) {
				this._dragonBreathBreakTime = 0.0f;

				this._isDragonBreathActive = false;

				if (this._isBurningWhenDragonBreathActivated) {
					this._isBurning = true;
					this.ShowFire (1.0f);
				}
			}

		} else if (this._actionModeInterval > 0.0f) {
			if (this._actionModeDelay > 0.0f) {
				this._actionModeDelay -= delta;

			} else {
				this._actionModeTime += delta;

				if (this._actionModeTime >= this._actionModeInterval) {

					// Fades last one second, but _isBurning changes only after the countdown. The
					// ring counts as burning for 0.5 seconds into a fade-out, and as not burning
					// for 0.75 seconds into a fade-in.
					if (this._isBurning) {
						this._actionModeChangeStatus = ActionModeChangeStatus.WillOff;
						this._actionModeStatusChangeTime = 0.5f;

						this.HideFire (1.0f);
					} else {
						this._actionModeChangeStatus = ActionModeChangeStatus.WillOn;
						this._actionModeStatusChangeTime = 0.75f;

						this.ShowFire (1.0f);
					}

					this._actionModeTime = 0.0f;
				}
			}

			if (this._actionModeChangeStatus != ActionModeChangeStatus.None) {
				this._actionModeStatusChangeTime -= delta;

				if (this._actionModeStatusChangeTime < 0.0f) {
					this._isBurning = this._actionModeChangeStatus == ActionModeChangeStatus.WillOn;
					this._actionModeChangeStatus = ActionModeChangeStatus.None;
				}
			}
		}
	}

	#endregion

	#endregion

	#endregion

	#region Common

	/// <summary>
	/// Clears only the mode. Timers and flags keep their values.
	/// </summary>
	private void StopActions () {
		this._actionMode = LevelObjectActionSettings.ActionMode.None;
	}

	/// <summary>
	/// Stops movement and actions before handing the object to the game controller.
	/// </summary>
	public void Detach () {
		base._isMoving = false;
		StopActions ();

		_gameController.DetachObject (this);
	}

	#endregion

	#region Events

	private void OnDragonBreathPowerUpUsed (Direction windDirection) {

		// Only fire mode reacts. The interval timer restarts and any pending toggle is cancelled,
		// so the regular cycle resumes cleanly after the break.
		if (this._actionMode == LevelObjectActionSettings.ActionMode.Fire) {
			this._isDragonBreathActive = true;
			this._dragonBreathBreakTime = BoosterController.dragonBreathObstacleFireBreakTime;
			this._actionModeTime = 0.0f;

			this._isBurningWhenDragonBreathActivated = this._isBurning;
			this._isBurning = false;

			this._actionModeChangeStatus = ActionModeChangeStatus.None;

			this.fireAnim.Dissipate (windDirection);
			// The fire fades out over two seconds while the animation dissipates in the wind
			// direction.
			this.SetTextureFireAmount (0.0f, 2.0f);

			EventManager.ObjectActionFireStatusChanged (this, false);
		}
	}

	#endregion

	#region EDITOR

	public bool isDebugMode {
		set {
		}
	}

	#endregion

	#region Register Events

	/// <summary>
	/// The ring is subscribed to dragon breath only while enabled. OnDestroy also unsubscribes, and
	/// removing a handler that is not subscribed has no effect.
	/// </summary>
	private void OnEnable () {
		this.RegisterEvents ();
	}

	private void OnDisable () {
		this.UnregisterEvents ();
	}

	protected override void OnDestroy () {
		this.UnregisterEvents ();
	}

	private void RegisterEvents () {
		EventManager.OnDragonBreathPowerUpUsed += this.OnDragonBreathPowerUpUsed;
	}

	private void UnregisterEvents () {
		EventManager.OnDragonBreathPowerUpUsed -= this.OnDragonBreathPowerUpUsed;
	}

	#endregion
}
