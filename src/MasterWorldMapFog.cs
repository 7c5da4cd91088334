/*
 * Holds one fog patch of the world map: an id from the constructor, plus a rotation, an image, a
 * position and a scale read from a CSV row. Position and scale use the same text format, two
 * floats joined by '$' and parsed with the invariant culture.
 */
using UnityEngine;

/**
 * ワールドマップの霧のマスターデータ
 */
public class MasterWorldMapFog : AbstractData, IMasterData
{
	/********
	 * 不正値
	 */
	public const uint INVALID_FOG_ID = 0;

	/********
 	 * 霧ID
	 */
	private uint _fogId = 0;
	public uint fogId
	{
		get { return _fogId; }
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
	 * 回転
	 */
	private float _rot = 0;
	public float rot
	{
		get { return _rot; }
	}

	/***
	 * 大きさ
	 */
	private Vector2 _scale = Vector2.zero;
	public Vector2 scale
	{
		get { return _scale; }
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
	public MasterWorldMapFog(uint fogId)
	{
		_fogId = fogId;
	}

	/***************************************************************************************************************
	 * デシリアライズ
	 ***************************************************************************************************************/
	public void deserializeMaster(CSVObj.Row header,CSVObj.Row data)
	{
		// The rotation is stored as parsed, and float.Parse uses the invariant culture's decimal
		// separator, a dot.
		HeaderCSVObj.find(header, data, "rot", (rot)=>{
			_rot = float.Parse(rot, System.Globalization.CultureInfo.InvariantCulture);
		});
		HeaderCSVObj.find(header, data, "image", (image)=>{
			_image = image;
		});
		HeaderCSVObj.find(header, data, "pos", (pos)=>{
			// For example, "3$7.5" gives (3, 7.5); three or more parts also pass the assert, and
			// the extra parts are ignored.
			string[] strArray = pos.Split(new char[]{'$'});
			Sys.assert(strArray.Length >= 2, "pos is invalid. " + pos);

			_pos = new Vector2(float.Parse(strArray[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(strArray[1], System.Globalization.CultureInfo.InvariantCulture));
		});
		HeaderCSVObj.find(header, data, "scale", (scale)=>{
			string[] strArray = scale.Split(new char[]{'$'});
			// Same format as pos, so "2$1" gives (2, 1). Until a scale is read, the field holds
			// Vector2.zero rather than (1, 1).
			Sys.assert(strArray.Length >= 2, "pos is invalid. " + scale);

			_scale = new Vector2(float.Parse(strArray[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(strArray[1], System.Globalization.CultureInfo.InvariantCulture));
		});
	}
}
