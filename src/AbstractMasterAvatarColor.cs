/// <summary>
/// Master row for one avatar color entry, shared by the eye, hair and skin color subclasses.
/// deserializeMaster looks up each column's index in the header row and copies the value at that
/// index from the data row. A field stays at its default when findIndex returns -1, and an empty id
/// cell makes uint.Parse throw. getIconPath picks the male or female icon path and returns an empty
/// string for any other GENDER value.
/// </summary>
public class AbstractMasterAvatarColor : AbstractData, IMasterData
{
	public const uint INVALID_ID = 0;

	private uint		_id;
	private string		_name = string.Empty;
	private string		_iconPathM = string.Empty;
	private string		_iconPathF = string.Empty;

	public uint			id					{ get { return _id; } }
	public string		name				{ get { return _name; } }
	public string		getIconPath(AbstractMasterAvatar.GENDER gender)
						{
							switch(gender) {
							case AbstractMasterAvatar.GENDER.MALE:    return _iconPathM;
							case AbstractMasterAvatar.GENDER.FEMALE:  return _iconPathF;
							}
							return string.Empty;
						}

	public void deserializeMaster(
		CSVObj.Row header,
		CSVObj.Row data)
	{
		Sys.assert(null != header, "header is null.");
		Sys.assert(null != data, "data is null.");

		///ID
		int idx = header.findIndex("id");
		if ( -1 != idx ) {
			_id = uint.Parse(data.values[idx]);
		}
		///name
		idx = header.findIndex("name");
		if ( -1 != idx ) {
			_name = data.values[idx];
		}
		///iconPathM
		idx = header.findIndex("iconPathM");
		if ( -1 != idx ) {
			_iconPathM = data.values[idx];
		}
		///iconPathF
		idx = header.findIndex("iconPathF");
		if ( -1 != idx ) {
			_iconPathF = data.values[idx];
		}
	}
}
