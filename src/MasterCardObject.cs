/*
 * Draws one MasterCard as a card face: a frame sprite chosen from type and rarity, an optional
 * rarity effect, the name, and one group of child objects per display type, with the main picture
 * loaded asynchronously. updateCardInfo is the entry point. It runs setCardFrame first, then
 * either setupInvalidCard for null or setupValidCard, which picks a setter from the
 * _setCardWithType table built in Awake. Each setter first hides every non-common group except its
 * own through setEnabledAllObjectWithoutCommon, then shows its own group. setMainImage shows
 * _fastLoadImage in place of the target texture while loading, keeps the request in _imageHdl, and
 * releases the previous request; OnDestroy releases the last one.
 */
using System.Collections;
using System.Collections.Generic;
using static LocaleDef;
using static MasterLocale;
using UnityEngine;
using GRADE = MasterClass.GRADE;


/// <summary>
/// マスターカードの情報を表示するクラスの基底クラス
/// </summary>
public class MasterCardObject : MonoBehaviour {
	public const string CANT_USE_CARD_IMAGE = "invalidCard";
	public const string ALL_RANGE_STRING = "ALL";
	public const string POINT_SPRITE_NAME = "Attribute_10001";
	public const string AREA_SPRITE_NAME  = "Attribute_10002";
	public const string BURST_FRAME_IMAGE_PREFIX = "burstCard";
	public const string BURST_VALUE_NAME = "BET";
	protected const int INVALID_CARD_IMAGE_SIZE = 0;		// 無効な値を示す時の画像のサイズ


	// カードのタイプに対応する枠の名前
	private static readonly Hashtable CARD_FRAME_IMAGE_NAME_LIST = new Hashtable() {
		{ MasterCard.TYPE.MOVE, "moveCard" },
		{ MasterCard.TYPE.SOLO, "soloCard" },
		{ MasterCard.TYPE.COOP, "coopCard" },
		{ MasterCard.TYPE.BATTLE, "battleCard" },
		{ MasterCard.TYPE.FORMATION, "FormationCard" },
	};

	// カードのタイプに対応する画像が格納されているディレクトリ
	private static readonly Hashtable CARD_IMAGE_DIRECTORYS = new Hashtable() {
		{ MasterCard.TYPE.MOVE, "Move/" },
		{ MasterCard.TYPE.SOLO, "Solo/" },
		{ MasterCard.TYPE.COOP, "Coop/" },
		{ MasterCard.TYPE.BATTLE, "Battle/" },
		{ MasterCard.TYPE.FORMATION, "Formation/" },
	};

	/// <summary>
	/// Indexed by card.soloCategory, so valid categories are 0 to 3.
	/// </summary>
	public static readonly CARD[] SOLO_CATEGORY_NAME_LIST = new CARD[4] {
		CARD.SOLO_0, CARD.SOLO_1, CARD.SOLO_2, CARD.SOLO_3
	};
	/// <summary>
	/// Indexed by card.coopTargetRange, so valid ranges are 0 to 2.
	/// </summary>
	public static readonly CARD[] COOP_TARGET_RANGE_LIST = new CARD[3] {
		CARD.TARGET_RANGE_NEARBY, CARD.TARGET_RANGE_FRONT, CARD.TARGET_RANGE_ALL
	};

	// レアリティに対応する追加枠表示の色
	protected static readonly Hashtable RARITY_ADDITIONAL_FRAME = new Hashtable() {
		{ CardRarity.TYPE.SSRARE, new Color(210.0f / 255.0f, 250.0f / 255.0f, 1.0f ) },
		{ CardRarity.TYPE.URARE,  new Color(1.0f, 1.0f, 120.0f / 255.0f) },
	};



	[SerializeField]
	private GameObject	_commonGo = null;		// 共通枠

	[SerializeField]
	private UISprite		_effect = null;			// Ssruare以上の場合、カードの下に出るエフェクト

	[SerializeField]
	protected UISprite	_frame = null;			// 枠

	[SerializeField]
	protected UILabel	_name = null;			// 名前

	[SerializeField]
	private UITexture	_fastLoadImage = null;	// 初回表示におけるダミーの画像

	/// <summary>
	/// Null before the first image, then the UITexture last targeted by setMainImage, or
	/// _fastLoadImage after an invalid card or a failed load; setCardColor and the load callback
	/// colour this texture.
	/// </summary>
	private UITexture _curImage = null;			// 現在表示しているメインの画像


