/*
 * Shows one card slot in the UI and switches its widgets between move, solo, coop, battle skill,
 * burst, formation and assist layouts. A caller passes a Card or PossessionCard to updateCardInfo,
 * which stores it in _card, runs the base overload, and then either resets the slot to the invalid
 * state or calls the per-type setter from the table built in Awake. The type setters hide the
 * other type groups through setEnabledAllObjectWithoutCommon, turn on their own group, and then
 * fill labels and sprites. Class emblems are read from _card when a group is toggled, so _card
 * must be set before any setter runs. The formation emblem texture loads asynchronously, and its
 * handle is released when it is replaced or the object is destroyed.
 */
using UnityEngine;

public class CardObject : MasterCardObject
{
	public const string FORMATIONCARD_PARTS_NAME = "FormationCardParts"; 
	public const string FORMATIONCARD_NUMICON_NAME = "AttributeFormNum_0";

	public const string FORMATIONCARD_BULLETICON_NAME = "AttributeForm_0"; 

	/// <summary>
	/// Maps a formation card's frameImageName to the infix used in its frame sprite name. A key
	/// that is missing returns null from the Hashtable, and string concatenation treats that null
	/// as empty.
	/// </summary>
	public static readonly System.Collections.Hashtable FORMATION_CARD_TYPE_STRING = new System.Collections.Hashtable()
	{
		{"FormationCardAtk", "Atk_"},
		{"FormationCardDef", "Def_"}
	};

	//----------------------------------------------
	// serialize variables.
	//----------------------------------------------
	[SerializeField]
	private UILabel _reload = null;

	[SerializeField]
	private UISprite _lockSprite = null;

	[SerializeField]
	private UISprite _constraintSprite = null;
	
	[SerializeField]
	private ClassImage _classEmblem = null;

	[SerializeField]
	private UILabel _noEffectstring = null;

	[SerializeField]
	private UILabel _more = null;

	[SerializeField]
	private UILabel _influenceArea = null;

	[SerializeField]
	private UISprite _influenceAttribute = null;

	[SerializeField]
	private UILabel _battleValue = null;

	[SerializeField]
	private UILabel _battleValueRandom = null;

	[SerializeField]
	private UISprite _battleRandomSprite = null;

	[SerializeField]
	private UISprite _battleSubSkillIcon = null;

	[SerializeField]
	private UILabel _burstValue = null;

	[SerializeField]
	private UILabel _assistValue = null;

	[SerializeField]
	private UILabel _level = null;

	[SerializeField]
	private UIWidget _assistCardImageSize = null;

	[SerializeField]
	private UITexture _assistCharacterImage = null;

	[SerializeField]
	private ClassImage _assistClassEmblem = null;

	[SerializeField]
	private UISprite _assistGrade = null;

	[SerializeField]
	private UILabel _step = null;

	[SerializeField]
	private UILabel _coopName02 = null;

	[SerializeField]
	private UISprite _formationParts = null;

	[SerializeField]
	private UISprite _formationIcon = null;

	[SerializeField]
	private UILabel _formationDesc = null;

	[SerializeField]
	private UILabel _formationDescRandom = null;

	[SerializeField]
	private UISprite _formationRandomSprite = null;

	[SerializeField]
	private UISprite[] _formationBullets = null;

	[SerializeField]
	private UITexture _formationClassEmblem = null;

	[SerializeField]
	private TweenersPlayer _cylinderTpl = null;

	/// <summary>
	/// Tint applied to every widget in _changeColorWidgets by changeSelect when the slot is
	/// selected. _unselectColor is used when it is not.
	/// </summary>
	[SerializeField]
	private UnityEngine.Color _selectColor = Color.white;

	[SerializeField]
	private UnityEngine.Color _unselectColor = Color.gray;

	[SerializeField]
	private UIWidget [] _changeColorWidgets = null;

	//----------------------------------------------
	// member variables.
	//----------------------------------------------
	System.Collections.Generic.Dictionary<MasterCard.TYPE, System.Action<Card>> _setCardWithType = null;

	private Card _card = null;

	/// <summary>
	/// Starts true, so a first changeSelect(true) does nothing and the widgets keep their authored
	/// colors until changeSelect(false) is called.
	/// </summary>
	private bool _prevSelected = true;

