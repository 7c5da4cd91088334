/// <summary>
/// ダンジョンのメッセージのマスターデータ.
/// </summary>
public class MasterDungeonMessage : AbstractDungeonMessage, IMasterData
{
	//=========================================================================
	/// <summary>
	/// 初期化します.
	/// </summary>
	public MasterDungeonMessage()
	{
	}

	//=========================================================================
	/// <summary>
	/// マスターデータのヘッダーと記録から、マスターデータを読み込みます.
	/// </summary>
	/// <param name="header">ヘッダー.</param>
	/// <param name="data">記録.</param>
	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data )
	{
		// Each column is looked up by name through the header row and parsed into a field
		// inherited from AbstractDungeonMessage.
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );

		// MasterDungeon groups messages that share this id and, for those that are not first-clear
		// messages, returns a whole group at random.
		HeaderCSVObj.find( header, data, "messageId", 
			(( string value ) => { this._messageId = uint.Parse( value ); } ));
		
		// The integer is cast straight to TYPE.
		HeaderCSVObj.find( header, data, "type", 
			(( string value ) => { this._type = (TYPE)int.Parse( value ); } ));
		
		// Any positive integer means true: "1" or "2" gives true, while "0" or "-1" gives false.
		// True routes the message to MasterDungeon's first-clear list.
		HeaderCSVObj.find( header, data, "firstDispFlg", 
			(( string value ) => { this._firstDispFlg = 0 < int.Parse( value ); } ));
		
		// Parsed as unsigned, so a negative page number fails uint.Parse.
		HeaderCSVObj.find( header, data, "pageNo", 
			(( string value ) => { this._pageNo = uint.Parse( value ); } ));
		
		HeaderCSVObj.find( header, data, "name", 
			(( string value ) => { this._name = value; } ));
		
		HeaderCSVObj.find( header, data, "faceImageName", 
			(( string value ) => { this._faceImageName = value; } ));
		
		HeaderCSVObj.find( header, data, "title", 
			(( string value ) => { this._title = value; } ));

		HeaderCSVObj.find( header, data, "content", 
			(( string value ) => { this._content = value; } ));
		
		// The messageText column fills _message.
		HeaderCSVObj.find( header, data, "messageText", 
			(( string value ) => { this._message = value; } ));
		
		HeaderCSVObj.find( header, data, "voice", 
			(( string value ) => { this._voice = value; } ));
	}
}
