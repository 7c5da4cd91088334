/*
 * Extends a unit with a character's identity, name, avatar look, potential, current dungeon play
 * data and two rankings tables keyed by id. The constructor stores the id and then runs init,
 * which resets stats, dungeon data and the avatar to defaults from the master avatar data. Server
 * deserialization fills the base unit first, then character info, then dungeon data, then both
 * ranking tables. serializeCharacterInfo and deserializeCharacterInfo carry code, name, level and
 * an avatar dictionary between them; accessories travel as a comma-joined id string. The nested
 * Avatar, Potential and MyRanking classes hold the state those steps fill.
 */
using System;
using System.Collections.Generic;

public abstract class AbstractCharacter : AbstractUnit
{
	// キャラクター固有のもの(アバター情報や育成情報含む)

	// データテーブル
	// キャラクターID(リソース管理されたID)
	public const uint INVALID_CHARACTER_ID = 0xFFFFFFFF;
	// 名前の文字数上限。
	public const int NAME_CHARACTER_COUNT_MAX = 10;

	public const uint CLASS_COUNT = 15; // クラス1~15
	public const uint GRADE_COUNT = 7;	// 階位0~6

	// 記憶した値
	protected uint _characterId = INVALID_CHARACTER_ID;         // キャラクタID
	protected string _characterCode;            // 現在選択中のキャラクタコード
	protected string _name					= "---";			// 名前
	
	protected Avatar _avatar				= new Avatar();		// アバター情報
	protected Potential _potential			= new Potential();	// 素質

	protected DungeonPlay _dungeon;							// プレイデータ

	/// <summary>
	/// Keys are boxed uint ranking ids and values are MyRanking. Hashtable compares keys with
	/// Equals, so a boxed int of the same value would not match a uint key. Every lookup here
	/// passes a uint.
	/// </summary>
	System.Collections.Hashtable _rankings			= new System.Collections.Hashtable();	// マイランキング
	System.Collections.Hashtable _fixedRankings		= new System.Collections.Hashtable();	// 固定ランキング


	/// <summary>
	/// init is virtual and is called from this constructor. A subclass override therefore runs
	/// before the subclass constructor body and its field setup.
	/// </summary>
	public AbstractCharacter( uint characterId ){
		// コンス
		_characterId = characterId;
		init();
	}

	// ユニット種別
	public override UNIT_TYPE unitType { 
		get{
			return UNIT_TYPE.CHARACTER;
		}
	}
	
	// ユニットID
	public override string unitId{ 
		get{
			return characterCode;
		}
	}
	
	// 表示用キャラクターID(内部IDに1追加している。キャラクタ選択時に"戻る"を1番目に入れているため)
	public uint dispCharaId {
		get {
			// Adds one to the internal id. For INVALID_CHARACTER_ID (0xFFFFFFFF), in the default
			// unchecked context, this wraps to 0.
			return _characterId + 1;
		}
	}
	
	// キャラクターID
	// 情報ダイアログで使用。通常はcharacterCodeから情報を取得すること。
	public uint characterId {
		get {
			return _characterId;
		}
	}
	
	// キャラクターコード
	// シリアライズやデータテーブルへのアクセスに使用。
	public string characterCode {
		get {
			return _characterCode;
		}
		set {
			_characterCode = value;
		}
	}
	
	// 名前
	public string name {
		get {
			return _name;
		}
		set {
			_name = value;
		}
	}
	
	// 現在のプレイ情報
	// 消費アイテム情報や現在選択中の装備情報などをもつ。
	public DungeonPlay dungeon {
		get{
			return _dungeon;
		}
	}
	
