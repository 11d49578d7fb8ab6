using UnityEngine;

// The power-ups running in a level: the active bonus and the shields left. HUD timers report back
// here (RemoveTimer, and by SendMessage with the method names given to their Init).
public class PowerUpController : MonoBehaviour
{
	[System.NonSerialized] public GameController gameController;
	[System.NonSerialized] public BonusType activeBonus = BonusType.None;
	[System.NonSerialized] public int shieldCount;

	public void Init(GameController controller)
	{
		gameController = controller;
	}

	public void RemoveTimer(PowerUpHudTimer timer)
	{
		timer.DestroyGameObject();
	}

	// Uses up one shield; false when none was left.
	public bool UseShield()
	{
		if (shieldCount <= 0)
			return false;

		shieldCount--;
		EventManager.ShieldCountChanged(shieldCount);
		return true;
	}
}
