/// <summary>
/// Avatar master row for accessories. After the base columns it reads attachTarget, which replaces
/// the default attachObjName, and two integer flags, undispFace and undispHair, where any nonzero
/// value means true. Without an attachTarget column attachObjName returns an empty string rather
/// than the base name.
/// </summary>
public class MasterAvatarAccessory : AbstractMasterAvatar
{
	private bool           _undispFace = false;
	private bool           _undispHair = false;
	private string         _attachTarget = string.Empty;

	public override string attachObjName   		{ get { return _attachTarget; } }
	public bool            undispFace          { get { return _undispFace; } }
	public bool            undispHair          { get { return _undispHair; } }

	public override void   deserializeMaster(
		CSVObj.Row header,
		CSVObj.Row data)
	{
		base.deserializeMaster(header, data);

		Sys.assert(null != header, "header is null.");
		Sys.assert(null != data, "data is null.");

		HeaderCSVObj.find(header, data, "attachTarget", (string attachTarget)=> { _attachTarget = attachTarget; });
		HeaderCSVObj.find(header, data, "undispFace",	(string undispFace)  => { _undispFace = (int.Parse(undispFace) != 0); });
		HeaderCSVObj.find(header, data, "undispHair",	(string undispHair)  => { _undispHair = (int.Parse(undispHair) != 0); });
	}
}
