/*
 * Drives the row of hand card slots and the buttons around it. Start numbers the HandCard children
 * in order, hides every child and creates empty per-type tables for MOVE, SOLO and COOP. init must
 * come after Start, because it wires the callbacks into each slot and caches the current
 * character's hand for every card type and possession type, skipping BATTLE and FORMATION.
 * updateCardInfo reads one cached array, fills the slots with it and refreshes their co-op request
 * icons. The entry and exit methods are state hooks for frame-in, frame-out, focus-in and
 * focus-out that toggle cards and buttons and move the focused index between _focusCardIndex,
 * where -1 means none, and _unfocusCardIndexList.
 */
using System;
using System.Collections.Generic;
using static MasterClass;
using UnityEngine;

public class HandCardController : AbstractHandCardController {
	[SerializeField]
	protected UIButtonCustom _moveButton = null;
	[SerializeField]
	protected UIButtonCustom _coopButton = null;
    [SerializeField]
    protected UIButtonCustom _soloButton = null;
	[SerializeField]
	protected UILabel _prizeNumLabel = null;

    [SerializeField]
    protected TweenersPlayer _coopButtonTp = null;

    [SerializeField]
    private BattleHandCardTypeController _cardTypeCtrl = null;

    [SerializeField]
    protected TweenersPlayer _loopClassButtonTpl = null;

    [SerializeField]
    protected TweenersPlayer _classButtonSetActiveTpl = null;

    [SerializeField]
    protected UISprite _classButtonSprite = null;

    [SerializeField]
    protected UIButtonCustom _classButton = null;

    private HandCardControllerParam _param = null;

    /// <summary>
    /// Hand cache keyed by card type, then possession type. The arrays may hold null slots, which
    /// isPosEnableCard skips.
    /// </summary>
    private Dictionary<MasterCard.TYPE, Dictionary<PossessionCard.TYPE, PossessionCard[]>> _cardList = new Dictionary<MasterCard.TYPE, Dictionary<PossessionCard.TYPE, PossessionCard[]>>();

    /// <summary>
    /// Whether the class button is currently shown; ctlClassButtonActive plays a tween only when
    /// asked for the other state.
    /// </summary>
    bool _classButtonDisped = true;

    /**
	 * Start
	 */
    public void Start() {
        Sys.assert( _moveButton != null, "Move Button is null." );
        Sys.assert( _coopButton != null, "Coop Button is null." );
        Sys.assert( _soloButton != null, "Solo Button is null." );
		Sys.assert( _prizeNumLabel != null, "prizeNumLabel is null." );
        Sys.assert( _cardTypeCtrl != null, "cardTypeCtrl is null." );
        Sys.assert( _loopClassButtonTpl != null, "loopClassButtonTpl is null." );
        Sys.assert( _classButtonSetActiveTpl != null, "classButtonSetActiveTpl is null." );
        Sys.assert( _classButtonSprite != null, "classButtonSprite is null." );
        Sys.assert( _classButton != null, "classButton is null." );
        Sys.assert( _handCardObj != null, "Game Main Scene is none." );

        // 手持ち
        int idx = 0;
		// Only children carrying a HandCard get an index, so other children leave no gap: children
		// card, label, card get indices 0 and 1. Every child is deactivated either way.
		foreach( Transform child in _handCardObj.transform ) {
			HandCard handCard = child.GetComponent<HandCard>();
			if( handCard != null ) {
                handCard.index = idx;
				_handCards.Add( idx, handCard );
                _unfocusCardIndexList.Add( idx );
                idx++;
            }
            child.gameObject.SetActive( false );
        }

        initShuffleButton();

        // init looks up each non-skipped card type in this dictionary, so these keys must exist
        // before it runs.
        this._cardList.Add( MasterCard.TYPE.MOVE, new Dictionary<PossessionCard.TYPE, PossessionCard[]>() );
        this._cardList.Add( MasterCard.TYPE.SOLO, new Dictionary<PossessionCard.TYPE, PossessionCard[]>() );
        this._cardList.Add( MasterCard.TYPE.COOP, new Dictionary<PossessionCard.TYPE, PossessionCard[]>() );
    }

