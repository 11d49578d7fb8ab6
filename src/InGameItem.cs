// An in-game item the player holds: its settings and how many. DataManager owns the count
// (DataManager.ChangeInGameItemCount saves it and raises EventManager.InGameItemChanged).
public class InGameItem
{
	public InGameItemSettings settings;
	public int count;

	public InGameItem(InGameItemSettings aSettings, int aCount)
	{
		settings = aSettings;
		count = aCount;
	}
}
