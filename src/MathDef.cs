/// <summary>
/// Shared constants: percent maximum as int 100 and float 1, a 0.5 half ratio, a 0.01 percent
/// factor (50 becomes 0.5), 360 and 180 angle limits, and a 255 color maximum.
/// </summary>
public static class MathDef
{
	/** パーセント最大値 */
	public const int PERCENT_MAX = 100;
	/** 小数のパーセント最大値 */
	public const float PERCENT_F_MAX = 1f;
	/** 小数の半分値 */
	public const float HALF_F_RATIO = 0.5f;
	/** パーセント換算値 */
	public const float PERCENT_CONVERT_F = 0.01f;

	/** 角度の最大値 */
	public const float ANGLE_MAX = 360f;
	/** 角度の半分 */
	public const float ANGLE_HALF = 180f;

	/** カラーの最大値 */
	public const float COLOR_MAX = 255f;
}
