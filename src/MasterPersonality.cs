/*
 * Holds one personality entry of the master data: an id, a name and three gender-specific sets of
 * up to three text entries each. deserializeMaster fills them from a CSV row whose column names
 * end in a slot number. The getters then pick the male or female set for a requested gender.
 */
using Row = CSVObj.Row;

//#==========================================
// プレイヤーの性格データ
//#==========================================
public class MasterPersonality : AbstractData, IMasterData {
	//#==========================================
	// Constants
	//#==========================================
	public const uint INVALID_ID = 0;
	private const int THANKS_WORDS_COUNT_MAX = 3;
	private const int EXC_INFO_THANKS_COUNT_MAX = 3;
	private const int EXC_INFO_RES_COUNT_MAX = 3;



	//#==========================================
	// Variables
	//#==========================================
	private uint _id = INVALID_ID;
	private string _name = string.Empty;

	/// <summary>
	/// Each array has a fixed length of three, set by the constants above; a slot keeps its initial
	/// null unless a column supplies text.
	/// </summary>
	private string[] _thanksWordsM = new string[THANKS_WORDS_COUNT_MAX];
	private string[] _thanksWordsF = new string[THANKS_WORDS_COUNT_MAX];

	private string[] _excInfoThanksM = new string[EXC_INFO_THANKS_COUNT_MAX];
	private string[] _excInfoThanksF = new string[EXC_INFO_THANKS_COUNT_MAX];
	private string[] _excInfoResM    = new string[EXC_INFO_RES_COUNT_MAX];
	private string[] _excInfoResF    = new string[EXC_INFO_RES_COUNT_MAX];



	//#==========================================
	// プロパティ
	//#==========================================
	public uint id {			get { return _id; } }
	public string name {		get { return _name; } }



	//#==========================================
	// Methods
	//#==========================================
	public string[] getThanksWords(AbstractMasterAvatar.GENDER gender) {
		// Returns the stored array itself, and a gender other than MALE and FEMALE yields null,
		// which callers must handle; the other two getters follow the same rule.
		switch (gender) {
			case AbstractMasterAvatar.GENDER.MALE:		return _thanksWordsM;
			case AbstractMasterAvatar.GENDER.FEMALE:	return _thanksWordsF;
		}
		return null;
	}

	public string[] getExcInfoThanks(AbstractMasterAvatar.GENDER gender) {
		switch (gender) {
			case AbstractMasterAvatar.GENDER.MALE:		return _excInfoThanksM;
			case AbstractMasterAvatar.GENDER.FEMALE:	return _excInfoThanksF;
		}
		return null;
	}

	public string[] getExcInfoRes(AbstractMasterAvatar.GENDER gender) {
		switch (gender) {
			case AbstractMasterAvatar.GENDER.MALE:		return _excInfoResM;
			case AbstractMasterAvatar.GENDER.FEMALE:	return _excInfoResF;
		}
		return null;
	}



	//#==========================================
	// AbstractMaster implements
	//#==========================================
	//#/////////////////////////////////////////
	// マスターデータの取得
	//#/////////////////////////////////////////
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

        // Parsed with uint.Parse, so a non-numeric id throws.
        HeaderCSVObj.find(header, data, "id", delegate(string idStr) {
			_id = uint.Parse(idStr);
		});
        HeaderCSVObj.find(header, data, "name", delegate(string n) {
			_name = n;
		});

		// Slot i reads the columns ending in i, so thanksWordsM0 to thanksWordsM2 fill slots 0 to
		// 2 of the male set, and the F columns fill the female set.
		for(int i = 0; i < THANKS_WORDS_COUNT_MAX; i++) {
            HeaderCSVObj.find(header, data, "thanksWordsM" + i, delegate(string w) {
				_thanksWordsM[i] = w;
			});
            HeaderCSVObj.find(header, data, "thanksWordsF" + i, delegate(string w) {
				_thanksWordsF[i] = w;
			});
		}

		// The same numbering applies here and below, and a column with a higher suffix, such as
		// excInfoThanksM3, is never looked up.
		for(int i = 0; i < EXC_INFO_THANKS_COUNT_MAX; i++) {
            HeaderCSVObj.find(header, data, "excInfoThanksM" + i, delegate(string w) {
				_excInfoThanksM[i] = w;
			});
            HeaderCSVObj.find(header, data, "excInfoThanksF" + i, delegate(string w) {
				_excInfoThanksF[i] = w;
			});
		}

		for(int i = 0; i < EXC_INFO_RES_COUNT_MAX; i++) {
            HeaderCSVObj.find(header, data, "excInfoResM" + i, delegate(string w) {
				_excInfoResM[i] = w;
			});
            HeaderCSVObj.find(header, data, "excInfoResF" + i, delegate(string w) {
				_excInfoResF[i] = w;
			});
		}
	}
}
