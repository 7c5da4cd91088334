/*
 * Holds up to three choices of each avatar part kind for one group: hair, eye, mouth and face
 * shapes plus hair, skin and eye colors. deserializeMaster reads columns named by kind and slot
 * number, such as hair0 or colorSkin2, into the matching array slot.
 */
using Row = CSVObj.Row;

//#==========================================
// アバターパーツ種別マスター要素
//#==========================================
public class MasterPartsGroup : AbstractData, IMasterData {
	//#==========================================
	// Constants
	//#==========================================
	public const int PARTS_COUNT_MAX = 3;



	//#==========================================
	// Variables
	//#==========================================
	private uint[] _hairIds         = new uint[PARTS_COUNT_MAX];
	private uint[] _eyeIds          = new uint[PARTS_COUNT_MAX];
	private uint[] _mouthIds        = new uint[PARTS_COUNT_MAX];
	private uint[] _faceIds         = new uint[PARTS_COUNT_MAX];
	private uint[] _colorHairIds    = new uint[PARTS_COUNT_MAX];
	private uint[] _colorSkinIds    = new uint[PARTS_COUNT_MAX];
	private uint[] _colorEyeIds     = new uint[PARTS_COUNT_MAX];

	/// <summary>
	/// The getters hand out the arrays themselves, so callers see the stored slots directly.
	/// </summary>
	public uint[] hairIds {	get { return _hairIds; } }
	public uint[] eyeIds {	get { return _eyeIds; } }
	public uint[] mouthIds {	get { return _mouthIds; } }
	public uint[] faceIds {	get { return _faceIds; } }
	public uint[] colorHairIds { get { return _colorHairIds; } }
	public uint[] colorSkinIds { get { return _colorSkinIds; } }
	public uint[] colorEyeIds {	get { return _colorEyeIds; } }





	//#==========================================
	// AbstractMaster implments
	//#==========================================
	//#/////////////////////////////////////////
	// マスター読み込み
	//#/////////////////////////////////////////
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// Columns are looked up in a fixed order for each slot, and a missing column ends that
		// slot early. If eye1 is absent, mouth1, face1 and the three color columns for slot 1 are
		// not read and stay 0, but slot 2 is still tried.
		for (int idx = 0; idx < PARTS_COUNT_MAX; idx++) {
			int hairIndex = header.findIndex("hair" + idx);
			if(hairIndex == -1) continue;
			// findIndex gives the column's position in the header, which indexes the row's values;
			// uint.Parse throws on an empty or non-numeric cell.
			_hairIds[idx] = uint.Parse(data.values[hairIndex]);

			int eyeIndex = header.findIndex("eye" + idx);
			if(eyeIndex == -1) continue;
			_eyeIds[idx] = uint.Parse(data.values[eyeIndex]);

			int mouthIndex = header.findIndex("mouth" + idx);
			if(mouthIndex == -1) continue;
			_mouthIds[idx] = uint.Parse(data.values[mouthIndex]);

			int faceIndex = header.findIndex("face" + idx);
			if(faceIndex == -1) continue;
			_faceIds[idx] = uint.Parse(data.values[faceIndex]);

			int colorHairIndex = header.findIndex("colorHair" + idx);
			if(colorHairIndex == -1) continue;
			_colorHairIds[idx] = uint.Parse(data.values[colorHairIndex]);

			int colorSkinIndex = header.findIndex("colorSkin" + idx);
			if(colorSkinIndex == -1) continue;
			_colorSkinIds[idx] = uint.Parse(data.values[colorSkinIndex]);

			int colorEyeIndex = header.findIndex("colorEye" + idx);
			if(colorEyeIndex == -1) continue;
			_colorEyeIds[idx] = uint.Parse(data.values[colorEyeIndex]);
		}
	}
}
