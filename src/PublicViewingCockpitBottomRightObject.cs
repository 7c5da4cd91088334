/*
 * Holds the round-table and end-viewing buttons at the bottom right. The click handlers forward to
 * the cockpit stored in _param by setParam; before setParam runs, or with no cockpit, a click's
 * delegate returns false. roundTableSetActive shows and hides the round-table button with tweens.
 */
using UnityEngine;

/// <summary>
/// 公開観戦画面下部の右にあるオブジェクト
/// 円卓参加ボタンなど.
/// </summary>
public class PublicViewingCockpitBottomRightObject : AbstractPrefab, IPublicViewingCockpitPrefab {

	[SerializeField]
	private TweenersPlayer[] _players = null;

	/// <summary>
	/// 円卓参加ボタン親.
	/// </summary>
	[SerializeField]
	private UIWidget _roundTableButtonParent = null;

	/// <summary>
	/// 各ボタンのプレハブなどを出し入れするプレイヤー.
	/// </summary>
	[SerializeField]
	private TweenersPlayer _roundTablePlayers = null;

	private PublicViewingCockpitBottomRightObjectParam _param = null;

	public void frameIn() {
		_players.playAllStart();
	}

	public void frameOut() {
		_players.playAllEnd();
	}

	/// <summary>
	/// 円卓参加ボタン押下.
	/// </summary>
	public void onClickRoundTableConference() {
		UIInteractionUtils.clickIconButtonProc(
			delegate() {
				// The delegate's boolean is the cockpit's accept or refuse result, which is false
				// while its task queue is busy.
				return _param != null && _param.cockpit != null && _param.cockpit.selectQuestion();
			}, null, null, SoundDef.SE_COMMON.SELECT_AND_CLOSE, SoundDef.SE_COMMON.STAGE_BUTTON_SE, SoundDef.SE_COMMON.STAGE_BUTTON_SE
		);
	}

	/// <summary>
	/// 公開終了ボタン.
	/// </summary>
	public void onClickEndView() {
		UIInteractionUtils.clickIconButtonProc(
			delegate() {
				return _param != null && _param.cockpit != null && _param.cockpit.selectPublicViewing();
			}, null, null, SoundDef.SE_COMMON.SELECT_AND_CLOSE, SoundDef.SE_COMMON.STAGE_BUTTON_SE, SoundDef.SE_COMMON.STAGE_BUTTON_SE
		);
	}

	/// <summary>
	/// 円卓ボタン表示状態セット.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	public void roundTableSetActive( bool isActive ) {
		if( isActive ) {
			// Tweens start only from fully hidden (alpha 0) or fully shown (alpha 1); at any value
			// in between, the call does nothing.
			if( _roundTableButtonParent.alpha == 0 ) {
				_roundTablePlayers.playStartTweenerList();
			}
		} else {
			if( _roundTableButtonParent.alpha == 1 ) {
				_roundTablePlayers.playEndTweenerList();
			}
		}
	}

	override public void setParam( AbstractPrefabParam prefabParam ) {
		PublicViewingCockpitBottomRightObjectParam param = prefabParam as PublicViewingCockpitBottomRightObjectParam;
		if( param == null ) {
			return;
		}

		_param = param;
		transform.localPosition = param.localPosition;
	}
}
