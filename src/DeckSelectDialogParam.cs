/*
 * Carries the player, the starting character and deck ids, and four optional delegates that append
 * the real select, copy, reset and rename tasks. Each wrapper returns false when its delegate is
 * null, and DeckSelectDialog treats false as "add nothing further".
 */
using UnityEngine;

public class DeckSelectDialogParam : AbstractDialogParam {
	/// <summary>
	/// Takes ITaskHolder instead of TaskSystem.Tasks because the dialog passes its TaskQueue
	/// straight in.
	/// </summary>
	public delegate bool AddSelectDeckTasks(ITaskHolder tasks, uint charaId, int deckId);

	public delegate bool AddCopyDeckTasks(TaskSystem.Tasks tasks, uint srcCharaId, int srcDeckId, uint dstCharaId, int dstDeckId);

	public delegate bool AddInitDeckTasks(TaskSystem.Tasks tasks, uint charaId, int deckId);

	public delegate bool AddSetDeckNameTasks(TaskSystem.Tasks tasks, uint charaId, int deckId, string deckName);

	private Player _player;
	/// <summary>
	/// The uint.MaxValue default is always overwritten by the constructor.
	/// </summary>
	private uint _curCharaId = uint.MaxValue;
	private int _curDeckId;

	private AddSelectDeckTasks _addSelectDeckTasks;
	private AddCopyDeckTasks _addCopyDeckTasks;
	private AddInitDeckTasks _addInitDeckTasks;
	private AddSetDeckNameTasks _addSetDeckNameTasks;

	public DeckSelectDialogParam(Player player, uint curCharaId, int curDeckId, AddSelectDeckTasks addSelectDeckTasks, AddCopyDeckTasks addCopyDeckTasks, AddInitDeckTasks addInitDeckTasks, AddSetDeckNameTasks addSetDeckNameTasks, System.Action onEnd = null) {
		Sys.assert(player != null, "player is null.");
		_player = player;
		_curCharaId = curCharaId;
		_curDeckId = curDeckId;
		_addSelectDeckTasks = addSelectDeckTasks;
		_addCopyDeckTasks = addCopyDeckTasks;
		_addInitDeckTasks = addInitDeckTasks;
		_addSetDeckNameTasks = addSetDeckNameTasks;
		// _onEnd is declared in AbstractDialogParam, and it defaults to null when no callback is
		// given.
		_onEnd = onEnd;
	}

	public Player player {
		get { return _player; }
	}

	public uint curCharaId {
		get { return _curCharaId; }
	}

	public int curDeckId {
		get { return _curDeckId; }
	}

	/// <summary>
	/// A delegate's return value is passed through unchanged, and false stops the calling dialog
	/// action.
	/// </summary>
	public bool addSelectDeckTasks(ITaskHolder tasks, uint charaId, int deckId) {
		if (_addSelectDeckTasks == null) {
			return false;
		}
		return _addSelectDeckTasks(tasks, charaId, deckId);
	}

	public bool addCopyDeckTasks(TaskSystem.Tasks tasks, uint srcCharaId, int srcDeckId, uint dstCharaId, int dstDeckId) {
		if (_addCopyDeckTasks == null) {
			return false;
		}
		return _addCopyDeckTasks(tasks, srcCharaId, srcDeckId, dstCharaId, dstDeckId);
	}

	public bool addInitDeckTasks(TaskSystem.Tasks tasks, uint charaId, int deckId) {
		if (_addInitDeckTasks == null) {
			return false;
		}
		return _addInitDeckTasks(tasks, charaId, deckId);
	}

	public bool addSetDeckNameTasks(TaskSystem.Tasks tasks, uint charaId, int deckId, string deckName) {
		if (_addSetDeckNameTasks == null) {
			return false;
		}
		return _addSetDeckNameTasks(tasks, charaId, deckId, deckName);
	}
}
