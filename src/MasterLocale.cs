/// <summary>
/// A single-value master whose value sits in the msg column. getValueColName gives the base class
/// that column name, and msg returns the value the base class holds.
/// </summary>
public class MasterLocale : AbstractValue
{
	// =========================================================================
	// constructor
	// =========================================================================

	public MasterLocale(string msg) : base(msg) { }

	// =========================================================================
	// property
	// =========================================================================

	public string msg {
		// Only an alias for the base value; no separate field is kept.
		get { return this.value; }
	}
	
	// =========================================================================
	// implements
	// =========================================================================

	protected override string getValueColName()
	{
		return "msg";
	}
}
