/*
 * A chained dragon head that, on Init, spawns seven body segments of falling scale and a tail, and
 * links them head to tail. Each logic update it then flips flame particle emission on a random
 * timer: flames stay off for 3 to 5 s, then burst for 0.15 to 0.25 s.
 */
using UnityEngine;

public class Dragon : BaseChainStar
{
	[Header("Dragon - Linked Objects")]
	public ParticleSystem[] flames;

	[Header("Dragon - Prefabs")]
	public GameObject prefabBody;
	public GameObject prefabTail;

	private bool isFlameOn;
	private float nextFlameActionTime;

	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, PathData pathData)
	{
		// _rotationAngle is set before base.Init. Every segment starts at the head's position and
		// angle and is linked to its predecessor and successor with a per-link value running from
		// 0.45 down to 0.22, and 0.3 for the tail.
		_rotationAngle = velocityAngle;

		base.Init(controller, shape, parent, position, velocityAngle, pathData, false, 1f);

		var body0 = CreateBody(position, velocityAngle, 1.1f);
		var body1 = CreateBody(position, velocityAngle, 1.0f);
		var body2 = CreateBody(position, velocityAngle, 0.9f);
		var body3 = CreateBody(position, velocityAngle, 0.8f);
		var body4 = CreateBody(position, velocityAngle, 0.725f);
		var body5 = CreateBody(position, velocityAngle, 0.65f);
		var body6 = CreateBody(position, velocityAngle, 0.6f);
		var tail = CreateTail(position, velocityAngle, 0.6f);

		body0.InitChild(this, body1, 0.45f);
		body1.InitChild(body0, body2, 0.38f);
		body2.InitChild(body1, body3, 0.34f);
		body3.InitChild(body2, body4, 0.325f);
		body4.InitChild(body3, body5, 0.285f);
		body5.InitChild(body4, body6, 0.25f);
		body6.InitChild(body5, tail, 0.22f);
		tail.InitChild(body6, null, 0.3f);

		this.child = body0;

		nextFlameActionTime = GetNextFlameActionTime(true);
		SetFlames(false);
	}

	private DragonChild CreateBody(Vector2 position, float angle, float scale)
	{
		var go = Instantiate(prefabBody);
        
		var body = go.GetComponent<DragonChild>();
		body.Init(gameController, _boundaryShape, _boundaryShape.othersContainer, position, angle, scale);

		if (_isDebugMode)
			body.isDebugMode = true;

		go.name = this.name + " - Body";

		return body;
	}

	private DragonChild CreateTail(Vector2 position, float angle, float scale)
	{
		var go = Instantiate(prefabTail);

		var tail = go.GetComponent<DragonChild>();
		tail.Init(gameController, _boundaryShape, _boundaryShape.othersContainer, position, angle, scale);

		if (_isDebugMode)
			tail.isDebugMode = true;

		go.name = this.name + " - Tail";

		return tail;
	}

	protected override void UpdateLogic(float delta)
	{
		base.UpdateLogic(delta);

		nextFlameActionTime -= delta;

		if (nextFlameActionTime <= 0)
		{
			SetFlames(!isFlameOn);
			// isFlameOn has already flipped here, so flames that just lit get the short burst time
			// and flames that just went out get the long wait.
			nextFlameActionTime = GetNextFlameActionTime(!isFlameOn);
		}
	}

	private void SetFlames(bool status)
	{
		// Only emission is switched, so particles already emitted play out.
		foreach (var particle in flames)
		{
			var emission = particle.emission;
			emission.enabled = status;
		}

		isFlameOn = status;
	}

	private float GetNextFlameActionTime(bool forTurnOn)
	{
		return forTurnOn ? Random.Range (3f, 5f) : Random.Range (0.15f, 0.25f);
	}

	/// <summary>
	/// After the base detach, also hands this head to the controller.
	/// </summary>
	public override void Detach ()
	{
		base.Detach ();

		gameController.DetachObject (this);
	}
}
