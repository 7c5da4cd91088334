/// <summary>
/// Single setter taking a flag about starting from the current value.
/// </summary>
public interface ITweenCustom
{
	void setCurrentValueStart(bool currentValueStart);
}