	// 影響
	[SerializeField]
	private GameObject	_influenceGo = null;	// 影響する値

	// バトル
	[SerializeField]
	private GameObject	_battleGo = null;		// バトルカードオブジェクト

	[SerializeField]
	private UISprite	_battleAttribute = null;// 属性

	[SerializeField]
	private UITexture	_battleCardImage = null;// カードのイメージ

	[SerializeField]
	private GameObject	_battleRarityGp = null;	// レアリティオブジェクト

	/// <summary>
	/// In dispRarity element i is shown when i is below the rarity value divided by 100; null
	/// entries are skipped.
	/// </summary>
	[SerializeField]
	private GameObject[]	_battleRaritys = null;	// レアリティオブジェクト(BP替わり)

	[SerializeField]
	private UISprite	_battleGrade = null;	// グレード表示

	[SerializeField]
	private UISprite _battleType = null;	// スキルカードタイプ(戦闘終了際、殲滅を表示するなど)


	// バースト
	[SerializeField]
	private GameObject _burstGo = null;     // バーストカードオブジェクト

	[SerializeField]
	private UITexture _burstCardImage = null;// カードのイメージ


	// アシスト
	[SerializeField]
	private GameObject _assistGo = null;    // アシストカードオブジェクト

	[SerializeField]
	private UITexture _assistCardImage = null;// カードのイメージ


	// 移動
	[SerializeField]
	private GameObject	_moveGo = null;			// 移動カードオブジェクト

	[SerializeField]
	private UITexture	_moveCardImage = null;	// カードの画像


	// ソロ
	[SerializeField]
	private GameObject _soloGo = null;		// ソロカードオブジェクト

	[SerializeField]
	private UITexture _soloCardImage = null;// カードの画像

	[SerializeField]
	private UILabel _soloName = null;// カードの名前表示(範囲)


	// 協力(コープ)
	[SerializeField]
	private GameObject _coopGo = null;		// 協力カードオブジェクト

	[SerializeField]
	private UITexture _coopCardImage = null;// カードの画像

	[SerializeField]
	private GameObject _coopRarityGp = null;	// レアリティオブジェクト

	[SerializeField]
	private GameObject[] _coopRaritys = null;	// レアリティオブジェクト(BP替わり)

	[SerializeField]
	private UISprite _coopGrade = null;	// 表示対象(のレアリティもしくはグレード)

	[SerializeField]
	private UILabel _coopName = null;		// 範囲表示用の名前


	// 共通陣形管理
	[SerializeField]
	private GameObject _formationGo = null;// カードコマンド用の物(ユニット詳細等々)
	

	// カードに応じた表示処理を保持しておく
	private Dictionary<MasterCard.TYPE, System.Action<MasterCard, GRADE?>> _setCardWithType;

	// 実際に入力されているデータ
	private MasterCard _card = null;
	/// <summary>
	/// The card last passed to updateCardInfo, which may be null.
	/// </summary>
	public MasterCard masterCardData { get { return _card; } }

	// 表示したカードの情報(_curImageが表示し終えたかどうか)
	private bool _onLoaded = false;
	/// <summary>
	/// False from the start of each setMainImage until its callback runs for the image still
	/// wanted; it becomes true even when the load failed.
	/// </summary>
	public bool onLoaded {
		get { return _onLoaded; }
	}


	// リソースハンドル
	private IHandle _imageHdl = null;



	//----------------------------------------------------------------------
	// PUBLIC
	//----------------------------------------------------------------------
	// カードの情報をセットする
	public void updateCardInfo( MasterCard card, GRADE? grade = null )
	{
		// Must be stored before setCardFrame, because the frame name, postfix, rarity effect and
		// battle type all read _card.
		_card = card;
		// カードの枠を変更(共通枠として)
		setCardFrame();

		// 無効なカード？
		if( card == null )
		{
			// 共通の物以外を非表示状態にする
			setupInvalidCard();
		}
		// 表示可能なカードか…
		else {
			// 表示する
			setupValidCard( card, grade );
		}
	}



	public void setCardColor( Color color ) {
		_frame.color = color;
		// No card image is shown yet (an item's image, say): the image takes the frame's colour when it loads
		if( _curImage == null ) { return; }
		_curImage.color = color;
	}



