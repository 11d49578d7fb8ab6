/*
 * Links stars into a chain through mother and child references set by InitChild. A star without a
 * mother moves with the base Star logic, and every other link follows its mother on a leash of
 * maxDistance. Explode, ChangeTo and Freeze pass down to the last link, so the chain is used up
 * from its tail.
 */
using UnityEngine;

public class BaseChainStar : Star {

	// Internal variables

	protected BaseChainStar mother;
	protected BaseChainStar child;

	protected float maxDistance;

	private const float friction = 0.95f;
	private const float insideFriction = 0.9f;

	// Methods
	public virtual void InitChild(BaseChainStar aMother, BaseChainStar aChild, float maxDistanceFromMother) {
		mother = aMother;
		child = aChild;
		maxDistance = maxDistanceFromMother;
	}

	// Runtime methods

	protected override void UpdateLogic(float delta)
	{
		if (!_isMoving) {
			return;
		}

		if (mother == null) {
			base.UpdateLogic(delta);
		} else {
			UpdateChildLogic(delta);
		}
	}

	protected void UpdateChildLogic(float delta)
	{
		Vector3 motherPosition = mother.position;

		float distanceFromMother = Vector3.Distance(motherPosition, _position);

		if (distanceFromMother >= maxDistance) {
			Vector3 d = motherPosition - _position;

			// perpendicular is the projection of _velocity onto d, the direction toward the
			// mother; a negative dot with d means the star is moving away.
			Vector3 perpendicular = d * Vector3.Dot(d, _velocity) / d.sqrMagnitude;
			float dotProduct = Vector3.Dot(perpendicular, d);
			
			if (dotProduct < 0) {
				// Remove part of velocity along the radius of motion (it means go away from center)
				_velocity -= perpendicular;
			}

			_velocity *= friction;
			
			// Just like a rope that pulls you a little closer
			float extraness = Mathf.Min(1 + (distanceFromMother - maxDistance) / maxDistance, 2);
			Vector3 velocity = _velocity + (motherPosition - _position) * extraness;

			// The steered direction is kept but the speed is set to the mother's, so a stretched
			// link moves exactly as fast as its mother.
			_velocity = velocity / velocity.magnitude * mother.velocity.magnitude;
		} else if (distanceFromMother < maxDistance * 0.5f) {
			_velocity *= insideFriction;
		} else {
			_velocity *= friction;
		}


		Vector3 oldPosition = _position;
		
		float stepDeltaTime = delta / 5f;
		bool unused;
		for (int i = 1; i <= 5; i++) {
			GetFreeMovementPositionAndVelocity(stepDeltaTime, i == 5, out _position, out _velocity, out unused);
		}

		distanceFromMother = Vector3.Distance(motherPosition, _position);
		// Example: with maxDistance 0.5 and a distance of 0.6, the star is moved 0.1 toward its
		// mother so it sits exactly on the leash.
		if (distanceFromMother > maxDistance) {
			// Don't let star gorws too far away

			_position += (motherPosition - _position).normalized * (distanceFromMother - maxDistance);
		}

		// Rotate star along movement
		UpdateFreeMovementRotation(delta, _position - oldPosition, Mathf.Min(Vector3.Magnitude(_velocity) / _speed * 2, 1));
	}

	// Getters

	public int childCount {
		// Counts this star plus each star reached through child links, so a star with no child
		// returns 1.
		get {
			var motherStar = this;
			var result = 0;
			while (true) {
				++result;
				motherStar = motherStar.child;
				if (motherStar == null) {
					break;
				}
			}
			return result;
		}
	}

	// Destroying methods

	public virtual void DetachChild(BaseChainStar aChild)
	{
		child = null;
	}


	public virtual void DetachFromMother(bool addToGameController)
	{
		if (mother == null) {
			return;
		}

		mother.DetachChild(this);
		mother = null;
		if (addToGameController) {
			_gameController.AddStar(this);
		}
	}

	public virtual void DetachFromChild()
	{
		if (child == null) {
			return;
		}

		// This goes through the child's DetachFromMother, which calls back into DetachChild here,
		// so both links are cleared and the freed child is not added to the game controller.
		child.DetachFromMother(false);
	}

	// Star methods
	public override void Explode()
	{
		if (child != null) {
			child.Explode();
		} else {
			base.Explode();
		}
	}

	/// <summary>
	/// Only the tail acts; it then leaves its mother and is added to the game controller as a
	/// standalone star.
	/// </summary>
	public override void ChangeTo(StarType type)
	{
		if (child != null) {
			child.ChangeTo(type);
		} else {
			base.ChangeTo(type);
			if (mother != null) {
				DetachFromMother(true);
			}
		}
	}

	public override void Freeze(float duration)
	{
		if (child != null) {
			child.Freeze(duration);
		} else {
			base.Freeze(duration);
			if (mother != null) {
				DetachFromMother(true);
			}
		}
	}

	public override void Detach()
	{
		base.Detach();

		if (mother != null) {
			DetachFromMother(false);
		}
		if (child != null) {
			DetachFromChild();
		}
	}

	public override void Kick(Vector3 force, Vector3 torque)
	{
		// Detaching (in Star.Kick) lets go of the child, which still falls with its mother
		BaseChainStar child = this.child;
		base.Kick(force, torque);

		// The randomized force is what the child receives, so the 0.8–1.2 factor compounds link by
		// link.
		force *= UnityEngine.Random.Range(0.8f, 1.2f);
		torque *= UnityEngine.Random.Range(0.8f, 1.2f);

		if (child != null) {
			child.Kick(force, torque);
		}
	}

	protected override void PrepareForDestroy(bool triggeredByGame)
	{
		// Only game-triggered destruction unlinks: the mother forgets this star and the child is
		// handed to the game controller's RemoveStar.
		if (triggeredByGame) {
			if (mother != null) {
				mother.DetachChild(this);
			}
			mother = null;

			if (child != null) {
				_gameController.RemoveStar(child);
			}
			child = null;
		}

		base.PrepareForDestroy(triggeredByGame);
	}
}