	public void init( Action<int> onClickCard, Func<Card, List<string>, bool> canUse, Action<Card, MasterClass.GRADE?> onLongPressCard ) {
		// Keys 0 to Count-1 match the sequential indices assigned in Start, and each slot is cast
		// to HandCard.
		for( int i = 0; i < _handCards.Count; ++i ) {
			((HandCard)_handCards[ i ]).init( onClickCard, canUse, onLongPressCard );
        }

        PlayerDungeonPlay dungeonPlay = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;

        foreach ( MasterCard.TYPE cardType in EnumExtension.Values<MasterCard.TYPE>() ) {
            if ( cardType == MasterCard.TYPE.BATTLE || cardType == MasterCard.TYPE.FORMATION ){
                continue;
            }

            foreach ( PossessionCard.TYPE posType in EnumExtension.Values<PossessionCard.TYPE>() ) {
                // A pair that is already cached is kept, so calling init again does not reload it.
                if ( this._cardList[ cardType ].ContainsKey( posType ) ) {
                    continue;
                }

                this._cardList[ cardType ].Add( posType, dungeonPlay.getHandCards( posType, cardType ) );
            }
        }
    }
    /// カードにフォーカス
    public MasterCard.TYPE cardFocusIn( int index ) {
        // Buttons stay disabled while a card is focused and are re-enabled by cardFocusOut or
        // entryPlayerProcess.
        this.setEnableCardFocusDuringButtons( false );

        this._focusCardIndex = index;

        // The index goes back to the unfocused list in exitFrameIn or exitFocusOut.
        this._unfocusCardIndexList.Remove( index );

        Sys.assert( this._handCards.ContainsKey( index ), "Not exist key : " + index );

        // プレイヤーにフォーカスしているカード情報を更新
        _param.scene.onFocusInCard( this._handCards[ index ].card.data, this._handCards[ index ].type );

        this.dispCardDesc( this._handCards[ index ].card.data );

        // The card's rarity picks the sound effect through SE_LIST, and the value is cast through
        // int to the common sound enum.
        Sys.assert( SE_LIST.ContainsKey( this._handCards[ index ].card.data.m.rarity ), "Unknown se type" );

        SoundManager.getInstance().playSE( (SoundDef.SE_COMMON)(int)SE_LIST[ this._handCards[ index ].card.data.m.rarity ] );

        // Returns the focused card's master type to the caller.
        return this._handCards[ index ].card.data.m.type;
    }
    /// カードのフォーカスを外す
    public void cardFocusOut() {
        this.setEnableCardFocusDuringButtons( true );

        _param.scene.onFocusOutCard();

        this.focusOutProcess();
    }

    /// プレイヤー切替処理エントリー
    public void entryPlayerProcess() {
        this.setEnableCardFocusDuringButtons( true );
    }

    /// プレイヤー切替処理エグジット
    public void exitPlayerProcess() {
        // カードにフォーカスがあるとき
        if ( this._descController != null && !this._descController.isHide ) {
            // 説明文隠す
            this.undispCardDesc();

            // Guards against _focusCardIndex being -1 or otherwise not a slot key.
            if ( this._handCards.ContainsKey( this._focusCardIndex ) ) {
                // フォーカス枠外す
                this._handCards[ this._focusCardIndex ].focusFrameOutPlayer.playStartTweenerList();
            }
        }
    }

    public void entryStateNone() {
    }


