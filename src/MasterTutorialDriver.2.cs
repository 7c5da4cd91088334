/*
 * Loads tutorial real-player rows from one CSV into a two-level table. The first pass groups rows
 * by their parsed groupId, and a second pass fills each group's inner table with deserialized
 * MasterTutorialRealPlayer records keyed by subId. Callers read a group back as a list, optionally
 * filtered by action. getActiveRealPlayerCharas walks a group's rows in list order to build avatar
 * characters from entry rows and to record move ranges and opened points from later rows.
 * updateFromMaster must run before any lookup, or every group comes back empty.
 */
using System.Collections;
using System.Collections.Generic;

public class MasterTutorialDriver : AbstractDriver, IMasterDriver
{
	public const string ENTRY = "entry";
	public const string MOVE_RANGE = "moveRange";
	public const string OPEN_INFO = "openInfo";
	public const string MOVE_TO = "moveTo";
	public const string REPLY = "reply";
	public const string OPEN_POINT = "openPoint";
	public const string OPEN_TREASURE = "openTreasure";
	public const string OPEN_ENEMY = "openEnemy";
	public const string POISON = "poison";

	/// <summary>
	/// Single key under which move-range and open-info rows collect opened point ids in each
	/// character's openedPointIdsDic.
	/// </summary>
	public const string OPEN_INFO_KEY = "0-0-0";

	/// <summary>
	/// Outer table mapping a uint group id to an inner Hashtable of records; only updateFromMaster
	/// fills it.
	/// </summary>
	private Hashtable _tutorialRealPlayerDatas = new Hashtable();

	public MasterTutorialDriver() : base( DRIVER_TYPE.UTILITY )
	{

	}

	public Hashtable tutorialRealPlayerDatas
	{
		get
		{
			return _tutorialRealPlayerDatas;
		}
	}

	public override List<AbstractData> getDatas()
	{
		// 参照すべきデータが無いので処理無し
		return null;
	}

	/// <summary>
	/// Ignores keys; the result is always the single tutorial real-player resource path.
	/// </summary>
	public string[] getResPaths( params string[] keys )
	{
		return new string[]{
									"Tutorial/MasterTutorialRealPlayer"
									};
	}

	/// <summary>
	/// Finishes in one step despite being an iterator, so a caller's first MoveNext does all the
	/// work; only csvs[0] is read.
	/// </summary>
	public IEnumerator updateFromMaster( params HeaderCSVObj[] csvs )
	{
		List<MasterTutorialRealPlayerInfo> infoList = new List<MasterTutorialRealPlayerInfo>();
		// First pass: rows are keyed by groupId parsed as uint, so a non-numeric value makes
		// uint.Parse throw. Each group's header, row, key and inner table are kept for the second
		// pass.
		_tutorialRealPlayerDatas.Update( "groupId", ( key ) => uint.Parse( key ), ( header, row, key, table ) => {
			infoList.Add( new MasterTutorialRealPlayerInfo( header, row, key, table ) );
		}, csvs[0] ); // HACK：配列で渡す必要が無い

		// Second pass: each collected group's table receives one deserialized record per row,
		// keyed by subId parsed as uint.
		foreach( MasterTutorialRealPlayerInfo info in infoList ) {
			info.table.Update( "subId", ( k ) => uint.Parse( k ), (h, r, k) => {
				MasterTutorialRealPlayer data = new MasterTutorialRealPlayer();
				data.deserializeMaster( h, r );
				return data;
			}, info.header, info.row );
		}

		yield break;
	}

	/// <summary>
	/// Returns an empty list rather than null for an unknown group or a non-Hashtable entry, so
	/// callers can iterate without checks.
	/// </summary>
	public List<MasterTutorialRealPlayer> getDataByGroupId( uint groupId )
	{
		if( !_tutorialRealPlayerDatas.ContainsKey( groupId ) ) {
			return new List<MasterTutorialRealPlayer>();
		}
		Hashtable table = _tutorialRealPlayerDatas[ groupId ] as Hashtable;
		if( table == null ) {
			return new List<MasterTutorialRealPlayer>();
		}
		return table.ToValueList<MasterTutorialRealPlayer>();
	}

