/*
 * Runs a dialog where the player picks one of five characters and one of that character's four
 * decks, then edits, renames, copies or resets that deck. Two SingleItemSelectChoicesController
 * instances drive the icon rows: picking a character refills the deck row and selects that
 * character's current deck, and picking a deck records its slot index. Each click handler runs
 * only while _taskQ is empty and puts its work on that queue, which Update advances every frame.
 * The real data changes come from delegates on the dialog param, which append tasks that this
 * class follows with message dialogs and view refreshes. Copy and paste is a two-click mode: the
 * first click stores the source slot, and a later click on another slot pastes into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckSelectDialog : AbstractDialog<DeckSelectDialogParam> {
	/// <summary>
	/// Wraps a character as an entry in the character row; the label is the character's name and
	/// the sprite never changes.
	/// </summary>
	public class CharacterChoices : IOrderChoices, IItemChoicesOrder<PlayerCharacter> {
		private PlayerCharacter _character;

		public CharacterChoices(PlayerCharacter character) {
			_character = character;
		}

		public string label {
			get { return _character.name; }
		}

		public bool isChangeSprite {
			get { return false; }
		}

		public PlayerCharacter item {
			get { return _character; }
		}
	}

	/// <summary>
	/// Pairs a deck with its slot index within its character, so that selecting a deck can report
	/// the index to onSelectDeck.
	/// </summary>
	public class DeckData {
		private int _deckId;
		private Deck _deck;

		public DeckData(int deckId, Deck deck) {
			_deckId = deckId;
			_deck = deck;
		}

		public int deckId {
			get { return _deckId; }
		}

		public Deck deck {
			get { return _deck; }
		}
	}

	/// <summary>
	/// The label is read from the deck on each access rather than cached, so updateView shows
	/// whatever name the deck holds at that moment.
	/// </summary>
	public class DeckChoices : IOrderChoices, IItemChoicesOrder<DeckData> {
		private DeckData _deckData;

		public DeckChoices(DeckData deckData) {
			_deckData = deckData;
		}

		public string label {
			get { return _deckData.deck.name; }
		}

		public bool isChangeSprite {
			get { return false; }
		}

		public DeckData item {
			get { return _deckData; }
		}
	}

	/// <summary>
	/// Moved onto the selected character icon's local position in onSelectCharacter.
	/// </summary>
	[SerializeField]
	private GameObject _selectHighlight;
	[SerializeField]
	private UILabel _copyPasteButtonLabel;
	/// <summary>
	/// Both sprite sets are switched with SpriteChanger.change: the copy-selected set on the first
	/// copy click, and the normal set when copy mode ends.
	/// </summary>
	[SerializeField]
	private SpriteChanger[] _spriteChangeNormal;
	[SerializeField]
	private SpriteChanger[] _spriteChangeSelectCopy;
	/// <summary>
	/// Disabled while a copy source is held and enabled again when copy mode ends.
	/// </summary>
	[SerializeField]
	private UIButton[] _selectCopyDisableButtons;
	[SerializeField]
	private DeckSelectDialogCharacterIcon[] _characterIcons;
	[SerializeField]
	private DeckSelectDialogDeckIcon[] _deckIcons;

	private SingleItemSelectChoicesController<PlayerCharacter> _characterSelectCtrl;
	private SingleItemSelectChoicesController<DeckData> _deckSelectCtrl;

	/// <summary>
	/// Also used directly as an index into _characterIcons.
	/// </summary>
	private uint _curSelectedCharacterId;
	private int _curSelectedDeckId;

	/// <summary>
	/// Slot remembered by the first copy click; after a rejected paste the character id is set back
	/// to uint.MaxValue and the deck id to 0.
	/// </summary>
	private uint _copySrcCharacterId;
	private int _copySrcDeckId;
	/// <summary>
	/// True from the first copy click until a paste finishes or is rejected for size.
	/// </summary>
	private bool _isSrcSet;

	/// <summary>
	/// Single queue for all dialog work. Clicks are ignored while it holds tasks, Update executes
	/// it, and onEnd force-ends it.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();

	public void onClickDeckEdit() {
		UIInteractionUtils.clickDecideButtonProc(
			() => _taskQ.isEmpty,
			() => {
				// The dialog closes only if the delegate exists and returns true. The close task
				// is queued after the select tasks the delegate added, so it runs once they are
				// done.
				if (param.addSelectDeckTasks(_taskQ, _curSelectedCharacterId, _curSelectedDeckId)) {
					_taskQ.add(
						new Task(
							() => {
								close(null);
							}
						)
					);
				}
			}
		);
	}

	public void onClickDeckNameEdit() {
		UIInteractionUtils.clickIconButtonProc(
			() => _taskQ.isEmpty,
			() => {
				MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
				// This local param shadows the dialog's param field, which is why the player is
				// reached through this.param. The entered text is passed to setDeckName.
				var param = new InputDialogParam(
					locale.get(LocaleDef.COMMON.CHANGE).msg,
					locale.get(LocaleDef.DECK_EDIT.NAME_HELP_MESSAGE).msg,
					this.param.player.getPlayerCharacter(_curSelectedCharacterId).getDeck(_curSelectedDeckId).name,
					10,
					1,
					setDeckName
				);
				_taskQ.add(new GameMainWaitDialogTask(param));
			}
		);
	}

	public void onClickDeckCopyAndPaste() {
		UIInteractionUtils.clickDecideButtonProc(
			() => _taskQ.isEmpty && runDeckCopyAndPaste()
		);
	}

	/// <summary>
	/// Has three outcomes. With no source stored, the current slot becomes the source, copy mode
	/// starts, and it returns true. On the source slot again it returns false and changes nothing.
	/// On any other slot it either rejects the paste for size or queues a confirmation whose
	/// decision button runs copy.
	/// </summary>
	public bool runDeckCopyAndPaste() {
		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
		if (_isSrcSet) {
			if (_curSelectedCharacterId != _copySrcCharacterId || _curSelectedDeckId != _copySrcDeckId) {
				PlayerCharacter srcChara = param.player.getPlayerCharacter(_copySrcCharacterId);
				PlayerCharacter dstChara = param.player.getPlayerCharacter(_curSelectedCharacterId);
				// Example: a 40-card source into a character whose deckCardMax is 30 is rejected,
				// while exactly 30 cards is allowed. A rejection leaves copy mode entirely and
				// shows a notice.
				if (srcChara.getDeck(_copySrcDeckId).cardCount > dstChara.deckCardMax) {
					_isSrcSet = false;
					changeSprite(_spriteChangeNormal);
					setButtonStatus(_selectCopyDisableButtons, true);
					_copyPasteButtonLabel.text = locale.get(LocaleDef.DECK_EDIT.COPY).msg;
					_copySrcCharacterId = uint.MaxValue;
					_copySrcDeckId = 0;
					CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
					param.titleLabel = locale.get(LocaleDef.DECK_EDIT.COPY_NONE_TITLE).msg;
					param.contentLabel = locale.get(LocaleDef.DECK_EDIT.COPY_NONE_TEXT).msg;
					param.button.label = locale.get(LocaleDef.COMMON.ROLLBACK).msg;
					_taskQ.add(new GameMainWaitDialogTask(param));
					return false;
				} else {
					CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
					param.titleLabel = locale.get(LocaleDef.DECK_EDIT.COPY_MESSAGE_TITLE).msg;
					string srcCharaName = srcChara.name;
					string srcDeckName = srcChara.getDeck(_copySrcDeckId).name;
					string dstCharaName = dstChara.name;
					string dstDeckName = dstChara.getDeck(_curSelectedDeckId).name;
					param.contentLabel = UIFormat.replaceDeckCopyMsg(locale.get(LocaleDef.DECK_EDIT.COPY_MESSAGE_TEXT).msg, srcCharaName, srcDeckName, dstCharaName, dstDeckName);
					param.rightButton.label = locale.get(LocaleDef.COMMON.DECISION).msg;
					param.rightButton.callback = copy;
					param.leftButton.label = locale.get(LocaleDef.COMMON.CANCEL).msg;
					// Cancel keeps the source selected, so the player can pick another
					// destination.
					param.leftButton.callback = () => {
						_isSrcSet = true;
					};
					_taskQ.add(new GameMainWaitDialogTask(param));
					return true;
				}
			} else {
				return false;
			}
		} else {
			// First click: the current selection becomes the copy source, and the button label
			// switches to the paste text.
			changeSprite(_spriteChangeSelectCopy);
			setButtonStatus(_selectCopyDisableButtons, false);
			_isSrcSet = true;
			_copyPasteButtonLabel.text = locale.get(LocaleDef.DECK_EDIT.PASTE).msg;
			_copySrcCharacterId = _curSelectedCharacterId;
			_copySrcDeckId = _curSelectedDeckId;
			return true;
		}
	}

	public void onClickDeckInit() {
		UIInteractionUtils.clickIconButtonProc(
			() => _taskQ.isEmpty, 
			() => {
				MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
				CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
				param.titleLabel = locale.get(LocaleDef.DECK_EDIT.INIT_MESSAGE_TITLE).msg;
				param.contentLabel = locale.get(LocaleDef.DECK_EDIT.INIT_MESSAGE_TEXT).msg;
				param.rightButton.label = locale.get(LocaleDef.COMMON.DECISION).msg;
				param.rightButton.callback = initDeck;
				param.leftButton.label = locale.get(LocaleDef.COMMON.CANCEL).msg;
				_taskQ.add(new GameMainWaitDialogTask(param));
			}
		);
	}

	protected override void onEnd() {
		base.onEnd();
		// Stops any queued tasks so none of them runs after the dialog has ended.
		_taskQ.forceEnd();
	}

	protected override IEnumerator initDialog() {
		Sys.assert(_selectHighlight != null, "selectHightlight is null.");
		Sys.assert(_copyPasteButtonLabel != null, "copyPasteButtonLabel is null.");

		// Order matters: both controllers must exist before onSelectCharacter, because it calls
		// _deckSelectCtrl.select. The deck highlighted at start comes from the character's
		// curDeckId inside onSelectCharacter.
		PlayerCharacter curCharacter = param.player.getPlayerCharacter(param.curCharaId);
		Deck curDeck = curCharacter.getDeck(param.curDeckId);

		initCharacterSelectCtrl(curCharacter);
		initDeckSelectCtrl(curDeck);
		onSelectCharacter(curCharacter);
		yield break;
	}

	void Update() {
		_taskQ.execute();
	}

	/// <summary>
	/// Trims the name, and a rejected word shows a dialog and stops. An unchanged name does
	/// nothing. Otherwise it builds one batch of rename tasks, a completion message and a refresh
	/// of the deck labels, then queues it. If any builder returns false the batch is dropped.
	/// </summary>
	private void setDeckName(string deckName) {
		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
		deckName = deckName.Trim();
		if (!checkWord(deckName)) {
			return;
		}
		Deck deck = param.player.getPlayerCharacter(_curSelectedCharacterId).getDeck(_curSelectedDeckId);
		string oldName = deck.name;
		if (oldName == deckName) {
			return;
		}
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if (!param.addSetDeckNameTasks(tasks, _curSelectedCharacterId, _curSelectedDeckId, deckName)) {
			return;
		}
		if (!addSaveDeckCompleteMessageDialogTasks(tasks, UIFormat.replaceChangeDeckName(locale.get(LocaleDef.DECK_EDIT.SAVE_MESSAGE_TEXT).msg, oldName, deckName))) {
			return;
		}
		tasks.Add(
			new Task(
				() => {
					foreach (var icon in _deckIcons) {
						icon.updateView();
					}
				}
			)
		);
		_taskQ.add(tasks);
	}

	/// <summary>
	/// Queues the copy batch with its completion message, then a separate task that leaves copy
	/// mode after the batch. If the param delegate is missing or returns false, nothing is queued
	/// and copy mode stays on.
	/// </summary>
	private void copy() {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if (!param.addCopyDeckTasks(tasks, _copySrcCharacterId, _copySrcDeckId, _curSelectedCharacterId, _curSelectedDeckId)) {
			return;
		}
		if (!addCopyDeckCompleteMessageDialogTasks(tasks)) {
			return;
		}
		_taskQ.add(tasks);
		_taskQ.add(
			new Task(
				() => {
					changeSprite(_spriteChangeNormal);
					setButtonStatus(_selectCopyDisableButtons, true);
					_isSrcSet = false;
					_copyPasteButtonLabel.text = DataManager.getInstance().masterLocale.get(LocaleDef.DECK_EDIT.COPY).msg;
				}
			)
		);
	}

	/// <summary>
	/// Builds the reset tasks with the delegate, adds a completion message naming the deck, and
	/// queues them as one batch.
	/// </summary>
	private void initDeck() {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if (!param.addInitDeckTasks(tasks, _curSelectedCharacterId, _curSelectedDeckId)) {
			return;
		}
		PlayerCharacter character = param.player.getPlayerCharacter(_curSelectedCharacterId);
		Deck deck = character.getDeck(_curSelectedDeckId);
		if (!addInitDeckCompleteMessageDialogTasks(tasks, deck.name)) {
			return;
		}
		_taskQ.add(tasks);
	}

	private void changeSprite(SpriteChanger[] spriteChangers) {
		// A null array and null entries are skipped.
		if (spriteChangers == null) {
			return;
		}
		foreach (var spriteChanger in spriteChangers) {
			if (spriteChanger == null) {
				continue;
			}
			spriteChanger.change();
		}
	}

	private void setButtonStatus(UIButton[] buttons, bool enabled) {
		// Null entries are skipped; the array itself is iterated without a null check.
		foreach (var button in buttons) {
			if (button == null) {
				continue;
			}
			button.isEnabled = enabled;
		}
	}

	private void initCharacterSelectCtrl(PlayerCharacter currentCharacter) {
		_characterSelectCtrl = new SingleItemSelectChoicesController<PlayerCharacter>(onSelectCharacter, currentCharacter, true);
		Player player = param.player;
		// The row has five fixed slots, and character id i goes to icon i. Each icon's init runs
		// before setData, because setData calls the isSelected callback that init supplies.
		for (uint i = 0; i < 5; i++) {
			DeckSelectDialogCharacterIcon icon = _characterIcons[i];
			PlayerCharacter character = player.getPlayerCharacter(i);
			_characterSelectCtrl.init(icon);
			icon.setData(new CharacterChoices(character));
		}
	}

	/// <summary>
	/// Refills all four deck icons for this character and selects the slot that matches
	/// character.curDeckId. If curDeckId is outside 0–3, defaultSelectDeckData stays null and
	/// select receives null.
	/// </summary>
	private void onSelectCharacter(PlayerCharacter character) {
		_curSelectedCharacterId = character.characterId;
		_selectHighlight.transform.localPosition = _characterIcons[_curSelectedCharacterId].transform.localPosition;
		DeckData defaultSelectDeckData = null;
		int curDeckId = character.curDeckId;
		for (int i = 0; i < 4; i++) {
			DeckSelectDialogDeckIcon icon = _deckIcons[i];
			Deck deck = character.getDeck(i);
			DeckData deckData = new DeckData(i, deck);
			icon.setData(new DeckChoices(deckData));
			if (i == curDeckId) {
				defaultSelectDeckData = deckData;
			}
		}
		_deckSelectCtrl.select(defaultSelectDeckData);
	}

	private void initDeckSelectCtrl(Deck currentDeck) {
		// Created with no initial selection; onSelectCharacter sets one during initDialog.
		_deckSelectCtrl = new SingleItemSelectChoicesController<DeckData>(onSelectDeck, null, true);
		for (int i = 0; i < 4; i++) {
			DeckSelectDialogDeckIcon icon = _deckIcons[i];
			_deckSelectCtrl.init(icon);
		}
	}

	private void onSelectDeck(DeckData deckData) {
		// Stores only the slot index; the owning character comes from _curSelectedCharacterId.
		_curSelectedDeckId = deckData.deckId;
	}

	/// <summary>
	/// Returns true when the name is acceptable, which is the reverse of what UICheckWord.checkWord
	/// reports. On rejection the dialog's button reopens name input through onClickDeckNameEdit.
	/// </summary>
	private bool checkWord(string deckName) {
		if (!UICheckWord.checkWord(deckName)) {
			return true;
		}
		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		param.titleLabel = locale.get(LocaleDef.DECK_EDIT.OUTOFCHAR_TITLE).msg;
		param.contentLabel = locale.get(LocaleDef.DECK_EDIT.OUTOFCHAR_TEXT).msg;
		param.button.label = locale.get(LocaleDef.COMMON.ROLLBACK).msg;
		param.button.callback = onClickDeckNameEdit;
		_taskQ.add(new GameMainWaitDialogTask(param));
		return false;
	}

	/// <summary>
	/// This and the next two builders always return true. Each appends its message dialog to the
	/// batch, so the message appears after the change tasks added before it.
	/// </summary>
	private bool addSaveDeckCompleteMessageDialogTasks(TaskSystem.Tasks tasks, string contentLabel) {
		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		param.titleLabel = locale.get(LocaleDef.DECK_EDIT.SAVE_COMPLETE_TITLE).msg;
		param.contentLabel = contentLabel;
		param.button.label = locale.get(LocaleDef.COMMON.ROLLBACK).msg;
		tasks.Add(new GameMainWaitDialogTask(param));
		return true;
	}

	private bool addCopyDeckCompleteMessageDialogTasks(TaskSystem.Tasks tasks) {
		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		param.titleLabel = locale.get(LocaleDef.DECK_EDIT.COPY_COMPLETE_TITLE).msg;
		param.contentLabel = locale.get(LocaleDef.DECK_EDIT.COPY_COMPLETE_TEXT).msg;
		param.button.label = locale.get(LocaleDef.COMMON.ROLLBACK).msg;
		tasks.Add(new GameMainWaitDialogTask(param));
		return true;
	}

	private bool addInitDeckCompleteMessageDialogTasks(TaskSystem.Tasks tasks, string deckName) {
		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		param.titleLabel = locale.get(LocaleDef.DECK_EDIT.INIT_COMPLETE_TITLE).msg;
		param.contentLabel = UIFormat.replaceDeckName(locale.get(LocaleDef.DECK_EDIT.INIT_COMPLETE_TEXT).msg, deckName);
		param.button.label = locale.get(LocaleDef.COMMON.ROLLBACK).msg;
		tasks.Add(new GameMainWaitDialogTask(param));
		return true;
	}
}
