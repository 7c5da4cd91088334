/*
 * Holds one avatar master row read from CSV: an id, a name, and for each GENDER a resource path,
 * an icon path and a placement Offset. The constructor seeds one default Offset per GENDER value,
 * so getOffset works before deserializeMaster runs. deserializeMaster then overwrites fields
 * through callbacks that HeaderCSVObj.find invokes with column values. MasterAvatarAccessory
 * overrides attachObjName and extends deserializeMaster, calling this version first.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbstractMasterAvatar : AbstractData, IMasterData
{
	/// <summary>
	/// Position, rotation and scale triple; a fresh Offset is zero position, zero rotation and unit
	/// scale, which is the identity placement.
	/// </summary>
	public class Offset {

		private Vector3	_pos = Vector3.zero;
		private Vector3	_rot = Vector3.zero;
		private Vector3	_scl = Vector3.one;

		public Vector3					pos
		{
			set { _pos = value; }
			get { return _pos; }
		}
		public Vector3					rot
		{
			set { _rot = value; }
			get { return _rot; }
		}
		public Vector3					scl
		{
			set { _scl = value; }
			get { return _scl; }
		}
	}

	public enum GENDER {
		MALE,
		FEMALE
	}

	public const int INVALID_ID = 0;

	private uint								_id = 0;
	private string							_name = string.Empty;
	private string							_resPathM = string.Empty;
	private string							_resPathF = string.Empty;
	private string							_iconPathM = string.Empty;
	private string							_iconPathF = string.Empty;
	/// <summary>
	/// One entry per GENDER, filled by the constructor; deserializeMaster replaces whole entries
	/// rather than changing the existing ones.
	/// </summary>
	private Dictionary<GENDER, Offset>		_offsets = new Dictionary<GENDER, Offset>();

	public AbstractMasterAvatar()
	{
		// Iterating Enum.GetValues keeps the dictionary in step with GENDER, so a new gender
		// member gets its default offset without changes here.
		foreach(var gender in System.Enum.GetValues(typeof(GENDER))) {
			_offsets.Add((GENDER)gender, new Offset());
		}
	}

	/// <summary>
	/// Name of the object the avatar part attaches to; MasterAvatarAccessory overrides it with its
	/// attachTarget column.
	/// </summary>
	public virtual string					attachObjName			{ get { return "Head"; } }
	public uint								id						{ get { return _id; } }
	public string							name					{ get { return _name; } }
	public string							getResPath(GENDER gender)
											{
												switch(gender) {
												case GENDER.MALE:    return _resPathM;
												case GENDER.FEMALE:  return _resPathF;
												}
												// Reached only for a GENDER value outside the two
												// named members, such as (GENDER)2.
												return string.Empty;
											}
	public Offset							getOffset(GENDER gender)
											{
												// The indexer throws KeyNotFoundException for a
												// GENDER value with no entry, such as an integer
												// cast outside the enum.
												return _offsets[gender];
											}
	public string							getIconPath(GENDER gender)
											{
												switch(gender) {
												case GENDER.MALE:    return _iconPathM;
												case GENDER.FEMALE:  return _iconPathF;
												}
												return string.Empty;
											}

	public virtual void   deserializeMaster(CSVObj.Row header, CSVObj.Row data)
											{
												Sys.assert(null != header, "header is null.");
												Sys.assert(null != data, "data is null.");

												// uint.Parse throws on an empty or non-numeric id
												// cell, while the string columns below are copied as
												// they are.
												HeaderCSVObj.find(header, data, "id", 				(string id)		=> { _id = uint.Parse(id); });
												HeaderCSVObj.find(header, data, "name", 			(string name)	=> { _name = name; });
												HeaderCSVObj.find(header, data, "resPathM",			(string path)	=> { _resPathM = path; });
												HeaderCSVObj.find(header, data, "resPathF",			(string path)	=> { _resPathF = path; });
												HeaderCSVObj.find(header, data, "iconPathM",		(string path)	=> { _iconPathM = path; });
												HeaderCSVObj.find(header, data, "iconPathF",		(string path)	=> { _iconPathF = path; });
												{
													float px = 0.0f;
													float py = 0.0f;
													float pz = 0.0f;
													float rx = 0.0f;
													float ry = 0.0f;
													float rz = 0.0f;
													// exist turns true if any one of the six columns is
													// found, and missing components then stay 0.
													// Example: only domPosY = 1.5 gives pos (0, 1.5, 0)
													// and rot (0, 0, 0).
													bool exist = false;

													// InvariantCulture makes "1.5" parse the same way on
													// devices whose locale uses a comma as the decimal
													// separator.
													HeaderCSVObj.find(header, data, "domPosX",		(string value)	=> { px = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "domPosY",		(string value)	=> { py = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "domPosZ",		(string value)	=> { pz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "domRotX",		(string value)	=> { rx = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "domRotY",		(string value)	=> { ry = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "domRotZ",		(string value)	=> { rz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });

													if ( exist ) {
														// Only pos and rot are set, so scl keeps its default
														// of Vector3.one.
														_offsets[GENDER.MALE] = new Offset() {
															pos = new Vector3(px, py, pz),
															rot = new Vector3(rx, ry, rz)
														};
													}

													// Reset before the female columns so the female
													// offset never inherits male values and exist
													// reflects only the dof columns.
													px = py = pz = rx = ry = rz = 0.0f;
													exist = false;
													HeaderCSVObj.find(header, data, "dofPosX",	(string value)	=> { px = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "dofPosY",	(string value)	=> { py = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "dofPosZ",	(string value)	=> { pz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "dofRotX",	(string value)	=> { rx = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "dofRotY",	(string value)	=> { ry = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });
													HeaderCSVObj.find(header, data, "dofRotZ",	(string value)	=> { rz = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); exist = true; });

													// With no dof column the female entry keeps its
													// previous Offset, which is the constructor default
													// on a fresh instance.
													if ( exist ) {
														_offsets[GENDER.FEMALE] = new Offset() {
															pos = new Vector3(px, py, pz),
															rot = new Vector3(rx, ry, rz)
														};
													}
												}
											}
}
