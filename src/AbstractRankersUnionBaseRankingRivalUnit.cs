
/// <summary>
/// A player unit for a ranking rival that never waits for loading. It replaces the avatar used at
/// load time with one built from the ranking ID and the grade of the character's displayed rank in
/// the given season.
/// </summary>
public abstract class AbstractRankersUnionBaseRankingRivalUnit<T> : AbstractRankersUnionBasePlayerUnit<T> where T : class, IRankersUnionBasePlayerUnit {

/** fields */
	private RankingSeason _season;
	private uint _rankingId;



/** accessor */
	// ランキングID
	public uint rankingId{
		get{
			return _rankingId;
		}
	}

	// 読み込み待ち
	public override bool isWaitLoading{
		get{
			return false;
		}
	}

	// アバター情報
	protected override AbstractCharacter.Avatar avatarInfo{
		get{
			return MasterAvatarDriver.createAvatarByRankingGrade( character.avatar, _rankingId, RankingGrade.getByRank( _season, character.getRanking( _rankingId ).displayRank ) );
		}
	}



/** 初期化 */
	public AbstractRankersUnionBaseRankingRivalUnit( AbstractPlayer player, AbstractCharacter character, RankingSeason season, uint rankingId, Callback onClick ) : base( player, character, onClick ){

		// These fields are assigned after the base constructor; avatarInfo reads them only once
		// init starts loading.
		_season		= season;
		_rankingId	= rankingId;
	}
}