	// 表示リクエスト状態
	// ダンジョン停止中なら停止コード、debuffが掛かっていたらそのコードを返す。
	static readonly List< Func<AbstractCharacter,DungeonPlay.REQUEST> > REQUEST_CONDITIONS = 
			new List<Func<AbstractCharacter,DungeonPlay.REQUEST>> (){
		(AbstractCharacter chara) => {
			// The list order sets the priority: dying first, then the HP, LUCK, ACT and SEAL
			// debuffs. dispRequest returns the first entry that is not NONE.
			return chara.isDying() ? DungeonPlay.REQUEST.DYING : DungeonPlay.REQUEST.NONE;
		},
		(AbstractCharacter chara) => {
			return chara.isDebuff( AbstractUnit.DEBUFF.HP ) ? DungeonPlay.REQUEST.HP : DungeonPlay.REQUEST.NONE;
		},
		(AbstractCharacter chara) => {
			return chara.isDebuff( AbstractUnit.DEBUFF.LUCK ) ? DungeonPlay.REQUEST.LUCK : DungeonPlay.REQUEST.NONE;
		},
		(AbstractCharacter chara) => {
			return chara.isDebuff( AbstractUnit.DEBUFF.ACT ) ? DungeonPlay.REQUEST.ACT : DungeonPlay.REQUEST.NONE;
		},
		(AbstractCharacter chara) => {
			return chara.isDebuff( AbstractUnit.DEBUFF.SEAL ) ? DungeonPlay.REQUEST.SEAL : DungeonPlay.REQUEST.NONE;
		},
	};
	/// <summary>
	/// A request already stored on the dungeon wins over any status. Otherwise the conditions are
	/// tried in order. For example, a character who is dying and also has the HP debuff shows
	/// DYING. This needs dungeon to be non-null, and init ensures that.
	/// </summary>
	public DungeonPlay.REQUEST dispRequest{			// 表示用リクエスト状態
		get{
			// ダンジョンの停止状態を返す
			if( dungeon.request != DungeonPlay.REQUEST.NONE ) return dungeon.request;
			// ステータスを調べる
			foreach (var func in REQUEST_CONDITIONS) {
				var req = func( this );
				if ( req != DungeonPlay.REQUEST.NONE ) return req;
			}
			return DungeonPlay.REQUEST.NONE;
		}
	}
	
	// アバター情報
	public Avatar avatar {
		get{
			return _avatar;
		}
	}
	
	// 素質情報
	public Potential potential {
		get{
			return _potential;
		}
	}
	
	// 有効判定
	public bool enabled {
		get{
			// init never sets a character code. A freshly built character stays disabled until the
			// characterCode setter or deserializeCharacterInfo supplies one.
			return (string.IsNullOrEmpty(_characterCode)==false);
		}
	}

	// 初期化
	public virtual void init(){
		// 情報初期化
		_name		= string.Empty;
		// Sets these values directly rather than through setLevel, so hpMax is a fixed 100 and not
		// looked up from the level table. init does not touch the ranking tables or the accessory
		// list. Calling it again keeps those.
		_level		= 1;			// レベル
		_hp			= 100;			// HP
		_hpMax		= 100;			// HPMax
		// クエスト初期化
		_dungeon	= new DungeonPlay();
		// 素質初期化
		_potential.attack = 50;		// 戦闘力
		// 状態異常初期化
		clearConditions();
		// アバター初期化
		var masterAvatar = DataManager.getInstance().masterAvatar;
		// Each avatar part defaults to master entry id 1, and the default class is (1, GRADE_1,
		// pattern 1).
		_avatar.gender = AbstractMasterAvatar.GENDER.FEMALE;	// 性別(保管庫で使用)
		_avatar.mouth = masterAvatar.getMouth(1);				// 口
		_avatar.face = masterAvatar.getFace(1);					// 顔
		_avatar.hair = masterAvatar.getHair(1);					// 髪
		_avatar.eye = masterAvatar.getEye(1);					// 瞳
		_avatar.personality = masterAvatar.getPersonality(1);	// 性格
		_avatar.skinColorId = 1;								// 口、顔
		_avatar.hairColorId = 1;								// 髪、瞳
		_avatar.eyeColorId = 1;									// 瞳の色
		_avatar.classInfo = masterAvatar.getClass(1,MasterClass.GRADE.GRADE_1,1);
		// hat and body come from the class's costume ids, so classInfo must be assigned before
		// these two lines.
		_avatar.hat = masterAvatar.getCosHead(_avatar.classInfo.costumeHeadId);
		_avatar.body = masterAvatar.getCosBody(_avatar.classInfo.costumeBodyId);
	}	