    /// カード情報の更新
    public void updateCardInfo( MasterCard.TYPE cardType, PossessionCard.TYPE posType, EnumBit64<DungeonPlay.REQUEST> requests, EnumBit64<AbstractUnit.CONDITION> conditions, EnumBit32<BattleAttr.TOLERANCE> tolerances ) {
        Sys.assert( DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon != null, "Playing Data is null." );
        Sys.assert( this._cardList.ContainsKey( cardType ), "Not exist card type." );

        // The indexer throws if init has not cached this card type and possession type pair.
        var cards = this._cardList[ cardType ][ posType ];

        initCards();

        MasterClass.GRADE? grade = null;
        // Only class-held cards carry a grade, taken from the current character's class; all other
        // possession types pass null.
        if ( posType == PossessionCard.TYPE.CLASS ) {
            grade = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().avatar.classInfo.grade;
        }

        this.setCardInfo( cardType, cards, grade, requests, conditions, tolerances );
        this.setCardsActive( true );

        // 手札種別変更ボタンの更新
        this._cardTypeCtrl.select( posType );
    }

    /// フレームイン時の初期化処理エントリー
    public void entryFrameIn( bool changePosType=false ) {
        this.frameInCards();

        // When only the possession type changes, the change button's display is left as it is.
        if ( !changePosType ) {
            this.ctlChangePosTypeButtonDisp( true );
        }
    }
    /// フレームイン時の初期化処理エグジット
    public void exitFrameIn() {
        // Puts the focused index back once, without duplicates, and clears the focus to -1.
        if ( this._focusCardIndex >= 0 ) {
            if ( !this._unfocusCardIndexList.Contains( this._focusCardIndex ) ) {
                this._unfocusCardIndexList.Add( this._focusCardIndex );
            }
            this._focusCardIndex = -1;
        }

        // チュートリアル
        NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.ELEMENT_TYPE_INIT );
    }

    /// フレームアウト時の初期化処理エントリー
    public void entryFrameOut() {
        this.frameOutCards();
    }

    /// フレームアウト時の初期化処理エグジット
    public void exitFrameOut( bool changePosType = false ) {
        this.setCardsActive( false );
        this.setShuffleButtonEnabled( false );

        // changePosType keeps the change button, matching entryFrameIn.
        if ( !changePosType ) {
            this.setChangePosTypeButtonActive( false );
        }
    }

    /// フォーカスイン時の処理
    public void entryFocusIn() {
        this.focusInCards();
    }
    /// フォーカスイン時の処理
    public void exitFocusIn() {
        this.setShuffleButtonActive( false );
        this.setChangePosTypeButtonActive( false );
    }

    /// フォーカスアウト時の処理
    public void entryFocusOut() {
        this.focusOutCards();

        this.setShuffleButtonActive( true );

        this.setChangePosTypeButtonActive( true );

        this.resetClassButtonDisped();
    }

    /// フォーカスアウト時の処理
    public void exitFocusOut() {
        // Runs without a range check: whatever _focusCardIndex holds is added once, and then it is
        // reset to -1.
        if ( !this._unfocusCardIndexList.Contains( this._focusCardIndex ) ) {
            this._unfocusCardIndexList.Add( this._focusCardIndex );
        }
        this._focusCardIndex = -1;
    }

    /// フォーカス枠外す処理
    public void entryAfterFocusFrameOut() {
        this.frameOutNotFocusCards();
    }


    /// フォーカスアウト時の処理
    public void focusOutProcess() {
        undispCardDesc();
    }

    ///	カードのシャッフル処理
	public void initShuffleCards() {
		frameOutCards();
    }

	// リロードアイコン回転
	public void executeReloadIcon() {
		rotateReloadIcon();
    }

    /// カード種別のみ指定して配置可能か
    public bool isPosEnableCard( MasterCard.TYPE cardType, PossessionCard.TYPE posType ) {
        // A disabled class button blocks placement for every card type, not just class cards.
        if ( this._classButton != null && !this._classButton.enabled ) {
            return false;
        }

        PossessionCard[] cards = this._cardList[ cardType ][ posType ];

        // Returns true at the first non-null slot; an all-null or empty array gives false.
        foreach ( var card in cards ) {
            if ( card != null ) {
                return true;
            }
        }

        return false;
    }

    public void setCoopButtonAnim() {
        if ( this._coopButton.enabled ) {
            // The wait-loop listener is added at most once, so repeated calls do not stack it;
            // disabling the button clears every finish listener on the player.
            if ( this._coopButtonTp.onStartTweenerFinished.Count == 0 ) {
                this._coopButtonTp.onStartTweenerFinished.Add( new EventDelegate( () => {
                    this._coopButtonTp.playWaitTweenerList();
                } ) );
            }
        } else if ( this._coopButtonTp.onStartTweenerFinished.Count > 0 ) {
            this._coopButtonTp.onStartTweenerFinished.Clear();
        }
    }

    public void setButtonEnabled( bool moveButtonEnebled, bool soloButtonEnabled, bool coopButtonEnabled ) {
        this._moveButton.enabled = moveButtonEnebled;
        this._soloButton.enabled = soloButtonEnabled;
        this._coopButton.enabled = coopButtonEnabled;
    }

    public void setCoopButtonEnabled( bool enabled ) {
        // This can only turn the button off: once it is disabled, passing true leaves it disabled.
        if ( this._coopButton.enabled ) {
            this._coopButton.enabled = enabled;
        }
    }

	public void setPrizeCount( int count ) {
		this._prizeNumLabel.text = count.ToString();
    }

    public void ctlClassButtonEffect( bool active ) {
        if ( !active && !this._loopClassButtonTpl.isStartTweenerListEnded() ) {
            this._loopClassButtonTpl.playEndTweenerList();
            return;
        }

        if ( active && this._loopClassButtonTpl.isStartTweenerListEnded() ) {
            this._loopClassButtonTpl.playStartTweenerList();
        }
    }

    public void ctlClassButtonActive( bool isActive ) {
        // Repeated requests for the current state are skipped. Showing plays the end tween list
        // and hiding plays the start tween list.
        if ( isActive == this._classButtonDisped ) {
            return;
        }

        if ( isActive ) {
            this._classButtonSetActiveTpl.playEndTweenerList();
        } else {
            this._classButtonSetActiveTpl.playStartTweenerList();
        }

        this._classButtonDisped = isActive;
    }

    public void resetClassButtonDisped() {
        this._classButtonDisped = true;
    }

    public override void setParam( AbstractPrefabParam prefabParam ) {
        HandCardControllerParam par = prefabParam as HandCardControllerParam;
        // Other parameter types are ignored and leave _param unchanged; cardFocusIn, cardFocusOut
        // and addTiming read _param.scene.
        if ( par == null ) {
            return;
        }

        _param = par;
    }

    private void setCardsActive( bool active ) {
        foreach( var card in this._handCards.Values ) {
            // Only cards already active in the hierarchy are switched, and slots that are inactive
            // stay untouched.
            if ( card.gameObject.activeInHierarchy ) {
                card.gameObject.SetActive( active );
            }
        }
    }

    /// カード情報のセット
    protected void setCardInfo( MasterCard.TYPE type, PossessionCard[] cards, GRADE? grade, EnumBit64<DungeonPlay.REQUEST> requests, EnumBit64<AbstractUnit.CONDITION> conditions, EnumBit32<BattleAttr.TOLERANCE> tolerances ) {
        this.setCardInfo( type, cards, grade );

        foreach ( AbstractHandCard card in this._handCards.Values ) {
            // Every registered slot is expected to be a HandCard here. The request icon is
            // refreshed on each slot, including empty ones, which hide it.
            HandCard handcard = card as HandCard;

            handcard.updateRequestIcon( requests, conditions, tolerances );
        }
    }

    protected override void addTiming( TutorialDef.TIMING timing ) {
        // Tutorial timings are recorded under the ENHANCE_REG location of the scene's tutorial.
        this._param.scene.tutorial.addTiming( TutorialDef.LOCATION.ENHANCE_REG, timing );
    }
}


/// <summary>
/// Holds the inspector-set parameters handed to setParam; the scene is used for focus notifications
/// and tutorial timings.
/// </summary>
public class HandCardControllerParam : AbstractPrefabParam {
    /// シーン
    [SerializeField]
    private GameMainScene _scene = null;
    public GameMainScene scene { get { return this._scene; } }
}
