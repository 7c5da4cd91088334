/*
 * Shows, for the current player character, either the dungeon's remaining time or, in escape mode,
 * the escape turns left and their maximum. Start picks one view from the escape flag and fills it.
 * Update refreshes the active view every frame, and when the flag first turns true it activates
 * the escape views and plays the transition tweens.
 */
using UnityEngine;
using System.Collections.Generic;

public class CockpitDungeonTimeController : MonoBehaviour {
	[SerializeField]
	GameObject _timeRoot;

	[SerializeField]
	TweenersPlayer _timeEndTp;

	[SerializeField]
	UILabel _timeLabel;

	[SerializeField]
	List<GameObject> _escapeRoots;

	[SerializeField]
	List<TweenersPlayer> _escapeStartTps;

	[SerializeField]
	List<UILabel> _escapeTurnLabels;

	[SerializeField]
	List<UILabel> _escapeTurnMaxLabels;

	bool _isEscape;

	void Awake() {
		// Unity calls neither Start nor Update until something enables this component.
		enabled = false;
	}

	// Use this for initialization
	void Start () {
		Sys.assert(this._timeRoot != null, "_timeRoot is null.");
		Sys.assert(this._timeEndTp != null, "_timeEndTp is null.");
		Sys.assert(this._timeLabel != null, "_timeLabel is null.");
		Sys.assert(this._escapeRoots != null, "_escapeRoots is null.");
		Sys.assert(this._escapeStartTps != null, "_escapeStartTps is null.");
		Sys.assert(this._escapeTurnLabels != null, "_escapeTurnLabels is null.");
		Sys.assert(this._escapeTurnMaxLabels != null, "_escapeTurnMaxLabels is null.");

		PlayerCharacter character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();

		// The flag read here picks the starting view and is the baseline Update compares against
		// to detect the change into escape.
		this._isEscape = character.playerDungeon.isEscape;
		if (!this._isEscape) {
			this._timeRoot.SetActive(true);
			this._escapeRoots.ForEach((GameObject obj) => {
				obj.SetActive(false);
			});
			updateTime();
		}
        else {
			this._timeRoot.SetActive(false);
			this._escapeRoots.ForEach((GameObject obj) => {
				obj.SetActive(true);
			});
			updateEscapeTurn();
		}

	}
	
	// Update is called once per frame
	void Update () {
		PlayerCharacter character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Skips the frame while the character has no dungeon in play.
		if (!character.isExistPlayingCharacterDungeon()) {
			return;
		}

		// 一度でも逃走状態になったら
		//状態が切り替わらない前提の処理
		if(!_isEscape && character.playerDungeon.isEscape){
			// Only a false-to-true change triggers this. startEscape shows the escape views, then
			// plays the time view's end tweens and each escape start tween.
			startEscape();
		}

        this._isEscape = character.playerDungeon.isEscape;
		if (!_isEscape) {
			updateTime();
		}
        else {
			updateEscapeTurn();
		}
	}


	/// <summary>
	/// 時間の更新を行う
	/// </summary>
	void updateTime() {
		PlayerCharacter playerCharacter = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		Dungeon playingDungeon = playerCharacter.getPlayingDungeon();

		// 表記の更新.
		this._timeLabel.text = UIFormat.formatDungeonRemainingTime(playingDungeon.closeTime);
	}

	/// <summary>
	/// 逃走状態への移行開始があった際に行う処理
	/// </summary>
	void startEscape() {
		this._isEscape = true;
		this._escapeRoots.ForEach((GameObject obj) => {
			obj.SetActive(true);
		});

		this._timeEndTp.playStartTweenerList();
		this._escapeStartTps.ForEach((TweenersPlayer tp) => {
			tp.playStartTweenerList();
		});
	}
	/// <summary>
	/// 逃走中のターン表記の数値更新を行う
	/// </summary>
	void updateEscapeTurn() {
		PlayerCharacter character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();

		this._escapeTurnLabels.ForEach((UILabel label) => {
			// Turns left is escapeTurnMax minus escapeTurn, so a max of 5 with turn 2 shows 3.
			// Every label in a list receives the same text.
			label.text = (character.playerDungeon.escapeTurnMax - character.playerDungeon.escapeTurn).ToString();
		});
		this._escapeTurnMaxLabels.ForEach((UILabel label) => {
			label.text = character.playerDungeon.escapeTurnMax.ToString();
		});
	}
}
