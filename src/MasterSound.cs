/// <summary>
/// SE・ジングルのマスタ.
/// </summary>
public class MasterSound : AbstractValue
{
	public MasterSound(string fName) : base(fName)
	{
	}

	/// <summary>
	/// Returns the base value; the constructor hands its argument to the base.
	/// </summary>
	public string fName { get { return value; }}

	protected override string getValueColName()
	{
		return "fName";
	}
}
