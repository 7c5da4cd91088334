/*
 * Defines avatar master entries for eye, face, hair and mouth parts, of which only the hair entry
 * carries data of its own. For each CSV row, the hair entry's deserializeMaster first lets the
 * base class read the shared columns. It then fills two gender-specific tables that map a
 * head-costume id to a hair shape number. getShapeIdx later reads those tables to choose the hair
 * shape for a head costume and gender, using the default when the costume has no entry.
 */
using Row = CSVObj.Row;

//#==========================================
//#==========================================
// MasterAvatarEye
//#==========================================
//#==========================================
public class MasterAvatarEye : AbstractMasterAvatar {
	public MasterAvatarEye() {
	}
}



//#==========================================
//#==========================================
// MasterAvatarFace
//#==========================================
//#==========================================
public class MasterAvatarFace : AbstractMasterAvatar {
	public MasterAvatarFace() {
	}
}



//#==========================================
//#==========================================
// MasterAvatarHair
//#==========================================
//#==========================================
public class MasterAvatarHair : AbstractMasterAvatar {
	//#==========================================
	// Constants
	//#==========================================
	private const int DEFAULT_SHAPE_NO = 0;						// マスターに登録されていないかヘアー未装備の場合にこのNo使用



	//#==========================================
	// Variables
	//#==========================================
	private System.Collections.Hashtable _uniqueShapesM = new System.Collections.Hashtable();	// Dictionary<uint, int>
	/// <summary>
	/// Both tables are keyed by boxed uint values, so lookups must pass a uint; an int holding the
	/// same number would not match the stored key.
	/// </summary>
	private System.Collections.Hashtable _uniqueShapesF = new System.Collections.Hashtable();	// Dictionary<uint, int>



	//#==========================================
	// Constructor
	//#==========================================
	public MasterAvatarHair() {
	}



	//#/////////////////////////////////////////
	// 取得
	//#/////////////////////////////////////////
	public int getShapeIdx(uint cosHeadId, GENDER gender) {
		// Starting from the default means an unlisted costume id, or a gender other than MALE and
		// FEMALE, falls through to it.
		int shapeNo = DEFAULT_SHAPE_NO;
		switch (gender) {
			case GENDER.MALE:	if( _uniqueShapesM.ContainsKey(cosHeadId) ) shapeNo = (int)_uniqueShapesM[cosHeadId]; break;
			case GENDER.FEMALE:	if( _uniqueShapesF.ContainsKey(cosHeadId) ) shapeNo = (int)_uniqueShapesF[cosHeadId]; break;
		}
		Sys.assert(shapeNo >= 0, "invalid avater hair shape no.");
		// Example: a male entry mapping id 5 to 3 makes getShapeIdx(5, MALE) return 2, while an
		// unlisted id keeps the default 0 and returns -1.
		return shapeNo - 1;	// Unity上では0が非表示なので-1するだけでOK!
	}



	//#==========================================
	// AbstractMaster implements
	//#==========================================
	//#/////////////////////////////////////////
	// マスターデータの取得
	//#/////////////////////////////////////////
	public override void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		base.deserializeMaster(header, data);

		//#--------------------
		// パーツの取得
		//#--------------------
        HeaderCSVObj.find(header, data, "usmTargetId", delegate (string targetId) {
			// A row may give a male target, a female one, both or neither. The number column is
			// read only inside its target's callback, so a number without a target is ignored.
			// Hashtable.Add throws if the same target id is added twice.
			uint id = uint.Parse(targetId);
			HeaderCSVObj.find(header, data, "usmNo", delegate (string value) {
				int shapeNo = int.Parse(value);
				Sys.assert(shapeNo >= 0, "invalid male unique shape no.");
				_uniqueShapesM.Add(id, shapeNo);
			});
		});
        HeaderCSVObj.find(header, data, "usfTargetId", delegate (string targetId) {
			uint id = uint.Parse(targetId);
			HeaderCSVObj.find(header, data, "usfNo", delegate (string value) {
				int shapeNo = int.Parse(value);
				Sys.assert(shapeNo >= 0, "invalid female unique shape no.");
				_uniqueShapesF.Add(id, shapeNo);
			});
		});
	}
}



//#==========================================
//#==========================================
// MasterAvatarMouth
//#==========================================
//#==========================================
public class MasterAvatarMouth : AbstractMasterAvatar {
	public MasterAvatarMouth() {
	}
}
