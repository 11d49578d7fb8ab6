using UnityEngine;
using TMPro;

// Base of the hint labels shown on the game board next to a HUD item; a subclass hides it on the
// events it listens to.
public class GameHudInfo : MonoBehaviour
{
	public TextMeshPro label;

	[System.NonSerialized] public GameController gameController;

	public void Init(string text, GameController controller, Vector3 worldPosition)
	{
		gameController = controller;
		label.text = text;
		transform.position = worldPosition;
		RegisterEvents();
	}

	public void Hide()
	{
		UnregisterEvents();
		Destroy(gameObject);
	}

	protected virtual void RegisterEvents()
	{
	}

	protected virtual void UnregisterEvents()
	{
	}

	protected virtual void OnDestroy()
	{
		UnregisterEvents();
	}
}
