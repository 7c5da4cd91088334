/*
 * Describes one class entry of the master data: identity numbers, role, costume and accessory ids,
 * card ids, and the names of images, icons, motions and cameras used to show it. deserializeMaster
 * fills these fields from one CSV row through header-matched columns. A static table, built once,
 * maps each of the seven grades to its icon and ranking data. A second static table maps the two
 * genders to folder words, which the path helpers join with the costume type to form resource
 * sub-paths and pack suffixes.
 */
using System.Collections.Generic;    // List
using System.Collections;        // Hashtable
using Row = CSVObj.Row;




//#==========================================
// マスタークラス
//#==========================================
public class MasterClass : AbstractData, IMasterData {
	//#==========================================
	// ENUM
	//#==========================================
	public enum GRADE {
		/// <summary>
		/// Grades run consecutively from 1 to 7, matching the number read from the grade column,
		/// and GRADE_PARAMS holds an entry for each of them.
		/// </summary>
		GRADE_1 = 1,
		GRADE_2,
		GRADE_3,
		GRADE_4,
		GRADE_5,
		GRADE_6,
		GRADE_7,
	}

	/// <summary>
	/// Presentation data for one grade: the icon prefab and image names plus the ranking grade and
	/// its locale label.
	/// </summary>
	public struct GradeParam {
		public string prefabName;
		public string imageName;
		public LocaleDef.RANKING rankNameDef;
		public RankingGrade rankGrade;
	}

	public enum ROLE_TYPE {
		ATTACK = 0,
		SUPPORT,
		// Names the callers use: values of their own.
		CENTER = 2,
	}

	public const uint INVALID_TYPE = 0;	// typeIdは0にならない想定
	public const uint INVALID_GRADE = 0;	// クラスランク確定までのデフォルト(ゲストならそのままIDが返る)
	public const uint INVALID_PATTERN = 0;	// 絶対にIDが0にならない想定
	public const uint RANKERS_PATTERN = 1;	// ランカーズクラスの絶対にIDが0にならない想定

	/// <summary>
	/// Both tables are filled once by the static constructor and only read afterwards; their keys
	/// are the enum values themselves.
	/// </summary>
	private static readonly Hashtable GRADE_PARAMS = new Hashtable();
	private static readonly Hashtable GENDER_STRS  = new Hashtable();
	static MasterClass() {
		GRADE_PARAMS.Add(GRADE.GRADE_1, new GradeParam() { prefabName = "IconGrade1", imageName = "ClassGrade_01_01", rankGrade = RankingGrade.GRADE_1, rankNameDef = LocaleDef.RANKING.FORCE1,  });
		GRADE_PARAMS.Add(GRADE.GRADE_2, new GradeParam() { prefabName = "IconGrade2", imageName = "ClassGrade_02_01", rankGrade = RankingGrade.GRADE_2, rankNameDef = LocaleDef.RANKING.FORCE2,  });
		GRADE_PARAMS.Add(GRADE.GRADE_3, new GradeParam() { prefabName = "IconGrade3", imageName = "ClassGrade_03_01", rankGrade = RankingGrade.GRADE_3, rankNameDef = LocaleDef.RANKING.FORCE3,  });
		GRADE_PARAMS.Add(GRADE.GRADE_4, new GradeParam() { prefabName = "IconGrade4", imageName = "ClassGrade_04_01", rankGrade = RankingGrade.GRADE_4, rankNameDef = LocaleDef.RANKING.FORCE4,  });
		GRADE_PARAMS.Add(GRADE.GRADE_5, new GradeParam() { prefabName = "IconGrade5", imageName = "ClassGrade_05_01", rankGrade = RankingGrade.GRADE_5, rankNameDef = LocaleDef.RANKING.FORCE5,  });
		GRADE_PARAMS.Add(GRADE.GRADE_6, new GradeParam() { prefabName = "IconGrade6", imageName = "ClassGrade_06_01", rankGrade = RankingGrade.GRADE_6, rankNameDef = LocaleDef.RANKING.FORCE6,  });
		GRADE_PARAMS.Add(GRADE.GRADE_7, new GradeParam() { prefabName = "IconGrade7", imageName = "ClassGrade_07_01", rankGrade = RankingGrade.GRADE_7, rankNameDef = LocaleDef.RANKING.FORCE7,  });

		// Only these two genders have folder words, so the instance path helpers accept only MALE
		// and FEMALE.
		GENDER_STRS.Add(AbstractMasterAvatar.GENDER.MALE,   "Male");
		GENDER_STRS.Add(AbstractMasterAvatar.GENDER.FEMALE, "Female");
	}





