using UnityEngine;

/// <summary>
/// 時間の定義.
/// </summary>
public static class TimeDef
{
	/** １分 */
	public const int MINUTE = 60;
	/** １時間 */
	public const int HOUR = TimeDef.MINUTE * 60;
	/** １日 */
	public const int DAY = TimeDef.HOUR * 24;
}
