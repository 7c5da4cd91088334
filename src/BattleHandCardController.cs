/*
 * Drives the battle cockpit's hand of cards. It keeps the dungeon play data's battle cards grouped
 * by position type (DECK, CLASS, PRIZE) and up to HANDCARD_MAX formation cards per formation type,
 * pushes whichever set is shown into the hand card views held by the base class, and plays tween
 * players to move cards, buttons and labels in and out. Start fills _cardList and allocates the
 * formation slot arrays, so card display methods depend on it having run. init supplies the
 * cockpit and starts loading assist avatar icons into a cache keyed by character code, which the
 * assist scroll view cells later read. Focus state (_focusCardIndex, _unfocusCardIndexList) lives
 * in the base class and is moved by the paired initFocus…/exit… methods, while button handlers
 * forward to the cockpit.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class BattleHandCardController : AbstractHandCardController, IBattleCockpitPrefab
{
	protected const uint CELL_COUNT = 5;
	/// <summary>
	/// Caps the formation cards dealt per type, sizes each formation slot array allocated in Start,
	/// and is passed to the assist scroll view as its cell count.
	/// </summary>
	protected const uint HANDCARD_MAX = 5;

	/// <summary>
	/// Outer key is the card type (Start adds only BATTLE); inner key is the position type, mapped
	/// to the play data's hand card array for that position. Null entries are empty slots, which
	/// getClassCard and isPosEnableCard skip.
	/// </summary>
	Dictionary<MasterCard.TYPE, Dictionary<PossessionCard.TYPE, PossessionCard[]>> _cardList
                		= new Dictionary<MasterCard.TYPE, Dictionary<PossessionCard.TYPE, PossessionCard[]>>();

	/// <summary>
	/// Moved together by frameInAllObject and frameOutAllObject.
	/// </summary>
	[SerializeField]
	TweenersPlayer[] _objectPlayers;

    [SerializeField]
    TweenersPlayer[] _changeFormationTypeButtonTpl;

    [SerializeField]
	SavingObjectScrollView _assistCardScrollView;

	[SerializeField]
	GameObject _assistCardprefab;

	[SerializeField]
	GameObject _commonCardPrefab;

	[SerializeField]
	TweenersPlayer _assistCardScrollViewTpl;

    [SerializeField]
    TweenersPlayer _setFormationTp;

    [SerializeField]
    TweenersPlayer _loopClassButtonTpl;

	/// <summary>
	/// Indexed by the integer value of a TOLERANCE in getToleranceColor, so its order must follow
	/// that enum's order.
	/// </summary>
	[SerializeField]
	Color[] _toleranceColors;

	[SerializeField]
	UIButtonCustom _buttonBattle;

	[SerializeField]
	UIButtonCustom _buttonDeckCard;

	[SerializeField]
	UIButtonCustom _buttonPrizeCard;

	[SerializeField]
	UIButtonCustom _buttonPartyCard;

	[SerializeField]
	UIButtonCustom _buttonExRankerCard;

	//アシスト一覧表示ボタン
	[SerializeField]
	UIButtonCustom _buttonAssistCard;

	[SerializeField]
	UIButtonCustom _buttonAssist;

	[SerializeField]
	UIButtonCustom _buttonEscape;

    [SerializeField]
    UISprite _iconFomationCard;

	[SerializeField]
	UILabel _labelPrizeNum;

    [SerializeField]
    UILabel _labelAssistNum;

    [SerializeField]
    UILabel _labelPartyNum;

    [SerializeField]
    UILabel _labelExRankerNum;

    [SerializeField]
    BattleHandCardTypeController _handCardTypeController;

	[SerializeField]
    BattleHandCardFormationTypeController _formationCardTypeController;
	/// <summary>
	/// ﾊﾞﾄﾙｶｰﾄﾞ切り替えの位置tpl
	/// </summary>
	[SerializeField]
	TweenersPlayer[] _changePosTypeButtonPosTpl;

	/// <summary>
    /// ﾊﾞﾄﾙｶｰﾄﾞ切り替えの位置tpl
    /// </summary>
    [SerializeField]
    TweenersPlayer[] _changeFormationButtonPosTpl;

	/// <summary>
	/// ﾊﾞﾄﾙｶｰﾄﾞ切り替えの位置tpl
	/// </summary>
	[SerializeField]
	TweenersPlayer[] _changePosNumLabelTpl;

	/// <summary>
	/// ﾊﾞﾄﾙｶｰﾄﾞ切り替えの位置tpl
	/// </summary>
	[SerializeField]
	TweenersPlayer[] _changeFormationNumLabelTpl;

    /// <summary>
    /// One fixed array of HANDCARD_MAX slots per formation type, allocated in Start;
    /// selectFormationHandCard fills it from slot 0 and leaves unused slots null.
    /// </summary>
    Dictionary<MasterFormationCard.FORMATION_TYPE, FormationCard[]> _formationCardList = new Dictionary<MasterFormationCard.FORMATION_TYPE, FormationCard[]>();
    /// <summary>
    /// Parallel to _formationCardList: entry i is the formation assigned to the card in slot i, so
    /// the two must be rebuilt or swapped together. Unlike the card arrays, these lists exist from
    /// construction, but their count can be below HANDCARD_MAX.
    /// </summary>
    Dictionary<MasterFormationCard.FORMATION_TYPE, List<FormationCard.Formation>> _formationDataList =
        new Dictionary<MasterFormationCard.FORMATION_TYPE, List<FormationCard.Formation>>
        {
            { MasterFormationCard.FORMATION_TYPE.ASSIST, new List<FormationCard.Formation>() },
            { MasterFormationCard.FORMATION_TYPE.EXRANKER, new List<FormationCard.Formation>() },
            { MasterFormationCard.FORMATION_TYPE.PARTY, new List<FormationCard.Formation>() },
        };
    /// <summary>
    /// -1 means no formation card is chosen; setFormationIcon(-1) reads this to decide whether the
    /// confirm icon stays shown.
    /// </summary>
    int _selectFormationCardIndex = -1;
    MasterFormationCard.FORMATION_TYPE _selectFormationCardType = MasterFormationCard.FORMATION_TYPE.ASSIST;

	public int selectFormationCardIndex { get { return _selectFormationCardIndex; } }

	public MasterFormationCard.FORMATION_TYPE selectFormationCardType { get { return _selectFormationCardType; } }

	/// <summary>
	/// List indexing with -1 throws, so read this only after setFormationCardIndex has chosen a
	/// slot that exists for the selected type.
	/// </summary>
	public FormationCard.Formation useFormationData { get { return _formationDataList [_selectFormationCardType] [_selectFormationCardIndex]; } }

	BattleCockpit _battleCockpit;

	// このﾊﾞﾄﾙで使用できるｱｼｽﾄ
	Hashtable _assistIcons;

	/// <summary>
	/// Wraps one character's avatar texture load with a state. A FAILED load may be requested
	/// again; a LOADING or SUCCESSED one is not restarted.
	/// </summary>
	class AssistIcon
	{
		public enum LOAD_STATE
		{
			IDLE,
			LOADING,
			SUCCESSED,
			FAILED
		}

		AbstractCharacter _character = null;
		LOAD_STATE _loadState = LOAD_STATE.IDLE;
		Texture _tex = null;

		public AssistIcon(AbstractCharacter character)
		{
			Sys.assert (character != null, "character is null.");
			this._character = character;
		}

		public LOAD_STATE loadState { get { return this._loadState; } }

		public Texture tex { get { return this._tex; } }

		/// <summary>
		/// When already LOADING or SUCCESSED it returns without calling onFinished, so a caller
		/// waiting on that callback gets none in those cases. The state is set to LOADING before
		/// create is called, so a second request during the load is ignored.
		/// </summary>
		public void loadRequest(System.Action onFinished = null)
		{
			if (this._loadState != LOAD_STATE.IDLE && this._loadState != LOAD_STATE.FAILED) {
				return;
			}

			AvatarIconManager manager = SingletonBaseWithGameObject<AvatarIconManager>.getInstance ();
			this._loadState = LOAD_STATE.LOADING;
			manager.create(this._character, (Texture tex) => {
				// A null texture marks the load FAILED so a later loadRequest retries it;
				// onFinished is still invoked on failure.
				if (tex == null) {
					this._loadState = LOAD_STATE.FAILED;
					if(onFinished != null) {
						onFinished();
					}
					return;
				}

				this._loadState = LOAD_STATE.SUCCESSED;
				this._tex = tex;
				if(onFinished != null) {
					onFinished();
				}
			});
		}
	}

	/// <summary>
	/// Repeats the field defaults and creates the icon cache, which must exist before init calls
	/// createAssistIcons.
	/// </summary>
	public BattleHandCardController()
	{
		_selectFormationCardIndex = -1;
		_selectFormationCardType = MasterFormationCard.FORMATION_TYPE.ASSIST;
		_assistIcons = new Hashtable();
	}

	/// <summary>
	/// Builds a new array on each read, pairing each cockpit button state with its control;
	/// _shuffleButtonCustom and _shuffleArrow come from the base class.
	/// </summary>
	public BattleCockpit.Button[] battleCockpitButtons
	{
		get 
		{ 
			// SHAFFLE is listed twice because two controls, the button and its arrow, share the
			// same button state.
			return new BattleCockpit.Button[] {
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.BATTLE, _buttonBattle),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.ASSISIT, _buttonAssist ),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.DECK_CARD, _buttonDeckCard ),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.PRIZE_CARD, _buttonPrizeCard ),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.ASSIST_CARD, _buttonAssistCard ),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.PARTY_CARD, _buttonPartyCard ),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.EX_RANKER_CARD, _buttonExRankerCard ),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.ESCAPE, _buttonEscape ),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.SHAFFLE, _shuffleButtonCustom ),
				new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.SHAFFLE, _shuffleArrow )
			};
		}
	}

    /// <summary>
    /// Must run before anything reads _battleCockpit: the click handlers, createAssistCardList,
    /// initFocusInFormation and addTiming.
    /// </summary>
    public void init(BattleCockpit cockpit)
	{
        _battleCockpit = cockpit;

		createAssistIcons ();
	}

	/// <summary>
	/// Returns the data of the first CLASS slot as a BattleCard. It returns null when BATTLE or
	/// CLASS is missing, the array is empty, slot 0 is empty, or the data is not a BattleCard.
	/// </summary>
	public BattleCard getClassCard()
	{
		if (!_cardList.ContainsKey (MasterCard.TYPE.BATTLE)) {
			return null;
		}

		Dictionary<PossessionCard.TYPE, PossessionCard[]> battleCardList = _cardList [MasterCard.TYPE.BATTLE];

		if (!battleCardList.ContainsKey (PossessionCard.TYPE.CLASS)) {
			return null;
		}

		PossessionCard[] possessionCards = battleCardList [PossessionCard.TYPE.CLASS];
		if (possessionCards.Length <= 0) {
			return null;
		}

		PossessionCard possessionCard = possessionCards [0];
		if (possessionCard == null) {
			return null;
		}

		return possessionCard.data as BattleCard;
	}

	/// <summary>
	/// Asserts that the focused index is a key of _handCards, then returns the card at the selected
	/// type and index; an index of -1 throws on the array.
	/// </summary>
	public FormationCard getUseFormationCard()
    {
        Sys.assert(_handCards.ContainsKey(_focusCardIndex), "Invalid index. : " + _focusCardIndex);
        return _formationCardList[_selectFormationCardType][_selectFormationCardIndex];
    }

	/// <summary>
	/// 対象ｶｰﾄﾞの種別のカード情報を更新
	/// </summary>
	public void updateCardInfo(PossessionCard.TYPE posType, Enemy enemy)
	{
        // Re-enables the buttons that are disabled while a card is focused, then resets the views
        // with initCards before loading the new set.
        setEnableCardFocusDuringButtons(true);
		PlayerCharacter playerCharacter = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		PlayerDungeonPlay data = playerCharacter.playerDungeon;
		Sys.assert(data != null, "Playing Data is null.");

		initCards();
		// Throws KeyNotFoundException unless posType is DECK, CLASS or PRIZE, the only positions
		// registered in Start.
		PossessionCard[] cards = this._cardList[MasterCard.TYPE.BATTLE][posType];

        System.Nullable<MasterClass.GRADE> grade = null;
        // A grade is passed only for CLASS, taken from the current character's class, so the other
        // positions are shown without one.
        if (posType == PossessionCard.TYPE.CLASS)
        {
            grade = (System.Nullable<MasterClass.GRADE>)playerCharacter.avatar.classInfo.grade;
        }
		setCardInfo(MasterCard.TYPE.BATTLE, cards, enemy, grade);
        _handCardTypeController.select(posType);
	}

    public void initFrameInCards()
    {
        frameInCards();
    }

    /// <summary>
    /// Resets the views, gives them formType's slot array (null slots clear a view), highlights
    /// that type's tab and plays the frame-in.
    /// </summary>
    public void initFrameInFormationCards(MasterFormationCard.FORMATION_TYPE formType)
    {
        PlayerDungeonPlay data = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
        Sys.assert(data != null, "Playing Data is null.");

        initCards();
        FormationCard[] cards = _formationCardList[formType];
        setCardInfo(cards);
        _formationCardTypeController.select(formType);
        frameInCards();
    }

    /// <summary>
    /// selectFormations splits the candidates into high and low priority, and each list is
    /// reordered by Shuffle before dealing. Which cards land in the slots therefore depends on that
    /// order, but every high-priority formation is placed before any low-priority one.
    /// </summary>
    public void initFormationCards(MasterFormationCard.FORMATION_TYPE formType)
    {
        List<FormationCard.Formation> highPriorityFormations;
        List<FormationCard.Formation> lowPriorityFormations;
        FormationCard.selectFormations(formType, out highPriorityFormations, out lowPriorityFormations);
        highPriorityFormations.Shuffle();
        lowPriorityFormations.Shuffle();

        selectFormationHandCard(highPriorityFormations, lowPriorityFormations, formType);
    }

    /// <summary>
    /// NONE is skipped because it has no entry in either formation dictionary. Every other enum
    /// value must be one of ASSIST, PARTY or EXRANKER, or the lookups in selectFormationHandCard
    /// throw.
    /// </summary>
    public void initAllFormationCards()
    {
        MasterFormationCard.FORMATION_TYPE[] types = EnumExtension.Values<MasterFormationCard.FORMATION_TYPE>();
        foreach (var type in types)
        {
            if (type == MasterFormationCard.FORMATION_TYPE.NONE)
            {
                continue;
            }
            initFormationCards(type);
        }
    }

    /// <summary>
    /// Deals at most HANDCARD_MAX cards in order, high priority first. Example: 3 high and 4 low
    /// fill slots 0–2 from the high list and slots 3–4 from the first two low ones, and the
    /// remaining low formations are dropped. Each card is a new FormationCard built from the
    /// player's unique card for that formation's cardId, so two slots can share a cardId but carry
    /// different formations.
    /// </summary>
    public void selectFormationHandCard(List<FormationCard.Formation> highPriorityFormations, List<FormationCard.Formation> lowPriorityFormations, MasterFormationCard.FORMATION_TYPE formationType)
    {
        DataManager dataManager = SingletonBase<DataManager>.getInstance();
        Player player = dataManager.player.getMine();

        // The old data list and every slot are cleared first, so cards from a previous deal cannot
        // remain when fewer formations are available this time.
        _formationDataList[formationType].Clear();

        int length = _formationCardList[formationType].Length;
        for (int i = 0; i < length; i++)
        {
            Sys.assert(i < length, "Out of index. index = " + i);
            _formationCardList[formationType][i] = null;
        }

        int index = 0;
        foreach (var formationData in highPriorityFormations)
        {
            if (index >= HANDCARD_MAX)
            {
                // Returning ends the whole method, so the low-priority loop never runs once the
                // hand is full.
                return;
            }
            else
            {
                FormationCard card = new FormationCard((FormationCard)player.getUniqueCard(formationData.m.cardId));
                card.assignFormationData(formationData);
                _formationDataList[formationType].Add(formationData);
                _formationCardList[formationType][index] = card;
                ++index;
            }
        }

        foreach (var formationData in lowPriorityFormations)
        {
            if (index >= HANDCARD_MAX)
            {
                return;
            }
            else
            {
                FormationCard card = new FormationCard((FormationCard)player.getUniqueCard(formationData.m.cardId));
                card.assignFormationData(formationData);
                _formationDataList[formationType].Add(formationData);
                _formationCardList[formationType][index] = card;
                ++index;
            }
        }
    }

    /// <summary>
    /// Works only on the ASSIST hand. It finds the first slot whose card has cardId (cardIndex
    /// stays 0 when none matches), then swaps that slot with index in both the card array and the
    /// data list so they stay parallel. Example: cardId in slot 3 with index 1 exchanges slots 1
    /// and 3. Both indices must be below the data list's count, which can be under five.
    /// </summary>
    public void switchFormationHandCard(uint cardId, int index)
    {
        int cardIndex = 0;
        FormationCard[] cardInfo = _formationCardList[MasterFormationCard.FORMATION_TYPE.ASSIST];
        for (int i = 0; i < HANDCARD_MAX; ++i)
        {
            if (cardInfo.Length < i)
            {
                break;
            }
            else if (cardInfo[i] != null && cardInfo[i].m.cardId == cardId)
            {
                cardIndex = i;
                break;
            }
        }

        if (cardIndex != index)
        {
            FormationCard c1 = _formationCardList[MasterFormationCard.FORMATION_TYPE.ASSIST][index];
            FormationCard.Formation f1 = _formationDataList[MasterFormationCard.FORMATION_TYPE.ASSIST][index];
            FormationCard c2 = _formationCardList[MasterFormationCard.FORMATION_TYPE.ASSIST][cardIndex];
            FormationCard.Formation f2 = _formationDataList[MasterFormationCard.FORMATION_TYPE.ASSIST][cardIndex];
            _formationCardList[MasterFormationCard.FORMATION_TYPE.ASSIST][cardIndex] = c1;
            _formationDataList[MasterFormationCard.FORMATION_TYPE.ASSIST][cardIndex] = f1;
            _formationCardList[MasterFormationCard.FORMATION_TYPE.ASSIST][index] = c2;
            _formationDataList[MasterFormationCard.FORMATION_TYPE.ASSIST][index] = f2;
        }
	}

    /// <summary>
    /// Walks the hand views in dictionary value order, giving view i slot i, or null once i passes
    /// the array end, and clears each view's tolerance display with an empty list.
    /// </summary>
    protected void setCardInfo(FormationCard[] cards)
    {
        int cardsLength = cards.Length;
        int index = 0;
        foreach (BattleHandCard card in this._handCards.Values)
        {
            FormationCard midCard = index >= cardsLength ? null : cards[index];
            card.updateFormationCardInfo(midCard);
            ++index;
            card.updateToleranceDisp(new List<BattleAttr.TOLERANCE>());
        }
    }

    /// <summary>
    /// 図鑑を表示
    /// </summary>
    public void initShuffleCards()
    {
        frameOutCards();
    }

    /// <summary>
    /// 図鑑から戻る
    /// </summary>
    public void exitShuffleCards()
    {

    }

    /// <summary>
    /// ｶｰﾄﾞの種別変更画面に移行
    /// </summary>
    public void initChangeCardsPosType()
    {
        frameOutCards();
    }

    /// <summary>
    /// ｶｰﾄﾞをﾀｯﾌﾟで大きく見せる前
    /// </summary>
    public void initFocusIn()
    {
        Sys.assert(_unfocusCardIndexList.Contains(_focusCardIndex), "Invalid index. : " + _focusCardIndex);
        setEnableCardFocusDuringButtons(false);

        _unfocusCardIndexList.Remove(_focusCardIndex);
        dispCardDesc(_handCards[_focusCardIndex].card.data);
        setSelectColors(true, false);
        focusInCards();
    }

    /// <summary>
    /// ｶｰﾄﾞをﾀｯﾌﾟで大きく見せる前
    /// </summary>
    public void initFocusInFormation()
    {
        Sys.assert(_unfocusCardIndexList.Contains(_focusCardIndex), "Invalid index. : " + _focusCardIndex);
        setEnableCardFocusDuringButtons(false);

        if (_formationCardList.ContainsKey(_battleCockpit.formationType))
        {
            FormationCard[] cards = _formationCardList[_battleCockpit.formationType];
            if (cards.Length > _focusCardIndex)
            {
                dispCardDesc(cards[_focusCardIndex]);
            }
        }
        _unfocusCardIndexList.Remove(_focusCardIndex);
        focusInCards();
    }

    /// <summary>
    /// 選択ｶｰﾄﾞをｸﾛｽﾌｪｰﾄﾞする
    /// </summary>
    public void initCardDescIn()
    {
        Sys.assert(_unfocusCardIndexList.Contains(_focusCardIndex), "Invalid index. : " + _focusCardIndex);
        setEnableCardFocusDuringButtons(false);

        dispCardDesc(_handCards[_focusCardIndex].card.data);
        setSelectColors(false, true);
    }

    /// <summary>
    /// ｶｰﾄﾞをﾀｯﾌﾟで大きく見せる前
    /// </summary>
    public void initFocusOut()
    {
        setEnableCardFocusDuringButtons(true);
        focusOutCards();
        undispCardDesc();
    }

    /// <summary>
    /// ｶｰﾄﾞをﾀｯﾌﾟで大きく見せる前
    /// </summary>
    public void initFocusOutFormation()
    {
        setEnableCardFocusDuringButtons(true);
        undispCardDesc();
        focusOutCards();
    }

    /// <summary>
    /// 選択ｶｰﾄﾞをｸﾛｽﾌｪｰﾄﾞする
    /// </summary>
    public void initCardDescOut()
    {
        setEnableCardFocusDuringButtons(true);
        undispCardDesc();
        setSelectColors(true, false);
    }

    /// <summary>
    /// ｶｰﾄﾞをﾀｯﾌﾟで大きく見せる後
    /// </summary>
    public void exitFocusOut()
    {
        if (!_unfocusCardIndexList.Contains(_focusCardIndex))
        {
            _unfocusCardIndexList.Add(_focusCardIndex);
        }
        _focusCardIndex = -1;
    }

	public void finishedMoveButtonFramein()
    {
        SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.TAP_BUTTON, null);
    }

    /// <summary>
    /// frameInCardsの終了直後に呼び出される
    /// </summary>
    public void exitFrameInCards()
    {
        //ｸﾗｽｶｰﾄﾞがﾎﾞｰﾄﾞに無いなら
        bool classPosIsEnable = isPosEnableCard(PossessionCard.TYPE.CLASS);
        if (!classPosIsEnable && !_loopClassButtonTpl.isStartTweenerListEnded())
        {  
            //ｸﾗｽｶｰﾄﾞのﾎﾞﾀﾝをからくする
            _loopClassButtonTpl.playEndTweenerList();
        }
        //ｸﾗｽｶｰﾄﾞがﾎﾞｰﾄﾞにあるなら
        else if (classPosIsEnable && _loopClassButtonTpl.isStartTweenerListEnded())
        {
            //ｸﾗｽｶｰﾄﾞのﾎﾞﾀﾝをｱｸﾃｨﾌﾞにする
            _loopClassButtonTpl.playStartTweenerList();
        }
    }

    public void initProceed()
    {
        frameOutNotFocusCards();
    }

    /// <summary>
    /// 表示画面切り替え前の処理（表示しているﾌｫｰｶｽｶｰﾄﾞを画面外へ移動し消す）
    /// </summary>
    public void initFrameOutFocusCard()
    {
        frameOutFocusCard();
    }

    /// <summary>
    /// 表示画面切替え後の処理（ﾌｫｰｶｽｶｰﾄﾞのidxを保持できるようにする）
    /// </summary>
    public void exitFrameOutFocusCard()
    {
        if (_focusCardIndex != -1)
        {
            if (!_unfocusCardIndexList.Contains(_focusCardIndex) )
            {
                _unfocusCardIndexList.Add(_focusCardIndex);
            }
            _focusCardIndex = -1;
        }
    }

	/// <summary>
	/// いずれかのｶｰﾄﾞがﾀｽｸを実行中か否かを返す
	/// </summary>
	/// <returns></returns>
	public bool isHandCardsExecuteTask()
	{
		foreach (BattleHandCard handCard in this._handCards.Values) {
			if (handCard.isExecuteTask()) {
				return true;
			}
		}

		return false;
	}

   	/// <summary>
	/// callback登録
	/// </summary>
	/// <param name="clickEvent">左クリック</param>
	/// <param name="dispCardDescEvent">カードの詳細表示</param>
	/// <param name="burstEvent">バーストのイベント呼び出し</param>
	public void setHandCardsDelegate(BattleHandCard.ClickEvent clickEvent,
									 BattleHandCard.DispCardDescEvent dispCardDescEvent,
									 Action unDispCardDescEvent,
									 BattleHandCard.BurstEvent burstEvent,
									 BattleHandCard.setScreenMaskEvent setSMEvent,
									 BattleHandCard.CanBurst canBurstCheck,
                                     BattleHandCard.FormationEvent formationEvent,
									 BattleHandCard.LongPressEvent longPressEvent,
                                     Func<Card, List<string>, bool> canUse)
	{
		foreach (BattleHandCard handCard in this._handCards.Values) {
			handCard.clickEvent = clickEvent;
			handCard.dispCardDescEvent = dispCardDescEvent;
			handCard.unDispCardDescEvent = unDispCardDescEvent;
			handCard.burstEvent = burstEvent;
			handCard.setSMEvent = setSMEvent;
			handCard.canBurstCheck = canBurstCheck;
            handCard.formationEvent = formationEvent;
			handCard.longPressEvent = longPressEvent;
			handCard.getToleranceColor = this.getToleranceColor;
			handCard.init(canUse);
		}
	}

	/// <summary>
	/// ﾀｯﾌﾟして大きく表示しているｶｰﾄﾞのｲﾝﾃﾞｯｸｽを指定する
	/// </summary>
	/// <param name="index">Index.</param>
	public void setFocusCardIndex(int index)
	{
		this._focusCardIndex = index;
	}

    /// <summary>
    /// ﾀｯﾌﾟして大きく表示しているｶｰﾄﾞのｲﾝﾃﾞｯｸｽを指定する
    /// </summary>
    /// <param name="index">Index.</param>
    public void setFormationCardIndex(int index)
    {
        _selectFormationCardIndex = index;
    }

    /// <summary>
    /// ﾀｯﾌﾟして大きく表示しているｶｰﾄﾞのﾀｲﾌﾟ
    /// </summary>
    /// <param name="type">Type.</param>
    public void setFormationCardType(MasterFormationCard.FORMATION_TYPE type)
    {
        _selectFormationCardType = type;
    }

    /// <summary>
	/// ｱｼｽﾄ一覧の作成
	/// </summary>
	public void createAssistCardList()
	{
		this._assistCardScrollView.clear ();

		// ｱｼｽﾄ一覧
		List<AbstractCharacter> assistCharacters = new List<AbstractCharacter> ();
        if (_formationDataList.ContainsKey(_battleCockpit.formationType))
        {
            List<FormationCard.Formation> formationCardList = _formationDataList[_battleCockpit.formationType];
            if (formationCardList.Count > _focusCardIndex && formationCardList[_focusCardIndex] != null)
            {
                assistCharacters = formationCardList[_focusCardIndex].assists;
            }
        }

        foreach (AbstractCharacter assist in assistCharacters) {
			this._assistCardScrollView.addData (assist, new Vector2 (160f, 0f) );
		}
		this._assistCardScrollView.reposition();
		this._assistCardScrollView.resetPosition();
	}

    /// <summary>
    /// ｱｼｽﾄｶｰﾄﾞﾘｽﾄのtpl再生
    /// </summary>
    /// <param name="active">falseで終了 true で開始</param>
    public void dispAssistCardScroll(bool active)
    {
        if (active)
        {
            _assistCardScrollViewTpl.playStartTweenerList();
        }
        else
        {
            _assistCardScrollViewTpl.playEndTweenerList();
        }
    }

    /// <summary>
    /// フォーカスしたカードにフォーメーションが設定されていれば返す
    /// </summary>
    public bool isSetFormationIcon()
    {
        int index = 0;
        foreach (BattleHandCard handCard in _handCards.Values)
        {
            if (index == _focusCardIndex && handCard.isFormationSet)
            {
                return true;
            }
            ++index;
        }
        return false;
    }

    /// <summary>
    /// Formationのアイコン表示を切り替える -1 で全消し
    /// </summary>
    /// <param name="index"></param>
    public void setFormationIcon(int index = -1)
    {
        if (index == -1)
        {
            unSetFormationIcon(_selectFormationCardIndex != -1);
            return;
        }

        if (!_iconFomationCard.gameObject.activeSelf)
        {
            _setFormationTp.playStartTweenerList();
        }

        int iconIndex = 0;
        foreach (BattleHandCard handCard in _handCards.Values)
        {
            bool flg = (iconIndex == index);
            handCard.setFormationIcon(flg);
            handCard.setFormationSelectedColor(flg);
            ++iconIndex;
        }

        _iconFomationCard.gameObject.SetActive(true);
    }

    /// <summary>
    /// すべてのフォーメーションのアイコン表示解除して下の確定アイコンの表示変更
    /// </summary>
    /// <param name="active"></param>
    public void unSetFormationIcon(bool active = false)
    {
        int index = 0;
        foreach (BattleHandCard handCard in _handCards.Values)
        {
            handCard.setFormationIcon(false);
            handCard.setFormationSelectedColor(true);
            ++index;
        }
        _iconFomationCard.gameObject.SetActive(active);
    }

    /// <summary>
    /// PosType切り替え
    /// ボタンを非表示にするかどうかを設定する
    /// </summary>
    /// <param name="active"></param>
    public void ctlChangeFormationTypeButtonDisp(bool active)
    {
        setChangeFormationTypeButtonActive(active);
    }

	protected void setChangeFormationTypeButtonActive(bool active)
	{
		// Plays the start tweens from their current values when active and the end tweens
		// otherwise.
		Sys.assert (this._changeFormationTypeButtonTpl != null, "Change PosType Button Tpl is null.");
		if (active) {
			TweenersPlayerExtention.playAllStartWithCurrentValue(this._changeFormationTypeButtonTpl);
		} else {
			TweenersPlayerExtention.playAllEndWithCurrentValue(this._changeFormationTypeButtonTpl);
		}
	}

	/// <summary>
	/// 特殊なプレイヤーのスタート時の演出が終了したか
	/// </summary>
	/// <returns></returns>
	public bool isEndFrameInDesc()
	{
		return this._descController.isEndFrameIn ();
	}

	/// <summary>
	/// 特殊なプレイヤーのスタート時の演出が終了したか
	/// </summary>
	/// <returns></returns>
	public bool isEndFrameOutDesc()
	{
		return this._descController.isEndFrameOut ();
	}

	/// <summary>
	/// カードの説明が隠れているか
	/// </summary>
	/// <returns></returns>
	public bool isHideDesc()
	{
		return this._descController.isHide;
	}

	/// <summary>
	/// Unlike the two-argument overload, the grade comes from the caller, and the views are not
	/// reset, no type tab is selected and the focus buttons are untouched.
	/// </summary>
	public void updateCardInfo(PossessionCard.TYPE posType, Enemy enemy, System.Nullable<MasterClass.GRADE> grade)
	{
		Sys.assert (this._cardList [MasterCard.TYPE.BATTLE].ContainsKey (posType), "invalid posType(" + posType.ToString() + ")");
		PossessionCard[] cards = this._cardList [MasterCard.TYPE.BATTLE] [posType];

		setCardInfo (MasterCard.TYPE.BATTLE, cards, enemy, grade);
	}

	/// <summary>
	/// The base overload fills the views. Tolerances are then set per view by key i from 0 to Count
	/// - 1 using cards[i], so view keys must match the card array positions; views that are not
	/// BattleHandCard are skipped.
	/// </summary>
	protected void setCardInfo(MasterCard.TYPE type, PossessionCard[] cards, Enemy enemy, System.Nullable<MasterClass.GRADE> grade)
	{	
		setCardInfo (type, cards, grade);

		int cardsLength = this._handCards.Count;
		for (int i = 0; i < cardsLength; i++) {
			
			BattleHandCard card = this._handCards [i] as BattleHandCard;
			if (card == null) {
				continue;
			}
			card.updateToleranceDisp (getTolerances (cards [i], enemy));
		}
	}

	/// <summary>
	/// Returns an empty list for a null card, a card that is not a BattleCard, or one with
	/// isDrawTolerances off. A tolerance is added once per attribute that is not NORMAL, so repeats
	/// are kept.
	/// </summary>
	List<BattleAttr.TOLERANCE> getTolerances( PossessionCard card, Enemy enemy)
	{
		List<BattleAttr.TOLERANCE> tolerances = new List<BattleAttr.TOLERANCE> ();

		if (card == null) {
			return tolerances;
		}
		
		BattleCard battleCard = card.data as BattleCard;
		if (battleCard == null) {
			return tolerances;
		}

		//耐性を描画できるか
		if (!battleCard.isDrawTolerances) {
			return tolerances;
		}

		// The enemy decides the tolerance for each of the card's attributes, and only NORMAL
		// results are left out.
		foreach (BattleAttr.ATTR attr in battleCard.attrs) {
			BattleAttr.TOLERANCE tolerance = enemy.getAttrToleranceByAttr (attr);

			if (tolerance == BattleAttr.TOLERANCE.NORMAL) {
				continue;
			}

			tolerances.Add (tolerance);
		}

		return tolerances;
	}

	/// <summary>
	/// Uses the enum's integer value directly as the index: a tolerance whose value is 2 reads
	/// _toleranceColors[2]. An out-of-range value fails the assert.
	/// </summary>
	UnityEngine.Color getToleranceColor(BattleAttr.TOLERANCE tolerance)
	{
		int index = (int)tolerance;
		Sys.assert (index < this._toleranceColors.Length && index >= 0, "unknown tolerance color");

		return this._toleranceColors[index];
	}

	/// <summary>
	/// 選択したﾊﾞﾄﾙｶｰﾄﾞの枠線のみ明るくする
	/// </summary>
	public void setSelectColors(bool isSelect = false, bool selectionDisp = false)
	{
		int index = 0;
		foreach (BattleHandCard card in this._handCards.Values) {

			if(selectionDisp && index == this.focusCardIndex)
			{
				card.setSelectColor(true);
				index++;
			}
			else
			{
				card.setSelectColor(isSelect);
				index++;
			}
		}
	}

	public void executeReloadIcon()
	{	
		rotateReloadIcon ();
	}

	/// <summary>
	/// 指定のｶｰﾄﾞｶﾗｰが、ﾎﾞｰﾄﾞに存在するか
	/// </summary>
	public bool isPosEnableCard(PossessionCard.TYPE posType)
	{
		PossessionCard[] classPos = this._cardList[MasterCard.TYPE.BATTLE][posType];
		bool classPosIsEnable = false;
		foreach (PossessionCard card in classPos)
		{
			if (card != null)
			{
				classPosIsEnable = true;
			}
		}
		return classPosIsEnable;
	}

	/// <summary>
	/// ﾊﾞﾄﾙﾎﾞﾀﾝ
	/// </summary>
	public void onClickBattleButton()
	{
		// Each click handler below passes clickIconButtonProc a lambda that calls the cockpit and
		// returns its result, along with three sound effects; only the shuffle handler passes a
		// different first sound.
		UIInteractionUtils.clickIconButtonProc(
			() => { return this._battleCockpit.selectBattleButton(); },
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

    public void onClickFormationButton()
    {
		UIInteractionUtils.clickIconButtonProc (
			() => { return this._battleCockpit.selectFormationButton();},
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
    }

	/// <summary>
	/// 逃走ﾎﾞﾀﾝ
	/// </summary>
	public void onClickEscape()
	{
		UIInteractionUtils.clickIconButtonProc (
			() => { return this._battleCockpit.selectEscapeButton();},
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

	/// <summary>
	/// ﾃﾞｯｷ
	/// </summary>
	public void onClickDeck()
	{
		UIInteractionUtils.clickIconButtonProc (
			() => { return this._battleCockpit.selectDeck();},
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

	/// <summary>
	/// 戦利品
	/// </summary>
	public void onClickPrize()
	{
		UIInteractionUtils.clickIconButtonProc (
			() => { return this._battleCockpit.selectPrize();},
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

	/// <summary>
	/// ｸﾗｽｶｰﾄﾞ
	/// </summary>
	public void onClickClass()
	{
		UIInteractionUtils.clickIconButtonProc (
			() => { return this._battleCockpit.selectClass();},
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

	/// <summary>
	/// アシスト
	/// </summary>
	public void onClickAssist()
	{
		UIInteractionUtils.clickIconButtonProc (
			() => { return this._battleCockpit.selectAssist();},
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

	/// <summary>
	/// パーティ
	/// </summary>
	public void onClickParty()
	{
		UIInteractionUtils.clickIconButtonProc (
			() => { return this._battleCockpit.selectParty();},
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

	/// <summary>
	/// EXランカー
	/// </summary>
	public void onClickExRanker()
	{
		UIInteractionUtils.clickIconButtonProc (
			() => { return this._battleCockpit.selectEXRanker();},
			null,
			null,
			SoundDef.SE_COMMON.BATTLE_COMMON,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

    /// <summary>
    /// ﾊﾞﾄﾙ残りｶｰﾄﾞ枚数
    /// </summary>
    public void updatePrizeNum()
    {
        PlayerCharacter playerCharacter = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
        // Shows the count of the current character's temporary position battle cards.
        _labelPrizeNum.text = playerCharacter.getTempPosCards(MasterCard.TYPE.BATTLE).Count.ToString();
	}

    /// <summary>
    /// シャッフル
    /// </summary>
    public void onClickShuffle()
    {
        UIInteractionUtils.clickIconButtonProc(
			() => { return this._battleCockpit.selectShuffleButton();},
			null,
			null,
			SoundDef.SE_COMMON.SHUFFLE,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.TAP
		);
	}

    /// <summary>
    /// フォーメーションカード
    /// </summary>
    public void updateFormationNum()
    {
        List<FormationCard.Formation> highPriorityFormations;
        List<FormationCard.Formation> lowPriorityFormations;
        FormationCard.selectFormations(MasterFormationCard.FORMATION_TYPE.ASSIST, out highPriorityFormations, out lowPriorityFormations);
        _labelAssistNum.text = (highPriorityFormations.Count + lowPriorityFormations.Count).ToString();

        FormationCard.selectFormations(MasterFormationCard.FORMATION_TYPE.PARTY, out highPriorityFormations, out lowPriorityFormations);
        _labelPartyNum.text = (highPriorityFormations.Count + lowPriorityFormations.Count).ToString();

        _labelExRankerNum.text = "0";
	}

    /// <summary>
    /// ボタンの出現、非出現
    /// </summary>
    public void setButtonEnabled(bool buttonBattleEnabled, bool buttonAssistEnabled, bool buttonEscapeEnabled)
    {
        _buttonBattle.enabled = buttonBattleEnabled;
        _buttonAssist.enabled = buttonAssistEnabled;
        _buttonEscape.enabled = buttonEscapeEnabled;
    }

	/// <summary>
	/// すべてのuiをframe inさせる
	/// </summary>
	public void frameInAllObject()
	{
		TweenersPlayerExtention.playAllStartWithCurrentValue(this._objectPlayers);
	}
	/// <summary>
	/// すべてのuiをframe およびlabelもframe out させる
	/// </summary>
	public void frameOutAllObject()
	{
		// Also plays the end tweens of both label sets, so labels for both display modes leave.
		// frameInAllObject brings no labels back; fadeInLabels does that for one mode.
		TweenersPlayerExtention.playAllEndWithCurrentValue(this._objectPlayers);

		TweenersPlayerExtention.playAllEndWithCurrentValue(_changePosNumLabelTpl);
		TweenersPlayerExtention.playAllEndWithCurrentValue(_changeFormationNumLabelTpl);
	}

	/// <summary>
	/// ラベルＦｉｎ
	/// </summary>
	public void fadeInLabels(BattleCockpit.DISP_MODE dispMode)
	{
		// For a mode other than the two card modes, getLabelPlayers returns null, and that null is
		// what gets passed on.
		TweenersPlayerExtention.playAllStartWithCurrentValue(getLabelPlayers(dispMode));
	}

	/// <summary>
	/// ラベルＦｏｕｔ
	/// </summary>
	public void fadeOutLabels(BattleCockpit.DISP_MODE dispMode)
	{
		TweenersPlayerExtention.playAllEndWithCurrentValue(getLabelPlayers(dispMode));
	}

	/// <summary>
	/// framein
	/// </summary>
	public void frameInButtons(BattleCockpit.DISP_MODE dispMode)
	{
		TweenersPlayerExtention.playAllStartWithCurrentValue(getButtonPlayers(dispMode));
	}
	/// <summary>
	/// frameout
	/// </summary>
	public void frameOutButtons(BattleCockpit.DISP_MODE dispMode)
	{
		TweenersPlayerExtention.playAllEndWithCurrentValue(getButtonPlayers(dispMode));
	}

	/// <summary>
	/// Parameters of any other type are ignored; otherwise only the local position is applied.
	/// </summary>
	public  override void setParam(AbstractPrefabParam prefabParam)
	{
		BattleHandCardControllerParam param = prefabParam as BattleHandCardControllerParam;
		if (param == null) {
			return;
		}

		this.transform.localPosition= param.localPosition;
	}

	/// <summary>
	/// 入れ替えなどで一兆止めらたｶｰﾄﾞや変更したかーﾄﾞを見える位置まで回転させる
	/// </summary>
	public void allHalfRotationCylinder()
	{
		foreach (BattleHandCard card in this._handCards.Values) {
			card.halfRotationCylinder();
		}
	}

    /// <summary>
    /// Checks the serialized references, registers the hand views and shuffle button, then loads
    /// the DECK, CLASS and PRIZE battle hand cards from the current character's dungeon play data.
    /// It also allocates one empty slot array per formation type and builds the assist scroll view.
    /// </summary>
    void Start()
    {
        Sys.assert(_objectPlayers != null, "objectPlayers is null.");
        Sys.assert(_changeFormationTypeButtonTpl != null,"changeFormationTypeButtonTpl is null.");
        Sys.assert(_assistCardScrollView != null, "assistCardScrollView is null.");
        Sys.assert(_assistCardprefab != null, "assistCardprefab is null.");
        Sys.assert(_commonCardPrefab != null, "commonCardPrefab is null.");
        Sys.assert(_assistCardScrollViewTpl != null, "assistCardScrollViewTpl is null.");
        Sys.assert(_setFormationTp != null, "SetFormationTpl is null.");
        Sys.assert(_loopClassButtonTpl != null, "loop Class Button Tpl is null.");
        Sys.assert(_toleranceColors != null, "toleranceColors is null.");
        Sys.assert(_buttonBattle != null, "buttonBattle is null.");
        Sys.assert(_buttonDeckCard != null, "buttonDeckCard is null.");
        Sys.assert(_buttonAssistCard != null, "buttonAssistCard is null.");
        Sys.assert(_buttonAssist != null, "buttonAssist is null.");
        Sys.assert(_buttonEscape != null, "buttonEscape is null.");
        Sys.assert(_iconFomationCard != null, "iconFomationCard is null.");
        Sys.assert(_labelPrizeNum != null, "labelPrizeNum is null.");
        Sys.assert(_labelAssistNum != null, "labelAssistNum is null.");
        Sys.assert(_labelPartyNum != null, "labelPartyNum is null.");
        Sys.assert(_labelExRankerNum != null, "labelExRankerNum is null.");
        Sys.assert(_changePosTypeButtonPosTpl != null, "ChangePosTypeButtonPosTpl is null.");
        Sys.assert(_changeFormationButtonPosTpl != null, "ChangeFormationButtonPosTpl is null.");
        Sys.assert(_changePosNumLabelTpl != null, "ChangePosNumLabelTpl is null.");
        Sys.assert(_changeFormationNumLabelTpl != null, "ChangeFormationNumLabelTpl is null.");
        Sys.assert(_handCardTypeController != null, "handCardTypeController is null");
        Sys.assert(_formationCardTypeController != null,"formationCardTypeController is null");

        setHandCardIndex(_handCardObj);

        //シャッフルﾎﾞﾀﾝの初期化（貞操のアイコンや数の設定）
        initShuffleButton();

        // 前回ﾌﾟﾚｲ時の情報の記録
        PlayerDungeonPlay playData = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;

        //DUNGEONが持っているﾊﾝﾄﾞｶｰﾄﾞの記録
        this._cardList.Add(MasterCard.TYPE.BATTLE, new Dictionary<PossessionCard.TYPE, PossessionCard[]>());
        // Only these three positions are registered, so any other posType given to updateCardInfo
        // or isPosEnableCard fails the lookup.
        this._cardList[MasterCard.TYPE.BATTLE].Add(PossessionCard.TYPE.DECK, playData.getHandCards(PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE));
        this._cardList[MasterCard.TYPE.BATTLE].Add(PossessionCard.TYPE.CLASS, playData.getHandCards(PossessionCard.TYPE.CLASS, MasterCard.TYPE.BATTLE));
        this._cardList[MasterCard.TYPE.BATTLE].Add(PossessionCard.TYPE.PRIZE, playData.getHandCards(PossessionCard.TYPE.PRIZE, MasterCard.TYPE.BATTLE));

        //フォーメーションに必要な情報
        this._formationCardList.Add(MasterFormationCard.FORMATION_TYPE.ASSIST, new FormationCard[HANDCARD_MAX]);
        this._formationCardList.Add(MasterFormationCard.FORMATION_TYPE.PARTY, new FormationCard[HANDCARD_MAX]);
        this._formationCardList.Add(MasterFormationCard.FORMATION_TYPE.EXRANKER, new FormationCard[HANDCARD_MAX]);

		// Each cell gets its own instance of the common card prefab plus this controller's icon
		// getter and requester, so cells read textures from the shared _assistIcons cache instead
		// of loading their own.
		this._assistCardScrollView.init<AbstractCharacter, AssistHandCard> (
					this._assistCardprefab,
					HANDCARD_MAX,
					1,
					UIScrollView.Movement.Horizontal,
					(cell, i) => {
			
			GameObject gameObject = UnityEngine.Object.Instantiate(this._commonCardPrefab) as GameObject;
			CardObject cardObject = gameObject.GetComponent<CardObject>();
			cell.init(
				cardObject, 
				this.getAvatarIcon, 
				this.requestAvatarIcon
			);
		},
		true);
	}


	/// <summary>
	/// Forwards tutorial timings tagged with the BATTLECOCKPIT location, which needs init to have
	/// set _battleCockpit.
	/// </summary>
	protected override void addTiming(TutorialDef.TIMING timing)
	{
		this._battleCockpit.scene.tutorial.addTiming(TutorialDef.LOCATION.BATTLECOCKPIT, timing);
	}

	/// <summary>
	/// Maps a display mode to its button tween set; any other mode gives null.
	/// </summary>
	TweenersPlayer[] getButtonPlayers( BattleCockpit.DISP_MODE dispMode )
	{
		switch(dispMode)
		{
			case BattleCockpit.DISP_MODE.DISP_BATTLE_CARD:
				return this._changePosTypeButtonPosTpl;
			case BattleCockpit.DISP_MODE.DISP_FORMATION_CARD:
				return this._changeFormationButtonPosTpl;
		}
		return null;
	}

	TweenersPlayer[] getLabelPlayers( BattleCockpit.DISP_MODE dispMode )
	{
		switch( dispMode)
		{
			case BattleCockpit.DISP_MODE.DISP_BATTLE_CARD:
				return this._changePosNumLabelTpl;
			case BattleCockpit.DISP_MODE.DISP_FORMATION_CARD:
				return this._changeFormationNumLabelTpl;
		}
		return null;
	}

	/// <summary>
	/// Gathers both the regular and the party assist characters and creates one AssistIcon per
	/// distinct character code. The first occurrence wins, later duplicates are skipped, and each
	/// load starts immediately with no callback.
	/// </summary>
	void createAssistIcons()
	{
		List<AbstractCharacter> assists = new List<AbstractCharacter> ();
		DataManager dataManager = SingletonBase<DataManager>.getInstance ();
		PlayerCharacter plchar = dataManager.player.getMine().getCurrentPlayerCharacter ();
		assists.AddRange (plchar.playerDungeon.assistCharacters);
		assists.AddRange (plchar.playerDungeon.assistPartyCharacters);

		assists.ForEach (assist => {

			string characterCode = assist.characterCode;
			if( this._assistIcons.ContainsKey(characterCode) )
			{
				return;
			}
			AssistIcon icon = new AssistIcon(assist);
			icon.loadRequest(null);
			this._assistIcons.Add(characterCode, icon);
		});
	}

	/// <summary>
	/// Returns null for an unknown code, and also while the icon is still loading or has failed,
	/// since its texture is set only on success.
	/// </summary>
	Texture getAvatarIcon(string characterCode)
	{
		if(!this._assistIcons.ContainsKey(characterCode))
		{
			return null;
		}

		AssistIcon icon = (AssistIcon)this._assistIcons[characterCode];

		return icon.tex;

	}

	/// <summary>
	/// An unknown code returns without calling onFinished; a known one goes to loadRequest, which
	/// retries a failed load.
	/// </summary>
	void requestAvatarIcon(string characterCode, System.Action onFinished = null)
	{
		if(!this._assistIcons.ContainsKey(characterCode))
		{
			return ;
		}
		AssistIcon icon = (AssistIcon)this._assistIcons[characterCode];

		icon.loadRequest (onFinished);
	}

}