	// 現在のカード情報から、共通枠を含む外見を作成するためのフレーム名を取得
	public string getFrameNameBase()
	{
		// nullの場合は無効なカードの画像
		if( _card == null ) { return CANT_USE_CARD_IMAGE; }

		MasterCard.TYPE cardType = _card.type;
		Sys.assert( CARD_FRAME_IMAGE_NAME_LIST.ContainsKey( cardType ), "There is not added type. : " + cardType );

		// 見つからない場合は無効なカードの画像
		if( !CARD_FRAME_IMAGE_NAME_LIST.ContainsKey( cardType ) ) { return CANT_USE_CARD_IMAGE; }


		// バトルカードの場合、スキルかバーストかで枠が変わる
		if( cardType == MasterCard.TYPE.BATTLE || cardType == MasterCard.TYPE.FORMATION ) {
			// Formation cards take the frame name from their own data. Skill cards use the table
			// entry, and burst cards use the burst prefix; setCardFrame still appends the rarity
			// postfix to each.
			if( cardType == MasterCard.TYPE.FORMATION ) {
				MasterFormationCard fCard = _card as MasterFormationCard;
				Sys.assert( fCard != null, "error" );
				return fCard.frameImageName;
			}
			// スキル枠かバースト枠か判定
			MasterBattleCard battleCard = _card as MasterBattleCard;
			Sys.assert( battleCard != null, "error" );
			// スキルカード
			if( battleCard.battleCardType == MasterBattleCard.BATTLE_CARD_TYPE.SKILL ) {
				return getFrameNameByList( cardType );
			}
			// バーストカード
			else
			{
				return BURST_FRAME_IMAGE_PREFIX;
			}
		}

		// それ以外の場合はlistから
		return getFrameNameByList( cardType );
	}



#region PROTECTED

	/// <summary>
	/// Display groups for setEnabledAllObjectWithoutCommon, separate from MasterCard.TYPE: battle
	/// splits into BATTLE (skill) and BURST, and NONE hides every group.
	/// </summary>
	protected enum TYPE
	{
		NONE = 0,
		MOVE,
		SOLO,
		COOP,
		BATTLE,
		BURST,
		FORMATION,
		ASSIST,
	}



	// インスタンスの取得
	protected virtual void Awake()
	{
		Sys.assert( _commonGo				!= null, "CommonGo is null." );
		Sys.assert( _effect					!= null, "effect is null." );
		Sys.assert( _frame					!= null, "frame is null." );
		Sys.assert( _name					!= null, "name is null." );
		Sys.assert( _fastLoadImage			!= null, "fastLoadImage is null." );
		Sys.assert( _influenceGo			!= null, "influenceGo is null." );
		Sys.assert( _battleGo				!= null, "battleGo is null." );
		Sys.assert( _battleAttribute		!= null, "battleAttribute is null." );
		Sys.assert( _battleCardImage		!= null, "battleCardImage is null." );
		Sys.assert( _battleRarityGp			!= null, "battleRarityGp is null." );
		Sys.assert( _battleRaritys			!= null, "battleRaritys is null." );
		Sys.assert( _battleGrade			!= null, "battleGrade is null." );
		Sys.assert( _battleType				!= null, "battleType is null." );
		Sys.assert( _burstGo				!= null, "burstGo is null." );
		Sys.assert( _burstCardImage			!= null, "burstCardImage is null." );
		Sys.assert( _assistGo				!= null, "assistGo is null." );
		Sys.assert( _assistCardImage		!= null, "assistCardImage is null." );
		Sys.assert( _moveGo					!= null, "moveGo is null." );
		Sys.assert( _moveCardImage			!= null, "moveCardImage is null." );
		Sys.assert( _soloGo					!= null, "soloGo is null." );
		Sys.assert( _soloCardImage			!= null, "soloCardImage is null." );
		Sys.assert( _soloName				!= null, "soloName is null." );
		Sys.assert( _coopGo					!= null, "coopGo is null." );
		Sys.assert( _coopCardImage			!= null, "coopCardImage is null." );
		Sys.assert( _coopRarityGp			!= null, "coopRarityGp is null." );
		Sys.assert( _coopRaritys			!= null, "coopRaritys is null." );
		Sys.assert( _coopGrade				!= null, "coopGrade is null." );
		Sys.assert( _coopName				!= null, "coopName is null." );
		// Both tables must have one entry per MasterCard.TYPE member; adding a type needs entries
		// there and in _setCardWithType.
		Sys.assert( CARD_IMAGE_DIRECTORYS	.Count == EnumExtension.Length<MasterCard.TYPE>(), "Card image directory def error" );
		Sys.assert( CARD_FRAME_IMAGE_NAME_LIST.Count == EnumExtension.Length<MasterCard.TYPE>(), "Card frame name def error" );
		Sys.assert( _formationGo			!= null, "formationGo is null." );


		// Dispatch table keyed by card type; setupValidCard asserts the key exists before calling
		// it.
		_setCardWithType = new Dictionary<MasterCard.TYPE, System.Action<MasterCard, GRADE?>> () {
			{ MasterCard.TYPE.MOVE,		setMoveCard },
			{ MasterCard.TYPE.SOLO,		setSoloCard },
			{ MasterCard.TYPE.COOP,		setCoopCard },
			{ MasterCard.TYPE.BATTLE,	setBattleCard },
			{ MasterCard.TYPE.FORMATION,setFormationCard },
		};
	}


