// Achievements belong to the platform's game service, which this build does not have, so a
// completed level unlocks nothing.
public static class AchievementManager
{
	public static void LevelCompleted(int level, GameController gameController)
	{
	}
}
