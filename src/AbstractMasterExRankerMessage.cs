/// <summary>
/// Adds exRankerId, imagePattern and voice to the shared message master row, read by column name
/// after the base class has read its own columns. The continue, escape and shop message classes
/// inherit it unchanged.
/// </summary>
public class AbstractMasterExRankerMessage : AbstractMasterMessage
{
	// =========================================================================
	// var
	// =========================================================================
	private uint _exRankerId;
	private uint _imagePattern = 0;
	private string _voice = string.Empty;

	// =========================================================================
	// property
	// =========================================================================
	public uint exRankerId {
		get { return _exRankerId; }
	}
	public uint imagePattern {
		get { return _imagePattern; }
	}
	public string voice {
		get { return _voice; }
	}

	// =========================================================================
	// method
	// =========================================================================
	
	public override void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		base.deserializeMaster(header, data);
		
		// uint.Parse throws on an empty, negative or non-numeric cell, so any value handed to this
		// callback must be a plain unsigned number.
		HeaderCSVObj.find(header, data, "exRankerId", delegate(string v)
		{
			_exRankerId = uint.Parse(v);
		});

		HeaderCSVObj.find(header, data, "imagePattern", delegate(string v)
			{
				_imagePattern = uint.Parse(v);
			});
		
		HeaderCSVObj.find(header, data, "voice", delegate(string v)
		{
			_voice = v;
		});
	}
}