	protected virtual void OnDestroy()
	{
		unloadImage();
	}



	// 共通カードフレームの変更
	// カードによって枠の画像が異なるため、そこの表示を変更する。
	protected void setCardFrame()
	{
		// For example a move card becomes "moveCard_" followed by its rarity's integer value.
		_frame.spriteName = this.getFrameNameBase() + this.getFrameNamePostfix();

		// レアリティによるオプション枠の色を変える
		setCardRarityEffect();

		// バトルカードだったら、カードタイプを表示する
		setBattleCardType( _card as MasterBattleCard );
	}


	// カードレアリティに応じたエフェクトを指定
	private void setCardRarityEffect()
	{
		// NULLもしくはURare以下ならエフェクトを非表示にしておく
		bool isEffectEnable = ( ( _card != null ) && ( RARITY_ADDITIONAL_FRAME.ContainsKey( _card.rarity.type ) ) );
		_effect.gameObject.SetActive( isEffectEnable );

		if( !isEffectEnable ) {
			return;
		}

		_effect.color = ( Color )RARITY_ADDITIONAL_FRAME[_card.rarity.type];
	}


	// バトルカードタイプを指定する
	private void setBattleCardType( MasterBattleCard card ) {
		// Other cards, burst ones included, leave the _battleType sprite as it was.
		if( card == null ) { return; }

		// スキルカードでなければ、終了
		if( card.battleCardType != MasterBattleCard.BATTLE_CARD_TYPE.SKILL ) { return; }

		_battleType.spriteName = card.battleDispType;
	}

	// 無効なカードを表示する
	protected virtual void setupInvalidCard()
	{
		// The placeholder becomes the current image, sized 0 by 0; the NONE call below turns it on
		// again through setEnableFormationObject(false), so it is active but takes no space.
		_curImage = _fastLoadImage;

		_curImage.width = INVALID_CARD_IMAGE_SIZE;
		_curImage.height = INVALID_CARD_IMAGE_SIZE;

		setEnabledCommonObject( false );
		setEnabledAllObjectWithoutCommon( false, TYPE.NONE );

		// 共通枠と枠だけは表示
		_commonGo.SetActive( true );
		_frame.gameObject.SetActive( true );
	}


	// 有効なカードを表示する
	protected void setupValidCard( MasterCard card, GRADE? grade = null )
	{
		// 名前を変更
		_name.text = card.name;

		// 共通の物を表示する
		setEnabledCommonObject( true );

		// モードごとの表示
		Sys.assert( _setCardWithType.ContainsKey( card.type ), "Ivalid key. : " + card.type );
		// カードのタイプに応じた表示処理を行う
		_setCardWithType[card.type]( card, grade );
    }
 



	// 移動カードとしてセットアップ
	private void setMoveCard( MasterCard card, GRADE? grade )
	{
		setEnabledAllObjectWithoutCommon( false, TYPE.MOVE );
		setEnabledMoveObject( true );
		setMainImage( _moveCardImage, ( string )CARD_IMAGE_DIRECTORYS[MasterCard.TYPE.MOVE], card.image );
	}



