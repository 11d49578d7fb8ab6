// Energy names outside the in-game item: the vGoods key of the infinite-energy good.
public static class Energy
{
	public const string INFINITE_ENERGY_KEY = "INFINITE_ENERGY";
}
