/*
 * Represents one hand card slot that forwards player input to the callbacks supplied by init. A
 * tap calls the click callback with the slot index when the card is usable. Otherwise it plays a
 * cancel sound and, if a card is present, shows the unusable message. A long press passes the card
 * data and grade only once the tutorial is finished. updateRequestIcon shows an icon when a co-op
 * card matches any of the given request, condition or tolerance bits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HandCard : AbstractHandCard {
	[SerializeField]
	private TweenersPlayer _requestIconGp = null;

	private Action<Card, MasterClass.GRADE?> _onLongPressCard = null;
	private Action<int> _onClickCard = null;

	/**
	 * 手札カードをセット
	 */
	public void init( Action<int> onClickCard, Func<Card, List<string>, bool> canUse, Action<Card, MasterClass.GRADE?> onLongPressCard ) {
		init( canUse );

		Sys.assert( onClickCard != null, "onClickCard is null." );

        _onClickCard = onClickCard;
        _onLongPressCard = onLongPressCard;
    }

	public override void onClick() {
        Sys.assert( _onClickCard != null, "onClickcard callback is null." );

        // An unusable empty slot only plays the cancel sound, and the click callback is not
        // reached.
        if ( !isUsable() ) {
            if ( card != null ) {
		        dispUnusableCardMsg( null );
            }
            SoundManager.getInstance().playSE( SoundDef.SE_COMMON.CANCEL );
            return;
        }

        _onClickCard( index );
	}

    public override void onLongPress() {
        Sys.assert( _onLongPressCard != null, "onClickcard callback is null." );

        // 持ってない
        if ( _card == null ) {
            return;
        }

        // チュートリアルが終わってない
        bool isTutorialEnd = DataManager.getInstance().player.getMine().playerTutorialState.isTutorialEnd;
        if ( isTutorialEnd == false ) {
            return;
        }

        _onLongPressCard( _card.data, this.grade );
    }

    /// コープ申請アイコンの更新
	public void updateRequestIcon( EnumBit64<DungeonPlay.REQUEST> requests, EnumBit64<AbstractUnit.CONDITION> conditions, EnumBit32<BattleAttr.TOLERANCE> tolerances ) {
		// コープカードでないとき、もしくはステータスがすべて 0 のときは非表示
		if ( _card == null || _card.data.m.type != MasterCard.TYPE.COOP ) {
            _requestIconGp.gameObject.SetActive( false );
			return;
		}

		MasterCard cardM = _card.data.m;
		// The icon is shown when at least one of the three masks shares a bit with the card's
		// masks; the start tween plays only if the icon ended up visible.
		_requestIconGp.gameObject.SetActive( 
            ( cardM.request.isUpAnyBit( requests ) || cardM.condition.isUpAnyBit( conditions ) || cardM.tolerance.isUpAnyBit( tolerances ) )
			);
        if( _requestIconGp.gameObject.activeSelf == true ){
            _requestIconGp.playStartTweenerList();
        }
    }

	protected override void Start() {
		base.Start();
		Sys.assert( _requestIconGp != null, "requestIconGp is null." );
    }
}
