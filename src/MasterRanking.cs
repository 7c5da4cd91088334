/*
 * Describes one ranking from a master CSV row: two ids, name, description, three icon names, a
 * medal name, how points combine, and a list of point-up condition texts. The constructor fixes a
 * non-zero id. deserializeMaster then sets each field from its named column and splits the descs
 * column into the condition list. isUpdateMaxPoint exposes the point type as a single flag.
 */
using System;

//ランキングマスター
public class MasterRanking : AbstractData, IMasterData
{
	//--------------------------------------------------------------------------------
	//enum
	//--------------------------------------------------------------------------------
	public enum POINT_TYPE
	{
		ADD , //加算
		UPDATE , //更新
	}

	//--------------------------------------------------------------------------------
	//定数
	//--------------------------------------------------------------------------------
	public const uint INVALID_RANKING_ID = 0;

	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private uint _rankingId;
	private uint _dispId;
	private string _name;
	private string _desc;
	private POINT_TYPE _pointType;
	private string _iconNameS = string.Empty;
	private string _iconNameM = string.Empty;
	private string _iconNameL = string.Empty;
	/// <summary>
	/// Null until deserializeMaster runs; afterwards it is always an array, since Split never
	/// returns null.
	/// </summary>
	private string[] _pointUpConditoinDescs;
	private string _mastermedalName = string.Empty;
	public uint rankingId { get { return this._rankingId ; } }
	public uint dispId { get { return this._dispId ; } }
	public string name { get { return this._name ; } }
	public string desc { get { return this._desc ; } }
	public string iconNameS { get { return this._iconNameS ; } }
	public string iconNameM { get { return this._iconNameM ; } }
	public string iconNameL { get { return this._iconNameL ; } }
	public string mastermedalName { get { return this._mastermedalName ; } }
	public string[] pointUpConditions { get { return this._pointUpConditoinDescs; } }
	/// <summary>
	/// True only for UPDATE; ADD, the enum's zero value, gives false.
	/// </summary>
	public bool isUpdateMaxPoint { get { return this._pointType == POINT_TYPE.UPDATE; } }


	public MasterRanking( uint rankingId )
	{
		Sys.assert( rankingId != INVALID_RANKING_ID , "ranking id is invalid." );
		this._rankingId = rankingId;
	}

	//--------------------------------------------------------------------------------
	//マスタデータ取得
	//--------------------------------------------------------------------------------
	public void deserializeMaster( CSVObj.Row header , CSVObj.Row data )
	{
		HeaderCSVObj.find( header , data , "rankingId" ,
			delegate(string str)
			{ this._rankingId = uint.Parse( str ); }
		);
		HeaderCSVObj.find( header , data , "dispId" ,
			delegate(string str)
			{ this._dispId = uint.Parse( str ); }
		);
		HeaderCSVObj.find( header , data , "name" ,
			delegate(string str)
			{ this._name = str; }
		);
		HeaderCSVObj.find( header , data , "desc" ,
			delegate(string str)
			{ this._desc = str; }
		);
		HeaderCSVObj.find( header , data , "iconNameS" ,
			delegate(string str)
			{ this._iconNameS = str; }
		);
		HeaderCSVObj.find( header , data , "iconNameM" ,
			delegate(string str)
			{ this._iconNameM = str; }
		);
		HeaderCSVObj.find( header , data , "iconNameL" ,
			delegate(string str)
			{ this._iconNameL = str; }
		);
		HeaderCSVObj.find( header , data , "mastermedalName" ,
			delegate(string str)
			{ this._mastermedalName = str; }
		);
		// int.TryParse leaves val at 0 when the text is not an integer, so if execution continues
		// past the assert the type falls back to ADD. A parsed integer other than 0 or 1 is cast
		// unchecked.
		HeaderCSVObj.find( header , data , "pointType" ,
			delegate(string str)
			{
				int val = 0;
				bool res = int.TryParse( str , out val );
				Sys.assert(res,"unknown pointType. " + str);
				this._pointType = (POINT_TYPE)val;
			}
		);
		// The callback writes to this local and Split reads it after find returns, so the column
		// reaches the array only if find runs the callback before returning.
		string descStr = string.Empty;
		HeaderCSVObj.find( header , data , "descs" ,
			delegate(string v)
			{ descStr = v; }
		);
		// Conditions are separated by '$', so "A$B$C" becomes three entries and two adjacent
		// separators produce an empty entry.
		this._pointUpConditoinDescs = descStr.Split(new char[] { '$' });
	}
}