	// ソロカードとしてセットアップ
	private void setSoloCard( MasterCard card, GRADE? grade )
	{
		setEnabledAllObjectWithoutCommon( false, TYPE.SOLO );
		setEnabledSoloObject( true );

		// テーブル化しようとしていたかっただけ。consts12もあり得るので、増えた場合は別途検討。
		Sys.assert( SOLO_CATEGORY_NAME_LIST.Length > card.soloCategory, "Not defind category." + card.soloCategory );
		// The label text is looked up in the master locale data by the category's key.
		_soloName.text = SingletonBase<DataManager>.getInstance().masterLocale.get( SOLO_CATEGORY_NAME_LIST[(int)card.soloCategory] ).msg;

		setMainImage( _soloCardImage, ( string )CARD_IMAGE_DIRECTORYS[MasterCard.TYPE.SOLO], card.image );
	}



	// コープカードとしてセットアップ
	private void setCoopCard( MasterCard card, GRADE? grade )
	{
		setEnabledAllObjectWithoutCommon( false, TYPE.COOP );
		setEnabledCoopObject( true );

		// テーブル化しようとしていたかっただけ。consts12もあり得るので、増えた場合は別途検討。
		Sys.assert( COOP_TARGET_RANGE_LIST.Length > card.coopTargetRange, "Not defind targetRange." + card.coopTargetRange );
		_coopName.text = SingletonBase<DataManager>.getInstance().masterLocale.get( COOP_TARGET_RANGE_LIST[(int)card.coopTargetRange] ).msg;

		// NOTE : 仕様上「Urareの上が限界」となったが、今後増えると結局派生してしまうので一応共通化しておく。
		// 「NULL or 0以下」ならレアリティを、それ以外の場合は画像で設定
		dispRarity( _coopRarityGp, _coopRaritys, _coopGrade, card.rarity.type, grade );

		setMainImage( _coopCardImage, ( string )CARD_IMAGE_DIRECTORYS[MasterCard.TYPE.COOP], card.image );
	}



	// バトルカードとしてセットアップ
	private void setBattleCard( MasterCard card, GRADE? grade )
	{
		// 戦闘はスキル、バーストの2つがある
		MasterBattleCard battleCard = (MasterBattleCard)card;
		switch( battleCard.battleCardType ) {
			// A skill shows the BATTLE group and a burst the BURST group. Any other type only
			// asserts, so the groups from the previous card stay as they were.
			case MasterBattleCard.BATTLE_CARD_TYPE.SKILL: setEnabledAllObjectWithoutCommon( false, TYPE.BATTLE ); setEnabledBattleObject( true ); setupSkillCard( battleCard, grade ); break;
			case MasterBattleCard.BATTLE_CARD_TYPE.BURST: setEnabledAllObjectWithoutCommon( false, TYPE.BURST ); setEnabledBurstObject( true ); setupBurstCard( battleCard ); break;
			default: Sys.assert( false, "Unknown Battle Card Type. : " + battleCard.battleCardType ); break;
		}
	}



	// 陣形カードとしてセットアップ
	private void setFormationCard( MasterCard card, GRADE? grade )
	{
		setEnabledAllObjectWithoutCommon( false, TYPE.FORMATION );
		setEnableFormationObject( true );
		// Formation cards load no main image, so the last image target is hidden;
		// setEnableFormationObject(true) has already hidden the placeholder.
		if( _curImage != null ) { _curImage.gameObject.SetActive( false ); }
	}



	// バトルカード(スキル)としてセットアップ
	private void setupSkillCard( MasterBattleCard card, GRADE? grade )
	{
		_battleAttribute.enabled = true;
		_battleAttribute.spriteName = BattleAttr.getIconName( card.dispAttribute );

		// 「NULL or 0以下」ならレアリティを、それ以外の場合は画像で設定
		dispRarity( _battleRarityGp, _battleRaritys, _battleGrade, card.rarity.type, grade );

		setMainImage( _battleCardImage, ( string )CARD_IMAGE_DIRECTORYS[MasterCard.TYPE.BATTLE], card.image );
	}



	// バトルカード(バースト)としてセットアップ
	private void setupBurstCard( MasterBattleCard card )
	{
		// The attribute icon is hidden for bursts, which still load from the battle image
		// directory.
		_battleAttribute.enabled = false;
		_name.text = card.name;
		setMainImage( _burstCardImage, ( string )CARD_IMAGE_DIRECTORYS[MasterCard.TYPE.BATTLE], card.image );
	}
	


	// 共通の物を表示する
	protected virtual void setEnabledCommonObject( bool enabled )
	{
		_commonGo.SetActive( enabled );
		_frame.gameObject.SetActive( enabled );
		_name.gameObject.SetActive( enabled );
	}


