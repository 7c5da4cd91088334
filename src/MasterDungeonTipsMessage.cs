/// <summary>
/// A message master row that reads the base message columns and then a title column; unlike the
/// ex-ranker messages, it has no exRankerId, imagePattern or voice.
/// </summary>
public class MasterDungeonTipsMessage : AbstractMasterMessage
{
	// =========================================================================
	// var
	// =========================================================================
	private string _title = string.Empty;
	
	// =========================================================================
	// property
	// =========================================================================

	public string title {
		get { return _title; }
	}
	
	// =========================================================================
	// method
	// =========================================================================
	
	public override void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		base.deserializeMaster(header, data);
		
		// title stays string.Empty when this callback does not run.
		HeaderCSVObj.find(header, data, "title", delegate(string v)
		{
			_title = v;
		});
	}
}
