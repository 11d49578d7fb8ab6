// The countdown of a starter pack offer. It runs from its creation; when its time is up it raises
// EventManager.StarterPackExpired with the pack's id.
public class StarterPackTimer : Timer
{
	int _starterPackId;

	public StarterPackTimer(string name, long endTime, int starterPackId)
		: base(name, endTime)
	{
		_starterPackId = starterPackId;
		StartTimer();
	}

	public int starterPackId
	{
		get { return _starterPackId; }
	}

	protected override void OnTimeIsUp()
	{
		base.OnTimeIsUp();
		EventManager.StarterPackExpired(_starterPackId);
	}
}