    /// <summary>
    /// Handle of the formation emblem texture currently held. It is null when nothing is loaded.
    /// </summary>
    private IHandle _formationEmblemHdl = null;
    
	//----------------------------------------------
	// accessor.
	//----------------------------------------------
	public Card cardData { get { return this._card; }}

	/// <summary>
	/// Passing the same non-null card again returns at once. A null card is always processed, so
	/// the slot can be cleared repeatedly.
	/// </summary>
	public void updateCardInfo( Card card, MasterClass.GRADE? grade = null )
	{
		if( null != card && this._card == card )
			return;

		this._card = card;

		// The base overload is given the card's m value, or null, before the type-specific layout
		// runs, so the type setters can override what it sets.
		this.updateCardInfo(_card != null ? _card.m : null, grade);

		if( null == card )
			this.setupInvalidCard();
		else
			this.setupValidCard(card);
	}
		

	/// <summary>
	/// Grade is forwarded only when posType is CLASS; every other possession type passes null.
	/// </summary>
	public void updateCardInfo(PossessionCard card, MasterClass.GRADE? grade = null)
	{
		if( null == card )
		{
			this.updateCardInfo((Card)null, grade);
			return;
		}

		this.updateCardInfo(
			card.data,
			card.posType == PossessionCard.TYPE.CLASS ? grade : null
		);

		// This runs after the type setup, so it replaces any reload text that setup wrote. While
		// reloading is off, the remaining count is formatted into a localized message: for
		// example, reload 5 and nextReloadOff 2 insert "3".
		this._reload.text = card.isReloadingOff ? string.Format(
			SingletonBase<DataManager>.getInstance().masterLocale.get(
				LocaleDef.CARD.CARD_MESSAGE_000165
			).msg,
			(card.data.reload - card.nextReloadOff).ToString()
		) : card.data.reload.ToString();
	}

	public void updateAssistCardInfo( AbstractCharacter character, Texture avatarIcon )
	{
		// Clearing _card hides the normal class emblem, because setEnabledClassEmblem finds no
		// card. It also means the next updateCardInfo call is never skipped as a repeat.
		this._card = null;
		this.setupAssistCard(character, avatarIcon);
	}

	public void halfRotationCylinder()
	{
		this._cylinderTpl.playStartTweenerList();
	}

	public void setLock( bool enable )
	{
		this._lockSprite.gameObject.SetActive(enable);
	}

	public void setConstraint( bool enable )
	{
		this._constraintSprite.gameObject.SetActive(enable);
	}

