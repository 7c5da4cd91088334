/// <summary>
/// Formats two ids as zero-padded text: 3 and 7 give ex_03_navi_07.
/// </summary>
public static class ExRankerUtils
{
	public static string getImagePatternName(uint exRankerId, uint imagePattern)
	{
		return string.Format("ex_{0:D2}_navi_{1:D2}", exRankerId, imagePattern);
	}
}
