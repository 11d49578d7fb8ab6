using Ixtefen;

// Refills an in-game item (the energy) one at a time: each time the timer is up, one is added
// through DataManager, and while the count is still below the item's maximum the timer runs again
// for the next refill period. Registered in MainTimer under the item's key.
public class InGameItemTimer : Timer
{
	InGameItem _item;

	public InGameItemTimer(InGameItem item, long endTime)
		: base(item.settings.key, endTime)
	{
		_item = item;
	}

	public InGameItem item
	{
		get { return _item; }
	}

	long refillTime
	{
		get { return _item.settings.refillTimeInSeconds; }
	}

	// Starts a full refill period unless the end time still lies ahead.
	public new void StartTimer()
	{
		long now = Utils.GetGMTInSeconds();
		if (endTime <= now)
			SetEndTime(now + refillTime);
		base.StartTimer();
	}

	protected override void OnTimeIsUp()
	{
		// The next period counts from the end of this one, so time spent away refills in full.
		SetEndTime(endTime + refillTime);
		base.OnTimeIsUp();

		int maxAmount = _item.settings.maxAmount;
		DataManager dataManager = DataManager.Instance;
		if (dataManager != null && _item.count < maxAmount)
			dataManager.ChangeInGameItemCount(_item, _item.count + 1, true);

		if (!isRunning && _item.count < maxAmount)
			base.StartTimer();
	}
}
