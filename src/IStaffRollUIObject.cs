/// <summary>
/// Staff-roll UI contract with only frameIn and frameOut.
/// </summary>
public interface IStaffRollUIObject
{
	void frameIn();
	void frameOut();
}
