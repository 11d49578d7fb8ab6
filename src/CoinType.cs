// The two currencies: soft coins (yin-yangs) and hard coins.
public enum CoinType
{
    Soft = 0,
    Hard = 1
}
