/*
 * Holds one row of tutorial player master data read from CSV: deserializeMaster fills the id,
 * floor id, name and ten raw value strings by header column name, and getUintValue later turns one
 * stored string into a number.
 */
using UnityEngine;

/** マスターデータ：チュートリアル用の特別なプレイヤー （自動生成されたファイルです）*/
public class MasterTutorialRealPlayer : AbstractData, IMasterData
{
		/// <summary>
		/// Fixes both the size of the values array and the columns read, value0 through value9.
		/// </summary>
		const int VALUES_COUNT = 10;
    private uint _playerId;
		public uint playerId { get { return _playerId; } } // プレイヤーID

    private uint _floorId;
		public uint floorId { get { return _floorId; } } // フロアカテゴリID

    private string _name;
		public string name { get { return _name; } } // 名前

    private string[] _values = new string[VALUES_COUNT];
		public string[] values { get { return _values; } } // パラメータ

    public virtual void deserializeMaster (CSVObj.Row header, CSVObj.Row data)
    {
        Sys.assert (header != null, "header is null.");
        Sys.assert (data != null, "data is null.");

        HeaderCSVObj.find (header, data, "playerId", (v) => {
            _playerId = DataParser.parseToUint ("playerId", v);
        });
        HeaderCSVObj.find (header, data, "floorId", (v) => {
            _floorId = DataParser.parseToUint ("floorId", v);
        });
        HeaderCSVObj.find (header, data, "name", (name) => {
            _name = name;
        });
				for(int i = 0; i < VALUES_COUNT; i++){
	        HeaderCSVObj.find (header, data, "value" + (i), (value) => {
						_values[i] = value;
	        });
				}
    }

		/** 指定Indexで値を取得 */
		public uint getUintValue(int index){
			// Zero comes back for an out-of-range index, a null or empty slot, or text
			// uint.TryParse rejects, e.g. "12" gives 12 while "-1" or "abc" gives 0.
			uint value = 0;
			// 値が不正
			if(index < 0 || _values.Length <= index || string.IsNullOrEmpty(_values[index])){
				return value;
			}
			// 値を取得
			if(!uint.TryParse(_values[index], out value)){
				return value;
			}
			return value;
		}
}