	//#==========================================
	// コストューム種別がキャラごとに違うことがあるので
	// 暫定で対応するメソッド
	//#==========================================
	public static MasterClass.GradeParam getGradeParam(MasterClass.GRADE grade) {
		// Besides the assert, a grade missing from the table makes the Hashtable indexer return
		// null, and unboxing null into GradeParam throws.
		Sys.assert(GRADE_PARAMS.ContainsKey(grade), "master class unkonwn grade in grade params. grade : " + grade);
		return (MasterClass.GradeParam)GRADE_PARAMS[grade];
	}

	public static string getSubPath(string classGrade, string gender) {
		// Example: costume type "Robe" with "Male" gives "Robe/Male/"; the trailing slash lets
		// getFbxPath append directly.
		return classGrade + "/" + gender + "/";
	}

	public static string getPackPostfix(string classGrade, string gender) {
		// Uses underscores where getSubPath uses slashes: "Robe" and "Male" give "Robe_Male".
		return classGrade + "_" + gender;
	}

	public static string getFbxPath(string subPath, string resPath) {
		// Expects subPath to end in a slash, as getSubPath's result does: "Robe/Male/" with "body"
		// gives "Robe/Male/Fbx/body".
		return subPath + "Fbx" + "/" + resPath;
	}





	//#==========================================
	// Variables
	//#==========================================
	private uint        _type = INVALID_TYPE;		// クラスタイプID
	/// <summary>
	/// Starts at GRADE_1 so an entry whose row sets no grade still maps to a GRADE_PARAMS entry.
	/// </summary>
	private MasterClass.GRADE _grade = MasterClass.GRADE.GRADE_1;	// 等級
	private uint        _pattern = INVALID_PATTERN;	// パターンID
	private uint        _dispId = INVALID_PATTERN;	// 表示ID(クラスランクで変わる表示用パターンID
	private string      _name = string.Empty;		// クラス名
	/// <summary>
	/// Stays ATTACK, the enum's zero value, until the roleType column sets it.
	/// </summary>
	private ROLE_TYPE   _roleType;	// Character.ROLE_IDと対応する想定
	/// <summary>
	/// Joined into resource paths by getSubPath and getPackPostfix; it may contain slashes, which
	/// getPackPostfix turns into underscores.
	/// </summary>
	private string      _costumeType = string.Empty;// 未定義
	private uint        _costumeBodyId;
	private uint        _costumeHeadId;
	private uint[]      _acceIds;
	private uint        _battleCardId;
	private uint        _coopCardId;
	private int         _attackPower;
	private int         _exchangeRate;
	private string      _cosNameM= string.Empty;		// コスチュームの名称(英語)(仮で名称を出す時しか使わないつもり
	private string      _cosNameF= string.Empty;
	private string      _imagePathM = string.Empty;
	private string      _imagePathF = string.Empty;
	private string      _iconPathM = string.Empty;
	private string      _iconPathF = string.Empty;
	private string      _iconPathEmblem = string.Empty;
	private string      _motionPostfix = string.Empty;
	private string      _formationAppearMotion = string.Empty;
	private string      _formationHighAppearMotion = string.Empty;
	private string      _formationHighAppearCamera = string.Empty;
	private string      _formationActionMotion = string.Empty;
	private string      _formationSoloAppearMotion = string.Empty;
	private string      _formationSoloAppearCamera = string.Empty;
	private string      _formationSoloApplyMotion = string.Empty;
	private string      _formationRightAttack = string.Empty;
	private string      _formationLeftAttack = string.Empty;

