/// <summary>
/// Race data helpers. CalculateScore: the race points of a finish time, the same formula as
/// WALeaderboardData.calcScore: maxScore at 0 s, falling linearly to 0 at maxTime seconds.
/// </summary>
public static class DataHelper
{
	public static int CalculateScore(float finishTime, int maxScore = 100000, int maxTime = 240)
	{
		return (int)((float)maxScore / maxTime * (maxTime - finishTime));
	}
}