	// サーバデータのデシリアライズ
	public override void deserializeServerSave(Dictionary<string, object> data) {
		// 基本
		base.deserializeServerSave( data );
		// キャラクター情報
		deserializeCharacterInfo( data );
		// プレイ情報
		_dungeon.deserializeServerSave( data );
		// ランキング
		data.parse<List<object>>("rankings", (rankings) => {
			// Each entry is cast to a dictionary, and a non-dictionary entry throws
			// InvalidCastException. A MyRanking is created the first time an id appears and is
			// updated after that. An id repeated in the list updates the same object, and rankings
			// already held but absent from the list are kept.
			foreach( var val in rankings ){
				var ranking = (Dictionary<string, object>)val;
				ranking.parse<uint>("rankingId", (rankingId) => {
					if( _rankings.ContainsKey( rankingId ) == false ){
						this.addRanking( rankingId );
					}
					getRanking( rankingId ).deserializeServerSave(ranking);
				});
			}
		});
		// 固定ランキング
		data.parse<List<object>>("fixedRankings", (rankings) => {
			// Works the same way as the rankings loop, against the separate fixed-rankings table.
			foreach( var val in rankings ){
				var ranking = (Dictionary<string, object>)val;
				ranking.parse<uint>("rankingId", (rankingId) => {
					if( _fixedRankings.ContainsKey( rankingId ) == false ){
						this.addFixedRanking( rankingId );
					}
					getFixedRanking( rankingId ).deserializeServerSave(ranking);
				});
			}
		});
	}
	// ローカルデータのシリアライズ
	public override void serializeLocalSave(Dictionary<string, object> dstData) {
		base.serializeLocalSave( dstData );
	}
	// ローカルデータのデシリアライズ
	public override void deserializeLocalSave(Dictionary<string, object> srcData) {
		base.deserializeLocalSave( srcData );
	}

	/// キャラクターの情報をシリアライズ（キャラクタコード、レベル、名前、アバター）
	public Dictionary<string, object> serializeCharacterInfo(){
		var ret = new Dictionary<string, object>(){
			{"characterCode",		_characterCode},
			{"name",				_name},
			{"level",				_level},
		};
		// Enum fields are written as uint and master parts as their ids. mouth, face, hair, eye,
		// personality and classInfo must all be non-null, or a NullReferenceException is thrown
		// here.
		var avatar = new Dictionary<string, object>(){
			{"gender",				(uint)_avatar.gender},
			{"mouth",				_avatar.mouth.id},
			{"face",				_avatar.face.id},
			{"hair",				_avatar.hair.id},
			{"eye",					_avatar.eye.id},
			{"personality",			_avatar.personality.id},
			{"skinColor",			_avatar.skinColorId},
			{"hairColor",			_avatar.hairColorId},
			{"eyeColor",			_avatar.eyeColorId},
			{"classSeason",			_avatar.classSeason},
			{"classRank",			_avatar.classRank},
			{"classId",				_avatar.classInfo.type},
			{"classGrade",			(uint)_avatar.classInfo.grade},
			{"classPattern",		_avatar.classInfo.pattern},
		};
		// accessories
		var accessories = string.Empty;
		// Ids 3 and 7 build "3,7,", and TrimEnd makes that "3,7". An empty list gives an empty
		// string, which deserializeCharacterInfo reads back as no accessories.
		foreach( var acce in _avatar.accessories ){
			accessories += acce.id + ",";
		}
		accessories = accessories.TrimEnd(',');
		avatar.Add( "accessories", accessories );
		ret.Add( "avatar", avatar );
		return ret;
	}
	/// キャラクターの情報をデシリアライズ（キャラクタコード、レベル、名前、アバター）
	public void deserializeCharacterInfo( Dictionary<string, object> data ){
		data.parse<string>("characterCode",(characterCode) => {
			_characterCode = characterCode;
		});
		data.parse<string>("name",(nameVal) => {
			_name = nameVal;
		});
		data.parse<uint>("level",(levelVal) => {
			// Goes through setLevel so hpMax is recomputed from the level table. The current _hp
			// is not changed.
			setLevel( levelVal ); 
		});
		data.parse<Dictionary<string, object>>("avatar",(avatar) => {
			var driver = DataManager.getInstance().masterAvatar;
			avatar.parse<uint>("gender",(genderVal) => {
				_avatar.gender = (AbstractMasterAvatar.GENDER)genderVal;
			});
			avatar.parse<uint>("mouth",(mouthId) => {
				_avatar.mouth = driver.getMouth( mouthId );
			});
			avatar.parse<uint>("face",(faceVal) => {
				_avatar.face = driver.getFace( faceVal );
			});
			avatar.parse<uint>("hair",(hairVal) => {
				_avatar.hair = driver.getHair( hairVal );
			});
			avatar.parse<uint>("eye",(eyeVal) => {
				_avatar.eye = driver.getEye( eyeVal );
			});
			avatar.parse<uint>("personality",(personalityVal) => {
				_avatar.personality = driver.getPersonality( personalityVal );
			});
			avatar.parse<uint>("skinColor",(skinColorVal) => {
				_avatar.skinColorId = skinColorVal;
			});
			avatar.parse<uint>("hairColor",(hairColorVal) => {
				_avatar.hairColorId = hairColorVal;
			});
			avatar.parse<uint>("eyeColor",(eyeColorVal) => {
				_avatar.eyeColorId = eyeColorVal;
			});
			avatar.parse<uint>("classSeason",(seasonVal) => {
				_avatar.classSeason = seasonVal;
			});
			avatar.parse<uint>("classRank",(rankVal) => {
				_avatar.classRank = rankVal;
			});
			// The class is looked up only when both classId and classGrade are present. The
			// pattern falls back to 1 when classPattern is absent.
			avatar.parse<uint>("classId",(classIdVal) => {
				avatar.parse<uint>("classGrade",(classGradeVal) => {
					var pattern = (uint)1;
					avatar.parse<uint>("classPattern",(classPatternVal) => {
						pattern = classPatternVal;
					});
					_avatar.classInfo = driver.getClass( classIdVal , (MasterClass.GRADE)classGradeVal , pattern );
					// If the lookup finds no class, classInfo becomes null, and hat and body keep
					// whatever they held before.
					if( _avatar.classInfo==null ) return;
					_avatar.hat = driver.getCosHead( _avatar.classInfo.costumeHeadId );
					_avatar.body = driver.getCosBody( _avatar.classInfo.costumeBodyId );
				});
			});
			avatar.parse<string>("accessories",(accessories) => {
				// The list is cleared before the empty check, so an empty string removes all
				// accessories.
				_avatar.accessories.Clear();
				if( string.IsNullOrEmpty( accessories )==true ) return;
				string[] acceIds = accessories.Split(',');
				foreach( var acceIdStr in acceIds ){
					// Each piece must be a decimal number within uint range. For example, "3,7"
					// adds the accessories with ids 3 and 7. Text such as "a" throws
					// FormatException, and "-1" throws OverflowException. Duplicates are not
					// filtered here, unlike in setAcce.
					var acceId = (uint)Convert.ChangeType(acceIdStr,typeof(uint));
					_avatar.accessories.Add( driver.getAcce( acceId ) );
				}
			});
		});
	}
	
