using UnityEngine;

// Base of the power-up marks on the game HUD (timers, counters): a named icon that belongs to the
// PowerUpController.
public class PowerUpHudIcon : MonoBehaviour
{
	public SpriteRenderer icon;

	[System.NonSerialized] public PowerUpController controller;
	protected bool _isActive;

	public virtual Vector3 size { get { return icon.bounds.size; } }

	public void Init(string iconName, Sprite iconSprite, PowerUpController powerUpController)
	{
		name = iconName;
		icon.sprite = iconSprite;
		controller = powerUpController;
		_isActive = true;
	}

	public virtual void DestroyGameObject()
	{
		_isActive = false;
		Destroy(gameObject);
	}
}