	public uint        type {				get { return _type; } }
	public MasterClass.GRADE grade {				get { return _grade; } }
	public uint        pattern {			get { return _pattern; } }
	public uint        dispId {				get { return _dispId; } }
	public string      name {				get { return _name; } }
	public ROLE_TYPE   roleType {			get { return _roleType; } }
	public uint        costumeBodyId {		get { return _costumeBodyId; } }
	public uint        costumeHeadId {		get { return _costumeHeadId; } }
	/// <summary>
	/// Hands out the stored array itself, which stays null until an acceId column is read.
	/// </summary>
	public uint[]      acceIds {			get { return _acceIds; } }
	public uint        battleCardId {		get { return _battleCardId; } }
	public uint        coopCardId {			get { return _coopCardId; } }
	public int         attackPower {		get { return _attackPower; } }
	public int         exchangeRate {		get { return _exchangeRate; } }
	public string      iconPathEmblem {		get { return _iconPathEmblem; } }
	public string      motionPostfix {		get { return _motionPostfix; } }
	public string      formationAppearMotion {get{ return _formationAppearMotion; } }
	public string      formationHighAppearMotion {	get{ return _formationHighAppearMotion; } }
	public string      formationHighAppearCamera {	get{ return _formationHighAppearCamera; } }
	public string      formationActionMotion {	get{ return _formationActionMotion; } }
	public string      formationSoloAppearMotion {	get{ return _formationSoloAppearMotion; } }
	public string      formationSoloApplyMotion {	get{ return _formationSoloApplyMotion; } }
	public string      formationSoloAppearCamera {	get{ return _formationSoloAppearCamera; } }
	public string      formationRightAttack {get{ return _formationRightAttack; } }
	public string      formationLeftAttack {			get{ return _formationLeftAttack; } }
	/// <summary>
	/// True only when at least one accessory id was read and the first is nonzero; an acceId value
	/// of "0" counts as no accessory, and later ids are not checked.
	/// </summary>
	public bool        isExistsAcce {		get { return _acceIds != null && _acceIds.Length > 0 && _acceIds[0] != 0; } }





	//#==========================================
	// Methods
	//#==========================================
	//#/////////////////////////////////////////
	// 文字列の取得
	//#/////////////////////////////////////////
	public string getCosName(AbstractMasterAvatar.GENDER gender) {
		// Genders other than MALE and FEMALE get an empty string rather than an error;
		// getImagePath and getIconPath behave the same way.
		switch (gender) {
			case AbstractMasterAvatar.GENDER.MALE:		return _cosNameM;
			case AbstractMasterAvatar.GENDER.FEMALE:	return _cosNameF;
		}
		return string.Empty;
	}

	//#/////////////////////////////////////////
	// 文字列の取得
	//#/////////////////////////////////////////
	public string getImagePath(AbstractMasterAvatar.GENDER gender) {
		switch (gender) {
			case AbstractMasterAvatar.GENDER.MALE:		return _imagePathM;
			case AbstractMasterAvatar.GENDER.FEMALE:	return _imagePathF;
		}
		return string.Empty;
	}

	public string getIconPath(AbstractMasterAvatar.GENDER gender) {
		switch (gender) {
			case AbstractMasterAvatar.GENDER.MALE:		return _iconPathM;
			case AbstractMasterAvatar.GENDER.FEMALE:	return _iconPathF;
		}
		return string.Empty;
	}

	public string getSubPath(AbstractMasterAvatar.GENDER gender) {
		Sys.assert(GENDER_STRS.ContainsKey(gender), "MasterClass.getSubPath gender is not implement in GENDER_STRS. arg : " + gender);
		return getSubPath(_costumeType, GENDER_STRS[gender] as string);
	}

	public string getPackPostfix(AbstractMasterAvatar.GENDER gender) {
		Sys.assert(GENDER_STRS.ContainsKey(gender), "MasterClass.getPackPostfix gender is not implement in GENDER_STRS. arg : " + gender);
		// Slashes in the costume type become underscores so the suffix is one name: "Robe/Set2"
		// with FEMALE gives "Robe_Set2_Female", while getSubPath gives "Robe/Set2/Female/".
		return getPackPostfix(_costumeType.Replace("/", "_"), GENDER_STRS[gender] as string);
	}