	/// 名前を設定。
	public void setName( string name ){
		// Allows 1 to NAME_CHARACTER_COUNT_MAX UTF-16 code units. A null name throws
		// NullReferenceException at Length before the assert runs. debugSetName skips this check.
		Sys.assert( name.Length >= 1 && name.Length <= NAME_CHARACTER_COUNT_MAX , "name is invalid." );
		_name = name;
	}
	
	/// 指定されたランキングを保持しているかどうか
	public bool isExistRanking( uint rankingId ){
		return _rankings.ContainsKey( rankingId );
	}
	
	/// 指定された固定ランキングを保持しているかどうか
	public bool isExistFixedRanking( uint rankingId ){
		return _fixedRankings.ContainsKey( rankingId );
	}

	/// 指定されたランキングを取得
	public MyRanking getRanking( uint rankingId ){
		Sys.assert( _rankings.ContainsKey( rankingId ) , "unknown rankingId."+rankingId );
		// The Hashtable indexer returns null for a missing key, and casting null gives null. If
		// the assert does not stop execution, the caller receives null.
		return (MyRanking)_rankings[ rankingId ];
	}
	
	/// 指定された固定ランキングを取得
	public MyRanking getFixedRanking( uint rankingId ){
		Sys.assert( _fixedRankings.ContainsKey( rankingId ) , "unknown rankingId."+rankingId );
		return (MyRanking)_fixedRankings[ rankingId ];
	}

	// 名前をデバッグ設定
	public void debugSetName( string name ){
		_name = name;
	}
	
