/// <summary>
/// One line of the resource index: the version and CRC of a downloadable resource, and whether its
/// bundle is dropped as soon as its object has been handed out.
/// </summary>
public class MasterResourceInfo : AbstractData, IMasterData
{
	private string _key = string.Empty;
	private int _ver;
	private uint _crc;
	private bool _isTerminal;

	public MasterResourceInfo(string key)
	{
		_key = key;
	}

	public string	key			{ get { return _key; } }
	public int		ver			{ get { return _ver; } }
	public uint		crc			{ get { return _crc; } }
	public bool		isTerminal	{ get { return _isTerminal; } }

	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		HeaderCSVObj.find(header, data, "ver", (string ver) => { _ver = int.Parse(ver); });
		HeaderCSVObj.find(header, data, "crc", (string crc) => { _crc = uint.Parse(crc); });
		HeaderCSVObj.find(header, data, "isTerminal", (string isTerminal) => { _isTerminal = (int.Parse(isTerminal) != 0); });
	}
}
