using System;
using UnityEngine;

// An in-level bonus of one BonusType, as EventManager's bonus events carry it: the PowerUpController
// throws it up from below the screen, a tap on it catches it, and once it falls back below where it
// came from it is missed.
public class Bonus : MonoBehaviour
{
	public BonusType type;

	[NonSerialized] public PowerUpController controller;
	private Rigidbody body;
	private float startY;

	// Reads a bonus name (any case, as BonusType.ToString() writes it or the server sends it) or its
	// number; anything else is None.
	public static BonusType GetType(string name)
	{
		if (string.IsNullOrEmpty(name))
			return BonusType.None;

		foreach (BonusType t in Enum.GetValues(typeof(BonusType))) {
			if (string.Equals(t.ToString(), name.Trim(), StringComparison.OrdinalIgnoreCase) || ((int)t).ToString() == name.Trim())
				return t;
		}
		return BonusType.None;
	}

	public void Throw(BonusType bonusType, PowerUpController powerUpController, Vector3 position, Vector3 velocity)
	{
		type = bonusType;
		controller = powerUpController;
		name = type + " Bonus";
		GetComponent<SpriteRenderer>().sprite = controller.gameController.assetManager.GetSprite(name);
		transform.position = position;
		startY = position.y;
		body = gameObject.AddComponent<Rigidbody>();
		body.velocity = velocity;
	}

	private void Update()
	{
		if (body != null && body.velocity.y < 0f && transform.position.y < startY) {
			body = null;
			controller.BonusMissed(this);
		}
	}

	private void OnTouchStart(Gesture gesture)
	{
		if (body != null && gesture.pickedObject == gameObject) {
			body = null;
			controller.UseBonus(this);
		}
	}

	private void OnEnable()
	{
		EasyTouch.On_TouchStart += OnTouchStart;
	}

	private void OnDisable()
	{
		EasyTouch.On_TouchStart -= OnTouchStart;
	}
}