	// アバターをデバッグ設定
	public void debugSetAvatar( Avatar avatar ){
		// Stores the caller's Avatar reference itself, so later changes made through either
		// reference are shared.
		_avatar = avatar;
	}
	/// アクセサリ装着中か
	public bool isAcceOnOff() {
		// Returns false when the class defines no accessories.
		if (_avatar.classInfo.isExistsAcce == false) {
			return false;
		}
		var driver = DataManager.getInstance().masterAvatar;
		var num = (uint)0;
		foreach( var id in _avatar.classInfo.acceIds) {
			var acc = driver.getAcce(id);
			if( _avatar.accessories.Contains( acc ) )num++;
		}
		// True only when every accessory id of the class is worn. For example, acceIds {4,5} with
		// only 4 worn gives num 1, which is not 2, so the result is false. Contains uses Equals,
		// so this depends on getAcce returning an object equal to the worn one.
		return _avatar.classInfo.acceIds.Length == num;
	}


	/// レベルのセット
	protected void setLevel( uint level ){
		// Sets hpMax from the master level table for the given level.
		_level = level;
		// 最大HPを更新
		var master = DataManager.getInstance().masterPlayer;
		var data = master.getLevel( level );
		_hpMax = data.hpMax;
	}
	/// ランキング追加
	protected void addRanking( uint rankingId ){
		// Hashtable.Add throws ArgumentException on a duplicate key. The deserialize loops check
		// ContainsKey before calling this.
		_rankings.Add( rankingId , new MyRanking( rankingId ) );
	}
	/// 固定ランキング追加
	protected void addFixedRanking( uint rankingId ){
		_fixedRankings.Add( rankingId , new MyRanking( rankingId ) );
	}

	/*
	 * AbstractCharacter.Avatar
	 * キャラクターが持つアバター情報。
	 */
	public class Avatar : ICloneable {
		private AbstractMasterAvatar.GENDER _gender;							// 性別
		private MasterAvatarCostumeHead _hat;									// 衣装マスター帽子
		private MasterAvatarCostumeBody _body;									// 衣装マスター服
		private MasterAvatarMouth _mouth;										// 口
		private MasterAvatarFace _face;											// 顔
		private MasterAvatarHair _hair;											// 髪
		private MasterAvatarEye _eye;											// 眼
		private MasterPersonality _personality;									// 性格
		private MasterClass _classInfo;											// クラス
		private uint _classSeason;												// 旧クラスランキング用シーズン
		private uint _classRank;												// 旧クラスランキング用ランク
		private uint _skinColorId;												// 肌色
		private uint _hairColorId;												// 髪色
		private uint _eyeColorId;												// 目色
		/// <summary>
		/// Starts as an empty list. Only the accessories setter can make it null.
		/// </summary>
		private List<MasterAvatarAccessory> _accessories = new List<MasterAvatarAccessory>();		// アクセサリ
		
		public Avatar(){}

		// 性別 (保管庫で使用)
		public AbstractMasterAvatar.GENDER gender {
			get {
				return _gender;
			}
			set {
				_gender = value;
			}
		}
		
		// 衣装マスター帽子(装備中のクラスアバターデータから直接参照)
		public MasterAvatarCostumeHead hat {
			get {
				return _hat;
			}
			set {
				_hat = value;
			}
		}
		
		// 衣装マスター服(装備中のクラスアバターデータから直接参照)
		public MasterAvatarCostumeBody body {
			get {
				return _body;
			}
			set {
				_body = value;
			}
		}
		
		public MasterAvatarMouth mouth {
			get {
				return _mouth;
			}
			set {
				_mouth = value;
			}
		}
		
		public MasterAvatarFace face {
			get {
				return _face;
			}
			set {
				_face = value;
			}
		}
		
		public MasterAvatarHair hair {
			get {
				return _hair;
			}
			set {
				_hair = value;
			}
		}
		
		public MasterAvatarEye eye {
			get {
				return _eye;
			}
			set {
				_eye = value;
			}
		}
		
		public MasterPersonality personality {
			get {
				return _personality;
			}
			set {
				_personality = value;
			}
		}
		
		// 肌色
		public uint skinColorId {
			get {
				return _skinColorId;
			}
			set {
				_skinColorId = value;
			}
		}
		
		// 髪色
		public uint hairColorId {
			get {
				return _hairColorId;
			}
			set {
				_hairColorId = value;
			}
		}

		// 目色
		public uint eyeColorId {
			get {
				return _eyeColorId;
			}
			set {
				_eyeColorId = value;
			}
		}

