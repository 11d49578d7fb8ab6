// Names shared by the special (limited-time) events.
public static class SpecialEvent
{
	// The level set name under which the event sets are unlocked together.
	public const string generalSetName = "SpecialEvent";
}
