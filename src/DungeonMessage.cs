/*
 * Fills a dungeon message's inherited fields from one server record, one key per field; a field
 * whose callback does not run keeps its prior value.
 */
using System.Collections.Generic;

/// <summary>
/// ダンジョンメッセージ
/// </summary>
public class DungeonMessage : AbstractDungeonMessage, IServerSaveData
{
	public DungeonMessage()
	{
	}

	public void deserializeServerSave( Dictionary<string, object> data )
	{
		DataParser.parse<uint>( data, "messageId", delegate( uint v ){
			_messageId = v;
		} );

		DataParser.parse<int>( data, "type", delegate( int v ){
			_type = ( TYPE )v;
		} );

		// Any positive value sets the flag; zero or a negative value clears it.
		DataParser.parse<int>( data, "firstDispFlg", delegate( int v ){
			_firstDispFlg = ( v > 0 );
		} );

		DataParser.parse<uint>( data, "pageNo", delegate( uint v ){
			_pageNo = v;
		} );

		DataParser.parse<string>( data, "name", delegate( string v ){
			_name = v;
		} );

		DataParser.parse<string>( data, "faceImageName", delegate( string v ){
			_faceImageName = v;
		} );

		DataParser.parse<string>( data, "title", delegate( string v ){
			_title = v;
		} );

		DataParser.parse<string>( data, "content", delegate( string v ){
			_content = v;
		} );
		
		DataParser.parse<string>( data, "messageText", delegate( string v ){
			// Turns each two-character backslash-n sequence into a real line break, so text
			// carrying that escape displays on separate lines.
			_message = v.Replace( "\\n", "\n" );
		} );
		
		DataParser.parse<string>( data, "voice", delegate( string v ){
			_voice = v;
		} );
	}
}
