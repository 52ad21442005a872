/// <summary>
/// COIN is another name for GOLD, both 0, and the three score kinds are 1 to 3.
/// </summary>
public enum PriceType
{
	GOLD = 0,
	COIN = GOLD,
	BEST_SCORE = 1,
	TOTAL_SCORE = 2,
	JUST_SCORE = 3,
}
