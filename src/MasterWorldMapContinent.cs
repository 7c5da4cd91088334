/*
 * Holds one continent of the world map: its id from the constructor, plus an image name and a 2D
 * position read from a CSV row.
 */
using UnityEngine;

/**
 * ワールドマップの大陸のマスターデータ
 */
public class MasterWorldMapContinent : AbstractData, IMasterData
{
	/********
	 * 不正値
	 */
	public const uint INVALID_CONTINENT_ID = 0;

	/***
	 * 大陸ID
	 */
	private uint _contitnentId = 0;
	public uint contitnentId
	{
		get { return _contitnentId; }
	}

	/***
	 * 座標
	 */
	private Vector2 _pos = Vector2.zero;
	public Vector2 pos
	{
		get { return _pos; }
	}

	/***
	 * 画像
	 */
	private string _image = string.Empty;
	public string image
	{
		get { return _image; }
	}

	/**
	 * コンストラクタ
	 */
	public MasterWorldMapContinent(uint continentId)
	{
		_contitnentId = continentId;
	}

	/***************************************************************************************************************
	 * デシリアライズ
	 ***************************************************************************************************************/
	public void deserializeMaster(CSVObj.Row header,CSVObj.Row data)
	{
		// The id is not among the columns read here, so it keeps the value the constructor set.
		HeaderCSVObj.find(header, data, "image", (image)=>{
			_image = image;
		});
		HeaderCSVObj.find(header, data, "pos", (pos)=>{
			// pos holds two floats joined by '$', so "120.5$-40" gives (120.5, -40). Any parts
			// after the second are ignored, and the invariant culture makes the dot the decimal
			// separator.
			string[] strArray = pos.Split(new char[]{'$'});
			Sys.assert(strArray.Length >= 2, "pos is invalid. " + pos);

			_pos = new Vector2(float.Parse(strArray[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(strArray[1], System.Globalization.CultureInfo.InvariantCulture));
		});
	}
}