	//#==========================================
	// AbstractMaster implements
	//#==========================================
	//#/////////////////////////////////////////
	// マスターデータの取得
	//#/////////////////////////////////////////
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
        // Uses uint.Parse, so a non-numeric cell throws; the same holds for grade, pattern,
        // dispId, roleType and the costume ids below.
        HeaderCSVObj.find(header, data, "typeId", delegate(string str) { _type = uint.Parse(str); });
        // The cast accepts any number, but only grades 1 to 7 have an entry in GRADE_PARAMS.
        HeaderCSVObj.find(header, data, "grade", delegate (string str) { _grade = (MasterClass.GRADE)uint.Parse(str); });
        // Set before the lookup so a row without a pattern column ends up with RANKERS_PATTERN (1)
        // rather than INVALID_PATTERN (0); dispId gets no such preset.
        _pattern = RANKERS_PATTERN;
        HeaderCSVObj.find(header, data, "pattern", delegate(string str) { _pattern = uint.Parse(str); });
        HeaderCSVObj.find(header, data, "dispId", delegate(string str) { _dispId = uint.Parse(str); });
        HeaderCSVObj.find(header, data, "name", delegate(string str) { _name = str; });
        // The number maps straight onto ROLE_TYPE: 0 is ATTACK, 1 SUPPORT and 2 CENTER.
        HeaderCSVObj.find(header, data, "roleType", delegate(string str) { _roleType = (ROLE_TYPE)int.Parse(str); });
        HeaderCSVObj.find(header, data, "costumeType", delegate(string str) { _costumeType = str; });
        HeaderCSVObj.find(header, data, "costumeBodyId", delegate(string str) { _costumeBodyId = uint.Parse(str); });
        HeaderCSVObj.find(header, data, "costumeHeadId", delegate(string str) { _costumeHeadId = uint.Parse(str); });
        // Ids are separated by "$", so "12$0$7" becomes {12, 0, 7}. Each piece goes through
        // uint.Parse, so an empty piece, such as one after a trailing "$", throws.
        HeaderCSVObj.find(header, data, "acceId", delegate(string acceIds) {
            string[] acceIdStrs = acceIds.Split('$');
            List<uint> ids = new List<uint>();
            foreach (string s in acceIdStrs) {
                ids.Add(uint.Parse(s));
            }
            _acceIds = ids.ToArray();
        });
        // TryParse writes 0 to the field when parsing fails, so a blank or non-numeric cell gives
        // 0 for both card ids and for attackPower and exchangeRate instead of throwing.
        HeaderCSVObj.find(header, data, "battleCardId", delegate(string str) { uint.TryParse(str, out _battleCardId); });
        HeaderCSVObj.find(header, data, "coopCardId", delegate(string str) { uint.TryParse(str, out _coopCardId); });
        HeaderCSVObj.find(header, data, "attackPower", delegate(string str) { int.TryParse(str, out _attackPower); });
        HeaderCSVObj.find(header, data, "exchangeRate", delegate(string str) { int.TryParse(str, out _exchangeRate); });
        // Text columns are copied as given, with no trimming or parsing.
        HeaderCSVObj.find(header, data, "cosNameM", delegate(string str) { _cosNameM = str; });
        HeaderCSVObj.find(header, data, "cosNameF", delegate(string str) { _cosNameF = str; });
        HeaderCSVObj.find(header, data, "imagePathM", delegate(string str) { _imagePathM = str; });
        HeaderCSVObj.find(header, data, "imagePathF", delegate(string str) { _imagePathF = str; });
        HeaderCSVObj.find(header, data, "iconPathM", delegate(string str) { _iconPathM = str; });
        HeaderCSVObj.find(header, data, "iconPathF", delegate(string str) { _iconPathF = str; });
        HeaderCSVObj.find(header, data, "iconPathEmblem", delegate(string str) { _iconPathEmblem = str; });
        HeaderCSVObj.find(header, data, "motionPostfix", delegate(string str) { _motionPostfix = str; });
        HeaderCSVObj.find(header, data, "formationAppearMotion", delegate(string str) { _formationAppearMotion = str; });
        HeaderCSVObj.find(header, data, "formationHighAppearMotion", delegate(string str) { _formationHighAppearMotion = str; });
        HeaderCSVObj.find(header, data, "formationHighAppearCamera", delegate(string str) { _formationHighAppearCamera = str; });
        HeaderCSVObj.find(header, data, "formationActionMotion", delegate(string str) { _formationActionMotion = str; });
        HeaderCSVObj.find(header, data, "formationSoloAppearMotion", delegate(string str) { _formationSoloAppearMotion = str; });
        HeaderCSVObj.find(header, data, "formationSoloAppearCamera", delegate(string str) { _formationSoloAppearCamera = str; });
        HeaderCSVObj.find(header, data, "formationSoloApplyMotion", delegate(string str) { _formationSoloApplyMotion = str; });
        HeaderCSVObj.find(header, data, "formationRightAttack", delegate(string str) { _formationRightAttack = str; });
        HeaderCSVObj.find(header, data, "formationLeftAttack", delegate(string str) { _formationLeftAttack = str; });
	}
}
