// Names of the in-game tutorials, as TutorialManager and the tutorial events carry them.
public class Tutorial
{
	public const string TUTORIAL_POWER_SLASH_BOOSTER = "PowerSlashBooster";
	public const string TUTORIAL_ICE_BONUS = "IceBonus";
}