		// クラス情報
		public MasterClass classInfo {
			get {
				return _classInfo;
			}
			set {
				_classInfo = value;
			}
		}

		// 取得シーズン (保管庫で使用)
		public uint classSeason {
			get {
				return _classSeason;
			}
			set {
				_classSeason = value;
			}
		}

		// 取得ランク (保管庫で使用)
		public uint classRank {
			get {
				return _classRank;
			}
			set {
				_classRank = value;
			}
		}

		// 装着アクセサリ情報。
		public List<MasterAvatarAccessory> accessories {
			get {
				return _accessories;
			}
			set {
				_accessories = value;
			}
		}
		
		// ICloneableの実装
		public object Clone(){
			// Master references such as class and parts are shared with the original. The
			// accessory list is a new list, so adding or removing accessories on the copy leaves
			// the original's list unchanged.
			var ret = new Avatar();
			ret.gender = _gender;
			ret.hat = _hat;
			ret.body = _body;
			ret.mouth = _mouth;
			ret.face = _face;
			ret.hair = _hair;
			ret.eye = _eye;
			ret.personality = _personality;
			ret.classInfo = _classInfo;
			ret.classSeason = _classSeason;
			ret.classRank = _classRank;
			ret.skinColorId = _skinColorId;
			ret.hairColorId = _hairColorId;
			ret.eyeColorId = _eyeColorId;
			ret.accessories = new List<MasterAvatarAccessory>(_accessories);
			return ret;
		}

		/// アクセサリをセット。
		public void setAcce( List<MasterAvatarAccessory> acces ){
			// Replaces the whole set. A null argument leaves no accessories, and a duplicate in
			// the argument is added only once.
			removeAllAcce();
			if( acces==null ) return;
			foreach( var add in acces ){
				if( _accessories.Contains( add )==true ) continue;
				_accessories.Add( add );
			}
		}
		/// 装着アクセサリ全取り外し。
		private void removeAllAcce(){
			if( _accessories.Count <= 0 ) return;
			_accessories.Clear();
		}
	}
	
	// Potential
	public class Potential {
		/// <summary>
		/// init sets attack to 50, while heal stays at the uint default of 0.
		/// </summary>
		private uint _attack;			// 攻撃力
		private uint _heal;				// 回復力
		
		public Potential(){}
		
		// 戦闘力
		public uint attack {
			get {
				return _attack;
			}
			set {
				_attack = value;
			}
		}
		
		// 回復力
		public uint heal {
			get {
				return _heal;
			}
			set {
				_heal = value;
			}
		}
	}
	
	/// MyRanking
	/// 一つのランキング情報を持つ。
	public class MyRanking {
		private uint _rankingId;						// ランキングID
		private uint _displayRank;						// 表示順位
		private uint _rank;								// 順位
		private uint _point;							// スコア
		private string _upperRivalCode = string.Empty;	// 上のライバルのキャラコード
		private string _lowerRivalCode = string.Empty;	// 下のライバルのキャラコード
		public MyRanking( uint rankingId ){
			// An id of 0 is rejected, so 0 cannot serve as a ranking key.
			Sys.assert( rankingId!=0 , "rankingId is invalid." );
			_rankingId = rankingId;
		}
		public uint rankingId{
			get{ return _rankingId; }
		}
		public uint displayRank{
			get{ return _displayRank; }
		}
		public uint rank{
			get{ return _rank; }
		}
		public uint point{
			get{ return _point; }
		}
		public string upperRivalCode{
			get{ return _upperRivalCode; }
		}
		public string lowerRivalCode{
			get{ return _lowerRivalCode; }
		}

		/// サーバ用デシリアライズ
		/// サーバから受けた情報を元にデシリアライズ。
		public void deserializeServerSave( Dictionary<string, object> data ){
			// Each field is written from its matching key through parse. The rival codes start as
			// empty strings and the numeric fields start at 0.
			data.parse<uint>("displayRank",(rank) => {
				_displayRank = rank;
			});
			data.parse<uint>("rank",(rank) => {
				_rank = rank;
			});
			data.parse<uint>("point",(point) => {
				_point = point;
			});
			data.parse<string>("upperRivalCode",(upperRivalCode) => {
				_upperRivalCode = upperRivalCode;
			});
			data.parse<string>("lowerRivalCode",(lowerRivalCode) => {
				_lowerRivalCode = lowerRivalCode;
			});
		}	
	}
}
