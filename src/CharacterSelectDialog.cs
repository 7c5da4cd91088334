/*
 * Shows a row of five character cells for a player, with a caption sprite chosen by display mode.
 * A tapped enabled character is passed to the parameter callback, and then the dialog closes.
 * Tapping a disabled character queues a notice instead, which Update runs each frame. close
 * refuses while that queue holds work. If the player has no enabled characters, the dialog
 * destroys its own game object during init.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterSelectDialog : AbstractDialog<CharacterSelectDialogParam>
{
	public enum DISPMODE
	{
		CHANGE,
		SELECT
	}

	/// <summary>
	/// Maps each display mode to its caption sprite name; a mode missing here would leave the
	/// sprite unchanged.
	/// </summary>
	private static readonly Hashtable TITLE_SUB_NAME = new Hashtable
	{
		{
			DISPMODE.CHANGE,
			"omega_caption_change"
		},
		{
			DISPMODE.SELECT,
			"omega_caption_select"
		}
	};

	[SerializeField]
	private GameObject _dialogObject;

	[SerializeField]
	private UISprite _mainFrame;

	[SerializeField]
	private CharacterCell _characterCellPrefab;

	[SerializeField]
	private UISprite _titleSubName;

	/// <summary>
	/// Frame width added beyond the five cells.
	/// </summary>
	[SerializeField]
	private int _additionalFrameWidth = 80;

	private TaskQueue _taskQ = new TaskQueue();

	protected override IEnumerator initDialog()
	{
		Sys.assert(_dialogObject != null, "dialogObject is null.");
		Sys.assert(_mainFrame != null, "mainFrame is null.");
		Sys.assert(_characterCellPrefab != null, "characterCellPrefab is null.");
		Sys.assert(_titleSubName != null, "titleSubName is null.");
		Player player = param.player;
		uint characterCount = player.getEnableCharaCount();
		if (characterCount == 0)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			// The cell count is fixed at five whatever the enabled count; characterCount is only
			// used for the zero check.
			int cellCount = 5;
			_mainFrame.width = _characterCellPrefab.width * cellCount + _additionalFrameWidth;
			// Cells are centred on zero. With a cell width of 100 the frame is 100 × 5 + 80 = 580,
			// and basePos is -100 × 2 = -200, which places cells at -200, -100, 0, 100 and 200.
			float basePos = (float)(-_characterCellPrefab.width) * ((float)(cellCount - 1) * 0.5f);
			for (uint i = 0u; i < cellCount; i++)
			{
				GameObject cellGo = UnityEngine.Object.Instantiate(_characterCellPrefab.gameObject) as GameObject;
				CharacterCell cell = cellGo.GetComponent<CharacterCell>();
				// Indexes 0 to 4 are each looked up as a character, and the one equal to
				// currentCharacterId is flagged as current.
				cell.init(player, player.getPlayerCharacter(i), player.currentCharacterId == i, onClick);
				cell.transform.SetParentKeepingLocalWithoutLayer(_dialogObject.transform);
				cell.transform.SetLocalPosX(basePos + cell.width * i);
			}
			if (TITLE_SUB_NAME.ContainsKey(param.dispMode))
			{
				_titleSubName.spriteName = TITLE_SUB_NAME[param.dispMode] as string;
			}
		}
		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	/// <summary>
	/// Ignores taps once the dialog is closed. The callback's bool result and close's result are
	/// not used, so true is returned whenever an enabled character was passed on.
	/// </summary>
	private bool onClick(PlayerCharacter character)
	{
		if (closed)
		{
			return false;
		}
		// A true result means a disabled character was tapped, so
		// selection stops.
		if (checkChangeCharacterEnable(character))
		{
			return false;
		}
		// If a notice is still queued, close refuses here, so the callback runs but the dialog
		// stays open.
		param.onSelected?.Invoke(character);
		close();
		return true;
	}

	/// <summary>
	/// Returns false for an enabled character and true for a disabled one, queueing a notice only
	/// when the queue was empty.
	/// </summary>
	private bool checkChangeCharacterEnable(PlayerCharacter character)
	{
		if (character.enabled)
		{
			return false;
		}
		TaskSystem.Tasks newTasks = new TaskSystem.Tasks();
		// Both branches return true; they differ only in whether the notice tasks get queued.
		if (!addDispDontChangeCharacterDialog(newTasks, character))
		{
			return true;
		}
		_taskQ.add(newTasks);
		return true;
	}

	private bool addDispDontChangeCharacterDialog(TaskSystem.Tasks tasks, PlayerCharacter character)
	{
		// While another dialog is queued no notice is added, and the tap is still not taken as a
		// selection.
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
		CommonDialogSingleButtonParam commonParam = new CommonDialogSingleButtonParam();
		commonParam.titleLabel = ml.get(LocaleDef.COMMON.MESSAGE_CHAR_DONT_CHANGE_TITLE).msg;
		commonParam.contentLabel = ml.get(LocaleDef.COMMON.MESSAGE_CHAR_DONT_CHANGE_CONTENTS).msg;
		commonParam.button.label = ml.get(LocaleDef.COMMON.CLOSE).msg;
		tasks.Add(new GameMainWaitDialogTask(commonParam));
		return true;
	}

	/// <summary>
	/// Closing waits until every queued notice task has finished.
	/// </summary>
	protected override bool close(Action callback = null)
	{
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		return base.close(callback);
	}
}