	/// <summary>
	/// An empty string hides both the message label and the _more label. A null argument throws,
	/// because Equals is called on it.
	/// </summary>
	public void setNoEffectString(string noEffectString)
	{
		if( noEffectString.Equals( string.Empty ) )
		{
			this._noEffectstring.gameObject.SetActive( false );
			this._more.gameObject.SetActive( false );
		}
		else
		{
			this._noEffectstring.text = noEffectString;
			this._noEffectstring.gameObject.SetActive( true );
			this._more.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Does nothing when the state has not changed. The new state is still recorded when no widget
	/// array is assigned.
	/// </summary>
	public void changeSelect( bool selected )
	{
		if( this._prevSelected == selected )
			return;

		this._prevSelected = selected;

		if( null == this._changeColorWidgets )
			return;

		Color targetColor = selected ? this._selectColor : this._unselectColor;

		for( int i = 0; i < this._changeColorWidgets.Length; ++i )
		{
			// Null entries in the array are skipped. Each remaining widget gets the color, and so
			// does any UIButton on the same object, so its hover and press states match.
			if( null == this._changeColorWidgets[i] )
				continue;

			this._changeColorWidgets[i].color = targetColor;
			UIButtonUtils.setAllColor( this._changeColorWidgets[i].GetComponent<UIButton>(),targetColor );
		}
	}

	protected override void Awake()
	{
		base.Awake();

		//----------------------------------------------
		// Nullチェック.
		//----------------------------------------------
		Sys.assert( this._reload, "reload is null." );
		Sys.assert( this._lockSprite, "lockSprite is null." );
		Sys.assert( this._constraintSprite, "constraintSprite is null." );
		Sys.assert( this._classEmblem, "classEmblem is null." );
		Sys.assert( this._noEffectstring, "noEffectstring is null." );
		Sys.assert( this._more, "more is null." );
		Sys.assert( this._influenceArea, "influenceArea is null." );
		Sys.assert( this._influenceAttribute, "influenceAttribute is null." );
		Sys.assert( this._battleValue, "battleValue is null." );
		Sys.assert( this._battleValueRandom, "battleValueRandom is null." );
		Sys.assert( this._battleRandomSprite, "battleRandomSprite is null." );
		Sys.assert( this._burstValue, "burstValue is null." );
		Sys.assert( this._assistValue, "assistValue is null." );
		Sys.assert( this._level, "level is null." );
		Sys.assert( this._assistCardImageSize, "assistCardImageSize is null." );
		Sys.assert( this._assistCharacterImage, "assistCharacterImage is null." );
		Sys.assert( this._assistClassEmblem, "assistClassEmblem is null." );
		Sys.assert( this._assistGrade, "assistGrade is null." );
		Sys.assert( this._step, "step is null." );
		Sys.assert( this._coopName02, "coopName02 is null." );
		Sys.assert( this._formationParts, "formationParts is null." );
		Sys.assert( this._formationIcon, "formationIcon is null." );
		Sys.assert( this._formationDesc, "formationDesc is null." );
		Sys.assert( this._formationBullets != null, "formationBullets is null." );
		Sys.assert( this._formationClassEmblem, "formationClassEmblem is null." );
		Sys.assert( this._cylinderTpl, "cylinderTpl is null." );
		Sys.assert( this._formationDescRandom != null, "formationDescRandom is null." );
		Sys.assert( this._formationRandomSprite != null, "formationRandomSprite is null." );

		// Battle cards are split into skill and burst later, inside setBattleCard, so BATTLE needs
		// only one entry here.
		this._setCardWithType = new System.Collections.Generic.Dictionary<MasterCard.TYPE, System.Action<Card>>
		{
			{ MasterCard.TYPE.MOVE, this.setMoveCard },
			{ MasterCard.TYPE.SOLO, this.setSoloCard },
			{ MasterCard.TYPE.COOP, this.setCoopCard },
			{ MasterCard.TYPE.BATTLE, this.setBattleCard },
			{ MasterCard.TYPE.FORMATION, this.setFormationCard }
		};

		// Starts every instance in the invalid-card state, so no stale layout shows before the
		// first updateCardInfo call.
		this.setupInvalidCard();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Releases any formation emblem texture still held, so the handle does not outlive this
		// object.
		this.unloadFormationEmblem();
	}

	private void setupValidCard( Card card )
	{
		// The reload text and the common group are set before dispatch. The type setters may then
		// overwrite the text, as the formation and burst setters do.
		this._reload.text = card.reload.ToString();

		this.setEnabledCommonObject( true );

		Sys.assert(
			this._setCardWithType.ContainsKey( this._card.m.type ),
			"Ivalid key. : " + this._card.m.type
		);

		// The indexer throws KeyNotFoundException for a type with no entry if execution gets past
		// the assert.
		this._setCardWithType[ card.m.type ]( this._card );
	}

	protected override void setupInvalidCard()
	{
		base.setupInvalidCard();

		//装備効果なし文字列の初期化
		this.setNoEffectString(string.Empty);
	}

	/// <summary>
	/// The cast to MoveCard throws if a card with the MOVE master type is not a MoveCard instance.
	/// </summary>
	private void setMoveCard( Card card )
	{
		//----------------------------------------------
		// all object disable.
		//----------------------------------------------
		this.setEnabledAllObjectWithoutCommon( false, TYPE.MOVE );

		//----------------------------------------------
		// enables for MoveCard object.
		//----------------------------------------------
		this.setEnabledMoveObject( true );

		//Stepの独自値をセットする
		MoveCard moveCard = (MoveCard)card;
		this._step.text = moveCard.dispStep;

	}
		
	private void setSoloCard( Card card )
	{
		//----------------------------------------------
		// all object disable.
		//----------------------------------------------
		this.setEnabledAllObjectWithoutCommon( false, TYPE.SOLO );

		//----------------------------------------------
		// enables for SoloCard object.
		//----------------------------------------------
		this.setEnabledSoloObject( true );

		// Solo cards count as influence cards in setEnabledAllObjectWithoutCommon, so the
		// influence widgets stay visible; they are blanked here.
		this._influenceArea.text = string.Empty;
		this._influenceAttribute.spriteName = string.Empty;
	}

	private void setCoopCard( Card card )
	{
		//----------------------------------------------
		// all object disable.
		//----------------------------------------------
		this.setEnabledAllObjectWithoutCommon( false, TYPE.COOP );

		//----------------------------------------------
		// enables for CoopCard object.
		//----------------------------------------------
		this.setEnabledCoopObject( true );

		CoopCard coopCard = ( CoopCard )card;

		this._influenceArea.text = coopCard.area;

		// The area marker sprite comes from the base-class constants. Any other category leaves
		// the sprite from the previous card.
		switch( coopCard.areaCategory )
		{
		case CoopCard.AREA_CATEGORY.SEND:
			this._influenceAttribute.spriteName = AREA_SPRITE_NAME;
			break;
		case CoopCard.AREA_CATEGORY.SELECT:
			this._influenceAttribute.spriteName = POINT_SPRITE_NAME;
			break;
		default: Sys.assert( false, "coopCard.areaCategory invalid" ); break;
		}
		this._coopName02.text = coopCard.effectTimeLimit;
	}

	private void setBattleCard( Card card )
	{
		BattleCard battleCard = ( BattleCard )card;

		// SKILL and BURST use different widget groups. An unknown type toggles no group, so the
		// type-specific widgets of the previous card stay as they were.
		switch( battleCard.cm.battleCardType )
		{
		case MasterBattleCard.BATTLE_CARD_TYPE.SKILL:

			//----------------------------------------------
			// all object disable.
			//----------------------------------------------
			this.setEnabledAllObjectWithoutCommon( false, TYPE.BATTLE );

			//----------------------------------------------
			// enables for BattleCard object.
			//----------------------------------------------
			this.setEnabledBattleObject( true );

			//----------------------------------------------
			// 装備効果の値に対態して表示を調整.
			//----------------------------------------------
			this.setupSkillCard( battleCard );

			break;

		case MasterBattleCard.BATTLE_CARD_TYPE.BURST:

			//----------------------------------------------
			// all object disable.
			//----------------------------------------------
			this.setEnabledAllObjectWithoutCommon( false, TYPE.BURST );

			//----------------------------------------------
			// enables for BukstCard object.
			//----------------------------------------------
			this.setEnabledBurstObject( true );

			//----------------------------------------------
			// 装備効果の値に対態して表示を調整.
			//----------------------------------------------
			this.setupBurstCard( battleCard );

			break;

		default:
			Sys.assert( false, "Unknown Battle Card Type. : " + battleCard.cm.battleCardType );
			break;
		}
	}

	private void setFormationCard( Card card )
	{
		//----------------------------------------------
		// all object disable.
		//----------------------------------------------
		this.setEnabledAllObjectWithoutCommon(false, TYPE.FORMATION);

		//----------------------------------------------
		// enables for FormationCard object.
		//----------------------------------------------
		this.setEnableFormationObject(true);

		//装備効果なし文字列の初期化
		this.setNoEffectString(string.Empty);

		//表示を調整
		FormationCard formationCard = (FormationCard)card;

		// Read from card.m rather than formationCard.cm, although both are used below for the same
		// master data.
		MasterFormationCard cardMaster = card.m as MasterFormationCard;
		Sys.assert(cardMaster != null,"error");

		//フレームセット
		this._formationParts.spriteName = FORMATIONCARD_PARTS_NAME + FORMATION_CARD_TYPE_STRING[cardMaster.frameImageName] + (int)formationCard.cm.rarity.type;

		//編成幅
		this._reload.text = " " + cardMaster.classTypes.Length;

		//編成枠の値に応じて表示アイコンを切り替え
		if(MasterFormationCard.ICON_DISP_DATA_TABLE.ContainsKey(formationCard.cm.classTypes.Length))
			this._formationIcon.spriteName = FORMATIONCARD_NUMICON_NAME + MasterFormationCard.ICON_DISP_DATA_TABLE[formationCard.cm.classTypes.Length];

		string dispMark = formationCard.dispEffectValueMark;
		// True when a mark string is present. In that case the plain value label is hidden, and
		// the marked sprite and its value label are shown.
		bool isDispMarkEmpty = !string.IsNullOrEmpty(dispMark);

		//効果値表示ウィジットON OFF
		this._formationDesc.gameObject.SetActive(!isDispMarkEmpty);

		this._formationRandomSprite.gameObject.SetActive(isDispMarkEmpty);
		this._formationDescRandom.gameObject.SetActive(isDispMarkEmpty);

		this._formationRandomSprite.spriteName = dispMark;
		// Both labels receive the effect value, so whichever one is active shows the current
		// value.
		this._formationDescRandom.text =formationCard.battleEffectValue;

		//効果値表示
		this._formationDesc.text = formationCard.battleEffectValue;

		//属性アイコン表示
		int dispIndex = 0;
		int iconIndex = 1;
		// The icon number is the 1-based position in icons, and only true entries take a slot. For
		// example, [false, true, true] fills slot 0 with "AttributeForm_02" and slot 1 with
		// "AttributeForm_03". More true entries than slots would index past the array.
		foreach (bool hasIcon in formationCard.cm.icons)
		{
			if(hasIcon)
			{
				this._formationBullets[dispIndex].spriteName = FORMATIONCARD_BULLETICON_NAME + iconIndex.ToString();
				dispIndex++; 
			}
			iconIndex++;
		}
		//残りのスロットを無効化
		for(; dispIndex < this._formationBullets.Length; dispIndex++)
		{
			// Slots left unused after the loop get this sprite name, so bullets from a previous
			// card do not remain.
			this._formationBullets[dispIndex].spriteName = "AttributeForm_00";
		}
	}

	private void setupSkillCard( BattleCard card )
	{
		string dispValue = card.dispEffectValue;
		string dispMark = card.cm.dispEffectValueMark;
		// True when a mark is present. This toggles between the plain value label and the marked
		// sprite with its own label, as in setFormationCard.
		bool isDispMarkEmpty = !string.IsNullOrEmpty(dispMark);

		//効果値表示ウィジットON OFF
		this._battleValue.gameObject.SetActive(!isDispMarkEmpty);

		this._battleRandomSprite.gameObject.SetActive(isDispMarkEmpty);
		this._battleValueRandom.gameObject.SetActive(isDispMarkEmpty);

		this._battleRandomSprite.spriteName = dispMark;

		//サブスキルアイコン
		MasterBattleCard.SubSkill subSkill = card.subSkill;
		bool hasSub = (subSkill != null);

		// アイコンセット
		this._battleSubSkillIcon.gameObject.SetActive(hasSub);
		if(hasSub == true)
		{
			this._battleSubSkillIcon.spriteName = subSkill.iconName;
		}

		this._battleValue.text = dispValue;
		this._battleValueRandom.text = dispValue;
	}

	private void setupAssistCard( AbstractCharacter character, Texture avatarIcon )
	{
		//----------------------------------------------
		// all object disable.
		//----------------------------------------------
		this.setEnabledAllObjectWithoutCommon( false, TYPE.ASSIST );

		//----------------------------------------------
		// enables for AssistCard object.
		//----------------------------------------------
		this.setEnabledCommonObject( true );
		// setEnabledCommonObject just turned the reload label on, so it is turned off again after
		// that call; assist cards show no reload.
		this._reload.gameObject.SetActive( false );

		this.setEnableAssistObject( true );

		this._frame.spriteName = "AssistCard_101";
		this._name.text = character.name;
		this._level.text = character.level.ToString();

		MasterClass classInfo = character.avatar.classInfo;
		this._assistValue.text =  classInfo.name;
		this._assistGrade.spriteName = MasterClass.getGradeParam( classInfo.grade ).imageName;

		this._assistClassEmblem.set( character.avatar.classInfo );
		this._assistCharacterImage.mainTexture = avatarIcon;

		// The character texture is sized to match the placeholder widget, so any avatar texture
		// fills the same area.
		this._assistCharacterImage.width = this._assistCardImageSize.width;
		this._assistCharacterImage.height = this._assistCardImageSize.height;
	}

	private void setupBurstCard( BattleCard card )
	{
		this._burstValue.text = card.dispEffectValue;
		// Refreshes the reload text from the battle card itself after the common setup.
		this._reload.text = card.reload.ToString();

		this.setEnabledClassEmblem();
	}
		
	//////////////////////////////////////////
	// UIオン／オフのコントロールはここに実装
	//////////////////////////////////////////
	protected override void setEnabledCommonObject( bool enabled )
	{
		base.setEnabledCommonObject( enabled );

		// The reload label belongs to the common group, so every card layout except assist shows
		// it.
		this._reload.gameObject.SetActive( enabled );
	}

	protected override void setEnabledMoveObject( bool enabled )
	{
		base.setEnabledMoveObject( enabled );

		this._step.gameObject.SetActive( enabled );

		// The class emblem does not follow the enabled flag. It is shown whenever _card has a
		// nonzero classTypeId, even when this group is being disabled.
		this.setEnabledClassEmblem();
	}

	protected override void setEnabledSoloObject( bool enabled )
	{
		base.setEnabledSoloObject( enabled );
		this.setEnabledClassEmblem();
	}

	protected override void setEnabledCoopObject( bool enabled )
	{
		base.setEnabledCoopObject( enabled );

		this._coopName02.gameObject.SetActive( enabled );

		this.setEnabledClassEmblem();
	}
		
	/// <summary>
	/// Influence widgets are shared by solo and coop cards, so they are toggled separately from
	/// either type's own group.
	/// </summary>
	protected override void setEnabledInfluenceObject( bool enabled )
	{
		base.setEnabledInfluenceObject( enabled );

		this._influenceArea.gameObject.SetActive( enabled );
		this._influenceAttribute.gameObject.SetActive( enabled );
	}

	protected override void setEnabledBattleObject( bool enabled )
	{
		base.setEnabledBattleObject( enabled );

		this._battleValue.gameObject.SetActive( enabled );
		this.setEnabledClassEmblem();
	}

	protected override void setEnabledBurstObject( bool enabled )
	{
		base.setEnabledBurstObject( enabled );
		this._burstValue.gameObject.SetActive( enabled );

		this.setEnabledClassEmblem();
	}

	protected override void setEnableAssistObject( bool enabled )
	{
		base.setEnableAssistObject( enabled );

		this._assistValue.gameObject.SetActive( enabled );
		this._level.gameObject.SetActive( enabled );
		this._assistCardImageSize.gameObject.SetActive( enabled );
		this._assistCharacterImage.gameObject.SetActive( enabled );
		this._assistClassEmblem.gameObject.SetActive( enabled );
	}

	protected override void setEnableFormationObject(bool enabled)
	{
		base.setEnableFormationObject(enabled);

		this._formationParts.gameObject.SetActive(enabled);
		this._formationIcon.gameObject.SetActive(enabled);

		// Every bullet slot is toggled. Awake checks the array itself for null, but not its
		// elements.
		foreach (UISprite iconBullet in this._formationBullets)
		{
			iconBullet.gameObject.SetActive(enabled);
		}

		// Turning this group on requires _card to be a FormationCard, because the emblem load
		// reads it.
		this.setEnabledClassEmblemFormationCard(enabled);
	}

	protected override void setEnabledAllObjectWithoutCommon( bool enabled, TYPE type )
	{
		// The base class is called first so that its widgets are toggled before the ones declared
		// here.
		base.setEnabledAllObjectWithoutCommon( enabled, type );

		var isMove     = type == TYPE.MOVE;
		var isSolo     = type == TYPE.SOLO;
		var isCoop     = type == TYPE.COOP;
		var isBattle   = type == TYPE.BATTLE;
		var isBurst    = type == TYPE.BURST;
		var isAssist   = type == TYPE.ASSIST;
		var isFormation = type == TYPE.FORMATION;
		// Solo and coop cards both keep the influence group on.
		var isInfluence = ( isSolo || isCoop );

		// With enabled false, only the group matching the type stays on. For example, type COOP
		// turns the coop and influence groups on and every other group off. Several of these calls
		// re-evaluate the class emblem, but its final state depends only on _card.
		this.setEnabledMoveObject( enabled || isMove );
		this.setEnabledSoloObject( enabled || isSolo );
		this.setEnabledCoopObject( enabled || isCoop );
		this.setEnabledInfluenceObject( enabled || isInfluence );
		this.setEnabledBattleObject( enabled || isBattle );
		this.setEnabledBurstObject( enabled || isBurst );
		this.setEnableAssistObject( enabled || isAssist );
		this.setEnableFormationObject(enabled || isFormation);
	}
		
	//////////////////////////////////////////
	// 以下はクラス画像のON／OFFの処理
	//////////////////////////////////////////
	protected void setEnabledClassEmblem()
	{
		// ClassとMasterDataをチェック
		bool isValidClassEmblem = ( null != this._card 
		                           && 0 != this._card.classTypeId);

		this._classEmblem.gameObject.SetActive( isValidClassEmblem );

		MasterClass activeClass = null;
		if( isValidClassEmblem )
		{
			MasterAvatarDriver masterAvatar = SingletonBase<DataManager>.getInstance().masterAvatar;
			// The emblem always uses the GRADE_1 entry of the card's class, whatever grade the
			// caller passed to updateCardInfo.
			activeClass = masterAvatar.getClass( this._card.classTypeId, MasterClass.GRADE.GRADE_1, 1 );
		}

		// Called with null when there is no class, so the emblem does not keep the previous class.
		this._classEmblem.set( activeClass );
	}
	protected void setEnabledClassEmblemFormationCard(bool enabled)
	{

		// SetActive is called only when the active state actually changes.
		if (this._formationClassEmblem.gameObject.activeSelf != enabled)
		{
			this._formationClassEmblem.gameObject.SetActive(enabled);
		}

		// Disabling only hides the emblem. The loaded texture and its handle stay until the next
		// load or OnDestroy.
		if (enabled == false)
		{
			return;
		}
		//フォーメーションカードかどうか
		FormationCard formationCard = this._card as FormationCard;

		Sys.assert(formationCard != null,"card must be formationcard");

		// Returns without loading if the assert does not stop execution, which leaves the previous
		// texture on the emblem.
		if (formationCard == null)
		{
			return;
		}
		this.setFormationEmblem(formationCard);
	}

	private void setFormationEmblem(FormationCard card)
	{
		// A null card releases the handle instead of loading, so no emblem texture stays held.
		if (card == null)
		{
			this.unloadFormationEmblem();
			return;
		}

		this.loadFormationEmblem(card.classEmblem);
	}

	private void unloadFormationEmblem()
	{
		// Does nothing when no handle is held, so it can be called repeatedly.
		if (this._formationEmblemHdl == null)
		{
			return;
		}

		ResourceManager resourceManager = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		// If no ResourceManager instance is returned, the handle is kept rather than cleared.
		if (resourceManager == null)
		{
			return;
		}

		resourceManager.unload(this._formationEmblemHdl);
		this._formationEmblemHdl = null;
	}

	private void loadFormationEmblem(string emblemName)
	{
		// The previous handle is released once the new load has been requested, so only one
		// emblem handle is held at a time.
		IHandle newHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>(PathDef.TYPE.TxDISPLAY_CLASS_EMBLEM, emblemName, (tex) =>
			{
				string texName = tex.name;

				// The callback may arrive after _card has changed. The texture is applied only if
				// the current card is still a formation card whose classEmblem equals the
				// texture's name, so a late load for an earlier card is dropped.
				FormationCard formationCard = this._card as FormationCard;
				
				if (formationCard == null)
				{
					return;
				}

				if (formationCard.classEmblem != texName)
				{
					return;
				}

				this._formationClassEmblem.mainTexture = tex;
			}
		);
		this.unloadFormationEmblem();
		// Keeps the new handle so the next load or OnDestroy can release it.
		this._formationEmblemHdl = newHdl;
	}
}