	// 移動カードとしての表示を変更する
	protected virtual void setEnabledMoveObject( bool enabled )
	{
		_moveGo.SetActive( enabled );
		_moveCardImage.gameObject.SetActive( enabled );
	}



	// ソロカードとしての表示を変更する
	protected virtual void setEnabledSoloObject( bool enabled )
	{
		_soloGo.SetActive( enabled );
		_soloCardImage.gameObject.SetActive( enabled );
		// Influence is shared with coop, so any later coop call can undo this;
		// setEnabledAllObjectWithoutCommon sets it again afterwards.
		setEnabledInfluenceObject( enabled );
	}



	// 協力カードとしての表示を変更する
	protected virtual void setEnabledCoopObject( bool enabled )
	{
		_coopGo.SetActive( enabled );
		_coopCardImage.gameObject.SetActive( enabled );
		_coopName.gameObject.SetActive( enabled );
		setEnabledInfluenceObject( enabled );
	}


	// 影響カードとしての表示を変更する
	// この処理はコープ・ソロ・共通処理を纏めて無効化する場合がある
	protected virtual void setEnabledInfluenceObject( bool enabled ) {
		_influenceGo.SetActive( enabled );
	}


	// バトルカードとしての表示を変更する
	protected virtual void setEnabledBattleObject( bool enabled )
	{
		_battleGo.SetActive( enabled );
		_battleAttribute.gameObject.SetActive( enabled );
		_battleCardImage.gameObject.SetActive( enabled );
		_battleType.gameObject.SetActive( enabled );
	}



	// バーストカードとしての表示を変更する
	protected virtual void setEnabledBurstObject( bool enabled )
	{
		_burstGo.SetActive( enabled );
		_burstCardImage.gameObject.SetActive( enabled );
	}



	// アシストカードとしての表示を変更する
	protected virtual void setEnableAssistObject( bool enabled )
	{
		_assistGo.SetActive( enabled );
		_assistCardImage.gameObject.SetActive( enabled );
	}



	// 陣形カードとしての表示を変更する
	protected virtual void setEnableFormationObject( bool enabled )
	{
		_formationGo.SetActive( enabled );
		// The placeholder is shown exactly when the formation group is hidden.
		setEnabledFastLoadImage( !enabled );
	}



	// 共通以外の物を全て表示、非表示にする
	protected virtual void setEnabledAllObjectWithoutCommon( bool enabled, TYPE type )
	{
		// 基本は非表示で作成(無効なカード情報等)
		bool isMove = ( type == TYPE.MOVE );
		bool isSolo = ( type == TYPE.SOLO );
		bool isCoop = ( type == TYPE.COOP );
		bool isBattle = ( type == TYPE.BATTLE );
		bool isBurst  = ( type == TYPE.BURST );
		bool isAssist = ( type == TYPE.ASSIST );
		bool isFormation = ( type == TYPE.FORMATION );

		// コープもソロも共通の影響値群を表示するので
		bool isInfluence = ( isCoop || isSolo );

		setEnabledMoveObject( enabled || isMove );
		setEnabledSoloObject( enabled || isSolo );
		setEnabledCoopObject( enabled || isCoop );
		setEnabledInfluenceObject( enabled || isInfluence );
		setEnabledBattleObject( enabled || isBattle );
		setEnabledBurstObject( enabled || isBurst );
		setEnableAssistObject( enabled || isAssist );
		// This call comes last, so _fastLoadImage ends up active for every type except FORMATION.
		setEnableFormationObject( enabled || isFormation );
	}



