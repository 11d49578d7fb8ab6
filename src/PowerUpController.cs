using System.Collections.Generic;
using UnityEngine;

// The power-ups running in a level: the bonuses thrown onto the board and caught by a tap, the active
// bonus and the shields left. HUD timers report back here (RemoveTimer, and by SendMessage with the
// method names given to their Init).
public class PowerUpController : MonoBehaviour
{
	[Header("Bonuses")]
	public float buddhaDuration = 10f;		// the Buddha bonus's time on its HUD timer
	public float iceDuration = 8f;			// how long the ice bonus keeps each star frozen
	public float throwSpeed = 11f;			// up from below the screen
	public Vector3 hudTimerPosition = new Vector3(-2.2f, 3.6f, 0f);
	public Vector3 hudCounterPosition = new Vector3(-1.2f, 3.6f, 0f);

	[System.NonSerialized] public GameController gameController;
	[System.NonSerialized] public BonusType activeBonus = BonusType.None;
	[System.NonSerialized] public int shieldCount;

	private PowerUpHudTimer buddhaTimer;
	private BuddhaBonusWarning buddhaWarning;
	private BuddhaFx buddhaFx;
	private PowerUpHudCounter shieldCounter;
	private ShieldCounterInfo shieldInfo;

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

	// Throws a bonus up from below the screen, in front of the board.
	public void ThrowBonus(BonusType type)
	{
		Bonus bonus = gameController.NewObject<Bonus>("Bonus");
		Vector3 position = new Vector3(Random.Range(-1.5f, 1.5f), -Device.orthoScreenHeight * 0.5f - 0.5f, -5f);
		bonus.Throw(type, this, position, new Vector3(Random.Range(-0.5f, 0.5f), throwSpeed, 0f));
		gameController.levelStats.BonusThrowed(gameController.stage, type);
		EventManager.BonusThrowed(bonus);
	}

	public void BonusMissed(Bonus bonus)
	{
		gameController.levelStats.BonusMissed(gameController.stage, bonus.type);
		Destroy(bonus.gameObject);
	}

	// A caught bonus: Buddha runs its warning, effect and timer; ice freezes the stars; a shield is added.
	public void UseBonus(Bonus bonus)
	{
		gameController.levelStats.BonusUsed(gameController.stage, bonus.type);
		if (bonus.type == BonusType.Buddha) {
			StartBuddha();
		} else if (bonus.type == BonusType.Ice) {
			foreach (Star star in new List<Star>(gameController.stars)) {
				star.Freeze(iceDuration);
			}
		} else if (bonus.type == BonusType.Shield) {
			shieldCount = Mathf.Min(shieldCount + 1, DataManager.Instance.powerUpSettings.shieldBoosterMaxUseCountSameTime);
			EventManager.ShieldCountChanged(shieldCount);
		}
		EventManager.BonusUsed(bonus);
		Destroy(bonus.gameObject);
	}

	private void StartBuddha()
	{
		activeBonus = BonusType.Buddha;
		if (buddhaWarning == null) {
			buddhaWarning = gameController.NewObject<BuddhaBonusWarning>("Buddha Bonus Warning");
			buddhaFx = gameController.NewObject<BuddhaFx>("Buddha Fx");
		}
		buddhaWarning.Start();
		buddhaFx.Play();
		if (buddhaTimer != null) {
			buddhaTimer.StartTimerWithNewDuration(buddhaDuration);
			return;
		}
		buddhaTimer = gameController.NewObject<PowerUpHudTimer>("Power Up Hud Timer");
		buddhaTimer.transform.position = hudTimerPosition;
		buddhaTimer.Init("Buddha Timer", buddhaDuration, gameController.assetManager.GetSprite("Buddha Bonus"), null, this, "OnBuddhaTimerDidEnd", "OnBuddhaTimerDidEnd", null, false);
	}

	// The Buddha timer ran out or was stopped.
	private void OnBuddhaTimerDidEnd(PowerUpHudTimer timer)
	{
		if (timer != buddhaTimer) {
			return;
		}
		buddhaTimer = null;
		activeBonus = BonusType.None;
		buddhaWarning.Stop(true);
		buddhaFx.Stop(true);
	}

	private void OnShieldCountChanged(int count)
	{
		if (count <= 0) {
			if (shieldCounter != null) {
				shieldCounter.DestroyGameObject();
			}
			return;
		}
		if (shieldCounter == null) {
			shieldCounter = gameController.NewObject<PowerUpHudCounter>("Power Up Hud Counter");
			shieldCounter.transform.position = hudCounterPosition;
			shieldCounter.Init("Shield Counter", gameController.assetManager.GetSprite("Shield Bonus"), this);
		}
		if (shieldInfo == null) {
			shieldInfo = gameController.NewObject<ShieldCounterInfo>("Shield Counter Info");
			shieldInfo.Init(gameController, shieldCounter);
		}
		shieldCounter.SetCount(count);
	}

	// A new play of the level starts with no bonus running and no shield.
	private void OnGameReset()
	{
		if (buddhaTimer != null) {
			buddhaTimer.StopTimer();
		}
		if (shieldCount > 0) {
			shieldCount = 0;
			EventManager.ShieldCountChanged(shieldCount);
		}
	}

	private void OnGamePause()
	{
		if (buddhaTimer != null) {
			buddhaTimer.PauseTimer();
		}
	}

	private void OnGameResume()
	{
		if (buddhaTimer != null) {
			buddhaTimer.ResumeTimer();
		}
	}

	private void OnEnable()
	{
		EventManager.OnShieldCountChanged += OnShieldCountChanged;
		EventManager.OnGameReset += OnGameReset;
		EventManager.OnGamePause += OnGamePause;
		EventManager.OnGameResume += OnGameResume;
	}

	private void OnDisable()
	{
		EventManager.OnShieldCountChanged -= OnShieldCountChanged;
		EventManager.OnGameReset -= OnGameReset;
		EventManager.OnGamePause -= OnGamePause;
		EventManager.OnGameResume -= OnGameResume;
	}
}
