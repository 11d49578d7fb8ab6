using UnityEngine;
using I2.Loc;

public class ShieldCounterInfo : GameHudInfo {

	// Use this for initialization
	public void Init (GameController controller, PowerUpHudCounter counter) {
		Vector3 pos = counter.transform.position;
		pos.x += counter.size.x * counter.transform.lossyScale.x;
		pos.y -= counter.size.y * counter.transform.lossyScale.y + 0.20f;
		Init (LocalizationManager.GetTermTranslation("TUTORIAL/SHIELD"), controller, pos);
	}

	// Events
	// The hit is reported before its shield is used (LevelStats counts a fail when none is left), so one left is the last.
	private void OnPlayerGetDamage(){
		if (gameController.powerUpController.shieldCount <= 1) {
			Hide();
		}
	}

	// Init
	protected override void RegisterEvents() {
		base.RegisterEvents();
		EventManager.OnPlayerCollided += OnPlayerGetDamage;
	}

	protected override void UnregisterEvents() {
		base.UnregisterEvents();
		EventManager.OnPlayerCollided -= OnPlayerGetDamage;
	}

}
