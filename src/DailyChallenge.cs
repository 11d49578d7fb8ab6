// Names shared by the daily challenge.
public static class DailyChallenge
{
	// The level set holding the daily challenge levels (Resources/Levels/DailyChallenge.xml).
	public const string generalSetName = "DailyChallenge";
}
