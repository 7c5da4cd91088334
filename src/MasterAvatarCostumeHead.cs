/*
 * Extends a head-costume master entry with per-hair placement overrides. For each CSV row,
 * deserializeMaster lets the base class parse the shared columns. It can then build one male and
 * one female Offset of position, rotation and scale, each keyed by the hair id in that row's
 * target column. getOffset looks the requested hair up in the table for the gender. When there is
 * no override, it returns the base class's gender-wide offset instead.
 */
using UnityEngine;               // Vector3
using System.Collections;        // Hashtable
using System.Collections.Generic;    // List
using Row = CSVObj.Row;

//#==========================================
//#==========================================
// MasterAvatarCostumeHead
//#==========================================
//#==========================================
public class MasterAvatarCostumeHead : AbstractMasterAvatarCostume {
	//#==========================================
	// Variables
	//#==========================================
	private Hashtable _uniqueOffsetsM = new Hashtable();	// Dictionary<uint, AbstractMasterAvatar.Offset
	/// <summary>
	/// Keys are boxed uint hair ids, so getOffset must be called with a uint for ContainsKey to
	/// find them.
	/// </summary>
	private Hashtable _uniqueOffsetsF = new Hashtable();	// Dictionary<uint, AbstractMasterAvatar.Offset



	//#==========================================
	// Constructor
	//#==========================================
	public MasterAvatarCostumeHead() {
	}



	//#==========================================
	// AbstractMaster implements
	//#==========================================
	//#/////////////////////////////////////////
	// ID指定の取得
	//#/////////////////////////////////////////
	public AbstractMasterAvatar.Offset getOffset(uint hairId, AbstractMasterAvatar.GENDER gender) {
		// Genders other than MALE and FEMALE skip both tables and go straight to the fallback.
		switch (gender) {
			case AbstractMasterAvatar.GENDER.MALE:
				if( _uniqueOffsetsM.ContainsKey(hairId) ) return _uniqueOffsetsM[hairId] as AbstractMasterAvatar.Offset;
				break;
			case AbstractMasterAvatar.GENDER.FEMALE:
				if( _uniqueOffsetsF.ContainsKey(hairId) ) return _uniqueOffsetsF[hairId] as AbstractMasterAvatar.Offset;
				break;
		}
		// Falls back to the gender-only overload of the base class, so hairs without an override
		// share the costume's default placement.
		return getOffset(gender);
	}



	//#/////////////////////////////////////////
	// マスターデータの取得
	//#/////////////////////////////////////////
	public override void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		base.deserializeMaster(header, data);
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		//#--------------------
		// かみGXテーブルを疑似再現したユニークパーツの取得
		//#--------------------
        HeaderCSVObj.find(header, data, "uomTargetId", delegate (string targetId) {
			// Defaults are zero position, zero rotation and unit scale, so a component whose
			// column gives no value stays neutral. For example, a row with only uomPosY 0.1 yields
			// pos (0, 0.1, 0), rot (0, 0, 0) and scl (1, 1, 1).
			float px = 0.0f; float py = 0.0f; float pz = 0.0f;
			float rx = 0.0f; float ry = 0.0f; float rz = 0.0f;
			float sx = 1.0f; float sy = 1.0f; float sz = 1.0f;
	        // Invariant culture keeps the period as the decimal separator whatever the device
	        // locale, so "0.5" parses as one half everywhere; a non-numeric cell makes float.Parse
	        // throw.
	        HeaderCSVObj.find(header, data, "uomPosX", delegate (string value) { px = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uomPosY", delegate (string value) { py = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uomPosZ", delegate (string value) { pz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uomRotX", delegate (string value) { rx = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uomRotY", delegate (string value) { ry = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uomRotZ", delegate (string value) { rz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uomSclX", delegate (string value) { sx = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uomSclY", delegate (string value) { sy = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uomSclZ", delegate (string value) { sz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
			// Hashtable.Add throws if the same hair id is added twice to this table.
			uint id = uint.Parse(targetId);
			AbstractMasterAvatar.Offset offset = new AbstractMasterAvatar.Offset() {
				pos = new Vector3(px, py, pz),
				rot = new Vector3(rx, ry, rz),
				scl = new Vector3(sx, sy, sz),
			};
			_uniqueOffsetsM.Add(id, offset);
		});
        // Mirrors the male block column for column with the uof prefix and fills the female table
        // instead.
        HeaderCSVObj.find(header, data, "uofTargetId", delegate (string targetId) {
			float px = 0.0f; float py = 0.0f; float pz = 0.0f;
			float rx = 0.0f; float ry = 0.0f; float rz = 0.0f;
			float sx = 1.0f; float sy = 1.0f; float sz = 1.0f;
	        HeaderCSVObj.find(header, data, "uofPosX", delegate (string value) { px = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uofPosY", delegate (string value) { py = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uofPosZ", delegate (string value) { pz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uofRotX", delegate (string value) { rx = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uofRotY", delegate (string value) { ry = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uofRotZ", delegate (string value) { rz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uofSclX", delegate (string value) { sx = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uofSclY", delegate (string value) { sy = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
	        HeaderCSVObj.find(header, data, "uofSclZ", delegate (string value) { sz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); });
			uint id = uint.Parse(targetId);
			AbstractMasterAvatar.Offset offset = new AbstractMasterAvatar.Offset() {
				pos = new Vector3(px, py, pz),
				rot = new Vector3(rx, ry, rz),
				scl = new Vector3(sx, sy, sz),
			};
			_uniqueOffsetsF.Add(id, offset);
		});
	}
}
