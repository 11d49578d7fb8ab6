using System.Collections.Generic;

// A reward the player can collect: coins and virtual goods (item key → count).
public class RewardData
{
	public string id;
	public int hardCoin;
	public int softCoin;
	public Dictionary<string, int> vGoods;
}
