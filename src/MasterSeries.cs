/*
 * One series row of the master data: ID, name, description and a reward given by type, ID and
 * count, all filled by deserializeMaster from a header-indexed CSV row. Numeric columns go through
 * int.Parse or uint.Parse, which throw on empty or non-numeric cells.
 */
using UnityEngine;

/**
 * シリーズのマスター. 
 */
public class MasterSeries : AbstractData, IMasterData {
	public const uint INVALID_SERIES_ID = 0;

	private uint _seriesId;
	private string _name;
	private string _desc;
	private uint _rewardId;
	private uint _rewardNum;
	/// <summary>
	/// CARD is only the initial value, and a parsed rewardType column replaces it.
	/// </summary>
	private Gift.TYPE _rewardType = Gift.TYPE.CARD;	// 未使用だが定義しておく.

	public MasterSeries( uint seriesId ) {
		Sys.assert( seriesId != INVALID_SERIES_ID, "item id is invalid." );
		_seriesId = seriesId;
	}

	//---------------------------------------------------
	// public get.
	//---------------------------------------------------
	public uint seriesId {
		get { return _seriesId; }
	}
	public string name {
		get { return _name; }
	}
	public string desc {
		get { return _desc; }
	}
	public Gift.TYPE rewardType {
		get { return _rewardType; }
	}
	public uint rewardId {
		get { return _rewardId; }
	}
	public uint rewardNum {
		get { return _rewardNum; }
	}

	//---------------------------------------------------
	// abstract IMasterData.
	//---------------------------------------------------
	public void deserializeMaster( CSVObj.Row header, CSVObj.Row data ) {
		Sys.assert( header != null, "header is null." );
		Sys.assert( data != null, "data is null." );

		HeaderCSVObj.find( header, data, "seriesId", (string value)=>{
			// The seriesId column replaces the ID passed to the constructor.
			_seriesId = uint.Parse( value );
		});
		HeaderCSVObj.find( header, data, "name", (string value)=>{
			_name = value;
		});
		HeaderCSVObj.find( header, data, "desc", (string value)=>{
			_desc = value;
		});
		HeaderCSVObj.find( header, data, "rewardType", (string value)=>{
			// The integer is cast to Gift.TYPE without a range check.
			_rewardType = (Gift.TYPE)int.Parse( value );
		});
		HeaderCSVObj.find( header, data, "rewardId", (string value)=>{
			// uint.Parse rejects negatives, so a reward ID of -1 throws OverflowException.
			_rewardId = uint.Parse( value );
		});
		HeaderCSVObj.find( header, data, "rewardNum", (string value)=>{
			_rewardNum = uint.Parse( value );
		});
	}
}
