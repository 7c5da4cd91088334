/*
 * Bottom-left cockpit panel that holds the hand cards and the reply charger. It forwards button
 * presses to the GameMainCockpit supplied through setParam, and drives the tween players used for
 * framing in and out. The click handlers go through UIInteractionUtils with a sound and call a
 * cockpit select method only when the param and cockpit exist. The reply handlers call the cockpit
 * directly, so setParam must have run before they fire.
 */
using UnityEngine;

public class GameMainCockpitBottomLeftObject : AbstractPrefab, IGameMainCockpitPrefab
{
	[SerializeField]
	private TweenersPlayer[] _objPlayers;

	[SerializeField]
	private HandCardController _handCardCtrl;

	[SerializeField]
	private CockpitReplyChargerController _replyChargerCtrl;

	[SerializeField]
	protected TweenersPlayer _cancelButtonMtp;

	[SerializeField]
	private TweenersPlayer[] _changePosNumLabelTp;

	[SerializeField]
	private GameMainCockpit.Button[] _buttons;

	private GameMainCockpitBottomLeftObjectParam _param;

	public HandCardController handCardCtrl => _handCardCtrl;

	public CockpitReplyChargerController replyChargerCtrl => _replyChargerCtrl;

	public GameMainCockpit.Button[] gameMainCockpitButtons => _buttons;

	/// <summary>
	/// True only when every panel player has finished its end tweens; an empty array counts as
	/// finished.
	/// </summary>
	public bool isFinishedEndAnim
	{
		get
		{
			TweenersPlayer[] objPlayers = _objPlayers;
			foreach (TweenersPlayer tweenersPlayer in objPlayers)
			{
				if (!tweenersPlayer.isEndTweenerListEnded())
				{
					return false;
				}
			}
			return true;
		}
	}

	public void onClickDeckCardButton()
	{
		// The && chain yields false when _param or its cockpit is missing, and otherwise the
		// result of selectDeck is handed to clickIconButtonProc.
		UIInteractionUtils.clickIconButtonProc(() => _param != null && _param.cockpit != null && _param.cockpit.selectDeck(), null, null, SoundDef.SE_COMMON.PAGE_CHANGE);
	}

	public void onClickPrizeCardButton()
	{
		UIInteractionUtils.clickIconButtonProc(() => _param != null && _param.cockpit != null && _param.cockpit.selectPrize(), null, null, SoundDef.SE_COMMON.PAGE_CHANGE);
	}

	public void onClickClassCardButton()
	{
		UIInteractionUtils.clickIconButtonProc(() => _param != null && _param.cockpit != null && _param.cockpit.selectClass(), null, null, SoundDef.SE_COMMON.PAGE_CHANGE);
	}

	public void onClickMoveCardButton()
	{
		UIInteractionUtils.clickIconButtonProc(() => _param != null && _param.cockpit != null && _param.cockpit.selectMove(), null, null, SoundDef.SE_COMMON.PAGE_CHANGE);
	}

	public void onClickSoloCardButton()
	{
		UIInteractionUtils.clickIconButtonProc(() => _param != null && _param.cockpit != null && _param.cockpit.selectSolo(), null, null, SoundDef.SE_COMMON.PAGE_CHANGE);
	}

	public void onClickCoopCardButton()
	{
		UIInteractionUtils.clickIconButtonProc(() => _param != null && _param.cockpit != null && _param.cockpit.selectCoop(), null, null, SoundDef.SE_COMMON.PAGE_CHANGE);
	}

	public void onClickShuffleButton()
	{
		// Same pattern as the other card buttons but with the deck-shuffle sound.
		UIInteractionUtils.clickIconButtonProc(() => _param != null && _param.cockpit != null && _param.cockpit.selectShuffle(), null, null, SoundDef.SE_COMMON.DECK_SHUFFLE);
	}

	public void onClickCancelButton()
	{
		// Uses the cancel variant of the click helper and the CANCEL sound.
		UIInteractionUtils.clickCancelButtonProc(() => _param != null && _param.cockpit != null && _param.cockpit.selectCancelButton(), null, null, SoundDef.SE_COMMON.CANCEL);
	}

	/// <summary>
	/// Unlike the click handlers, this does not check _param, so it needs a param with a cockpit.
	/// </summary>
	public void onPressReplyButton()
	{
		_param.cockpit.onPressReplyButton();
	}

	public void onClickReplyButton()
	{
		_param.cockpit.onClickReplyButton();
	}

	public void setActiveCancelButton(bool isActive)
	{
		// Only toggles visibility; frameInCancelButton and frameOutCancelButton play the tweens.
		_cancelButtonMtp.gameObject.SetActive(isActive);
	}

	public void frameInCancelButton()
	{
		_cancelButtonMtp.playStartTweenerList();
	}

	public void frameOutCancelButton()
	{
		_cancelButtonMtp.playEndTweenerList();
	}

	public void frameIn()
	{
		// Framing in also resets the class-button display state of the hand cards.
		_objPlayers.playAllStart();
		handCardCtrl.resetClassButtonDisped();
	}

	public void frameOut()
	{
		// Framing out also ends the position-number label tweens, which frameIn does not start
		// again.
		_objPlayers.playAllEnd();
		playEndChangePosNumLabelTp();
	}

	/// <summary>
	/// Covers only the panel players, not the cancel button or the position-number labels.
	/// </summary>
	public bool isFrameInEnded()
	{
		return _objPlayers.isAllStartTweenListEnded();
	}

	public bool isFrameOutEnded()
	{
		return _objPlayers.isAllEndTweenListEnded();
	}

	public void playStartChangePosNumLabelTp()
	{
		// Plays from each tween's current value, so an interrupted animation continues from where
		// it stopped rather than jumping.
		_changePosNumLabelTp.playAllStartWithCurrentValue();
	}

	public void playEndChangePosNumLabelTp()
	{
		_changePosNumLabelTp.playAllEndWithCurrentValue();
	}

	public void onFinishedMoveButtonFrameIn()
	{
		SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.MOVE_SELECTABLE);
	}

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		// A param of another type, or null, is ignored and the previous param is kept.
		GameMainCockpitBottomLeftObjectParam gameMainCockpitBottomLeftObjectParam = prefabParam as GameMainCockpitBottomLeftObjectParam;
		if (!(gameMainCockpitBottomLeftObjectParam == null))
		{
			_param = gameMainCockpitBottomLeftObjectParam;
			// Places the panel and passes each child controller its own param.
			base.transform.localPosition = gameMainCockpitBottomLeftObjectParam.localPosition;
			_handCardCtrl.setParam(gameMainCockpitBottomLeftObjectParam.handCardCtrlParam);
			_replyChargerCtrl.setParam(gameMainCockpitBottomLeftObjectParam.replyChargerCtrlParam);
		}
	}

	private void Start()
	{
		Sys.assert(_handCardCtrl != null, "handCardCtrl is null.");
		Sys.assert(_replyChargerCtrl != null, "replyChargerCtrl is null.");
	}
}