	/// <summary>
	/// Filters by exact, case-sensitive string match; e.g. "moveRange" keeps only MOVE_RANGE rows,
	/// and an unknown group gives an empty list.
	/// </summary>
	public List<MasterTutorialRealPlayer> getActionDataByGroupId( uint groupId, string action )
	{
		List<MasterTutorialRealPlayer> ret = new List<MasterTutorialRealPlayer>();
		List<MasterTutorialRealPlayer> data = getDataByGroupId( groupId );
		data.ForEach( (mTutorialRealPlayer)=>{
			if( mTutorialRealPlayer.action != action ) return;
				ret.Add( mTutorialRealPlayer );
		} );
		return ret;
	}

	/// <summary>
	/// Both out dictionaries are keyed by row name. Rows are handled in list order, so move-range
	/// and open-info rows only open points for a name added by an earlier entry row. Rows with any
	/// other action are skipped. A second entry or move-range row with the same name makes
	/// Dictionary.Add throw.
	/// </summary>
	public void getActiveRealPlayerCharas( uint groupId, DungeonFloor floor, out Dictionary<string, AbstractCharacter> realPlayerCharas, out Dictionary<string, MasterTutorialRealPlayer.Move> charaMoves )
	{
		realPlayerCharas = new Dictionary<string, AbstractCharacter>();
		charaMoves = new Dictionary<string, MasterTutorialRealPlayer.Move>();

		List<MasterTutorialRealPlayer> realPlayers = this.getDataByGroupId( groupId );
		foreach( MasterTutorialRealPlayer realPlayer in realPlayers ) {
			switch( realPlayer.action ) {
				case ENTRY:
					RealPlayerCharacter chara = new RealPlayerCharacter();
					chara.characterCode = realPlayer.name;
					// Any gender value other than exactly "m" gives female.
					chara.avatar.gender = ( realPlayer.values[ 0 ] == "m" ) ? AbstractMasterAvatar.GENDER.MALE : AbstractMasterAvatar.GENDER.FEMALE;
					chara.name = chara.characterCode;
					List<DungeonPoint> points = floor.getPointsByTag( realPlayer.values[ 1 ] );
					// The character starts at the first point carrying the tag in values[1].
					chara.dungeon.pointId = points[0].pointId;

					// アバター
					MasterAvatarDriver driver = DataManager.getInstance().masterAvatar;
					// HACK: 最小IDは職業テーブルのAssert以外を設定することは現状無いので
					uint classInfoId = 1;
					// A non-numeric class value falls back to id 1; e.g. "abc" gives class 1 at
					// grade 1.
					if( !uint.TryParse( realPlayer.values[ 2 ], out classInfoId ) ) {
						// HACK：数値でない文字列が入ってきたら最小IDを設定
						classInfoId = 1;
					}
					MasterClass classInfo = driver.getClass( classInfoId, MasterClass.GRADE.GRADE_1 );
					chara.avatar.classInfo = classInfo;
					// 服装
					chara.avatar.hat = driver.getCosHead( classInfo.costumeHeadId );
					chara.avatar.body = driver.getCosBody( classInfo.costumeBodyId );
					// Values 3 to 9 are optional ids; a value of 0 keeps the avatar's current part
					// or colour.
					uint personalityId = realPlayer.getUintValue( 3 );
					if( personalityId != 0 ) {
						chara.avatar.personality = driver.getPersonality( personalityId );
					}
					uint hairId = realPlayer.getUintValue( 4 );
					if( hairId != 0 ) {
						chara.avatar.hair = driver.getHair( hairId );
					}
					uint eyeId = realPlayer.getUintValue( 5 );
					if( eyeId != 0 ) {
						chara.avatar.eye = driver.getEye( eyeId );
					}
					uint mouthId = realPlayer.getUintValue( 6 );
					if( mouthId != 0 ) {
						chara.avatar.mouth = driver.getMouth( mouthId );
					}
					uint hairColorId = realPlayer.getUintValue( 7 );
					if( hairColorId != 0 ) {
						chara.avatar.hairColorId = hairColorId;
					}
					uint skinColorId = realPlayer.getUintValue( 8 );
					if( skinColorId != 0 ) {
						chara.avatar.skinColorId = skinColorId;
					}
					uint eyeColorId = realPlayer.getUintValue( 9 );
					if( eyeColorId != 0 ) {
						chara.avatar.eyeColorId = eyeColorId;
					}

					realPlayerCharas.Add( realPlayer.name, chara );
					break;
				case MOVE_RANGE:
					// The move is recorded even when no character exists yet for this name; only
					// the point opening below needs the character.
					MasterTutorialRealPlayer.Move moveInfo = new MasterTutorialRealPlayer.Move( realPlayer.values[ 0 ] );
					charaMoves.Add( realPlayer.name, moveInfo );
					if( !realPlayerCharas.ContainsKey( realPlayer.name ) ) continue;
					// 可動エリアの周辺を開く
					foreach( string passableTag in moveInfo.movablePointTags ) {
						List<DungeonPoint> passablePoints = floor.getPointsByTag( passableTag );
						if( passablePoints.Count == 0 ) continue;
						RealPlayerCharacter openChara = realPlayerCharas[ realPlayer.name ] as RealPlayerCharacter;
						if( openChara.openedPointIdsDic.ContainsKey( MasterTutorialDriver.OPEN_INFO_KEY ) ) {
							openChara.openedPointIdsDic[ MasterTutorialDriver.OPEN_INFO_KEY ].Add( passablePoints[ 0 ].pointId );
						} else {
							List<uint> pointIds = new List<uint>();
							pointIds.Add( passablePoints[ 0 ].pointId );
							openChara.openedPointIdsDic.Add( MasterTutorialDriver.OPEN_INFO_KEY, pointIds );
						}
					}
					break;
				// Same opening as for a move range, but the tags come straight from values[0], and
				// nothing is recorded without a character.
				case OPEN_INFO:
					if( !realPlayerCharas.ContainsKey( realPlayer.name ) ) continue;
					List<string> passableTags = MasterTutorialRealPlayer.tagsToList( realPlayer.values[ 0 ] );
					// 開ける
					foreach( string passableTag in passableTags ) {
						List<DungeonPoint> passablePoints = floor.getPointsByTag( passableTag );
						if( passablePoints.Count == 0 ) continue;
						RealPlayerCharacter openChara = realPlayerCharas[ realPlayer.name ] as RealPlayerCharacter;
						if( openChara.openedPointIdsDic.ContainsKey( MasterTutorialDriver.OPEN_INFO_KEY ) ) {
							openChara.openedPointIdsDic[ MasterTutorialDriver.OPEN_INFO_KEY ].Add( passablePoints[ 0 ].pointId );
						} else {
							List<uint> pointIds = new List<uint>();
							pointIds.Add( passablePoints[ 0 ].pointId );
							openChara.openedPointIdsDic.Add( MasterTutorialDriver.OPEN_INFO_KEY, pointIds );
						}
					}
					break;

			}
		}
	}

	/// <summary>
	/// Holds one group's header, row, key and inner table from the first load pass so the second
	/// pass can fill that table.
	/// </summary>
	private class MasterTutorialRealPlayerInfo
	{
		private CSVObj.Row _header;
		private CSVObj.Row _row;
		private uint _key;
		private Hashtable _table;

		public MasterTutorialRealPlayerInfo( CSVObj.Row header, CSVObj.Row row, uint key, Hashtable table )
		{
			_header = header;
			_row = row;
			_key = key;
			_table = table;
		}

		public CSVObj.Row header
		{
			get {
				return _header;
			}
		}

		public CSVObj.Row row
		{
			get {
				return _row;
			}
		}

		public uint key
		{
			get {
				return _key;
			}
		}

		public Hashtable table
		{
			get {
				return _table;
			}
		}
	}
}