	// メインの画像を変更する
	protected void setMainImage( UITexture texture, string dir, string imageName )
	{
		// 同じカードを表示中なら何もしない
		if( isMatchCurTexture( texture, imageName ) ) { return; }

		// The target is recorded before the request starts, so the callback and setCardColor act
		// on it.
		_curImage = texture;

		// 読み込んでいる間は一時的な画像を表示しておく
		// 画像の配置などは移動や回転をしてしまっている場合あり得るので、変えておく
		_fastLoadImage.gameObject.SetActive( true );
		// The placeholder copies the target's size and world position, because targets may have
		// been moved.
		_fastLoadImage.width  = _curImage.width;
		_fastLoadImage.height = _curImage.height;
		_fastLoadImage.transform.position = _curImage.transform.position;

		// Releases the previous request before starting a new one, so each object holds at most
		// one handle.
		unloadImage ();

		// 読み込みを開始したら、終わるまでは表示されない
		_onLoaded = false;

		string path = PathDef.getPath( PathDef.TYPE.CARD_IMAGE ) + dir + imageName;

		// 読み込みが終わっていないなら取得しておいて、終わったらテクスチャを変更
		_imageHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>( path, ( tex ) => {
			// Unity's overloaded equality reports a destroyed component as null, so a load that
			// finishes after destruction touches nothing.
			if(this == null) {
				return;
			}
			
			// マスターデータNULLなら終了しているので置かない
			if( _card == null ) { return; }

			// 読み込みが終わる前に、表示画像が切り替わっていたら何もしない
			if( _card.image != imageName ) { return; }

			// テクスチャのロード失敗の事があるため、その場合は無効なカードの表示を続ける
			if( tex == null ) {
				// On failure the target is hidden and the placeholder becomes current, so the card
				// keeps the placeholder look.
				_curImage.gameObject.SetActive( false );
				_curImage = _fastLoadImage;
			} else {
				_curImage.mainTexture = tex;
				// Takes the frame's colour, so a setCardColor call made before the load finished
				// still applies.
				_curImage.color = _frame.color;
			}
			_onLoaded = true;
		}, ResourceManager.IMPORTANCE.CARD_ICON_CACHE, NetworkRequest.PRIORITY.MIDDLE0, false );
	}

	// リソース開放
	private void unloadImage()
	{
		if( _imageHdl == null ) { return; }
		ResourceManager instance = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// 非破棄型の場合、通信中にシーンが破棄されると存在しない可能性がある
		if( instance == null ) { return; }
		instance.unload( _imageHdl );
		// Cleared so a second call, such as from OnDestroy, does nothing.
		_imageHdl = null;
	}



	// レアリティ表示
	private void dispRarity( GameObject rarityGp, GameObject[] rarityGos, UISprite gradeSprite, CardRarity.TYPE cardRarity, GRADE? grade )
	{
		bool isDispRarity = ( grade == null );
		rarityGp.SetActive( isDispRarity );
		gradeSprite.gameObject.SetActive( !isDispRarity );
		if( isDispRarity )
		{
			// If the rarity's integer value is 300, this is 3 and elements 0 to 2 are shown, the
			// rest hidden; values below 100 show none.
			int gacha_rarity = (int)cardRarity / 100;

			for( int i = 0; i < rarityGos.Length; ++i )
			{
				GameObject obj = rarityGos[i];
				if( obj == null ) { continue; }
				obj.SetActive( ( i < gacha_rarity ) );
			}
		}
		else
		{
			// The cast is safe here because grade is non-null in this branch.
			gradeSprite.spriteName = MasterClass.getGradeParam( (GRADE)grade ).imageName;
		}
	}



	// メインの画像が現在と同じかどうか
	private bool isMatchCurTexture( UITexture mainImage, string imageName )
	{
		// 現在の画像がNULL(初回取得)なのか、現在のテクスチャがnullか、テクスチャ名が異なるかどうかで、trueを返す
		if( _curImage == null )						{ return false; }
		if( _curImage != mainImage )				{ return false; }
		if( _curImage.mainTexture == null )			{ return false; }
		// Matches only when the same target already holds a texture whose asset name equals
		// imageName, which skips a redundant reload.
		if( _curImage.mainTexture.name != imageName ) { return false; }
		return true;
	}



	// 枠の画像名を取得
	private string getFrameNameByList( MasterCard.TYPE type )
	{
		// A missing type gives an empty name rather than throwing.
		if( !CARD_FRAME_IMAGE_NAME_LIST.ContainsKey( type ) ) { return string.Empty; }
		return CARD_FRAME_IMAGE_NAME_LIST[type] as string;
	}


	// カード枠の名前の接尾辞を取得する
	private string getFrameNamePostfix()
	{
		// 表示カード情報がNULLなら空文字
		if( _card == null ) { return string.Empty; }
		// For example a rarity whose integer value is 300 gives "_300".
		return "_" + ( int )_card.rarity.type;
	}



	// 初回表示における一時的な画像をオンオフする
	protected void setEnabledFastLoadImage( bool enabled ) {
		_fastLoadImage.gameObject.SetActive( enabled );
	}


#endregion PROTECTED
}
