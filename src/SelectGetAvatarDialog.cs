/*
 * Dialog listing the avatar classes a gift lets the player choose for one character. It builds the
 * list from the gift's privilege values, skips any combination that has no class, and adds one
 * cell per class. Choosing a class, after the cell's confirm dialogs, marks the gift paid and
 * hands a task set to param.addTasks: the receive network call, a wait, a sound and a screen
 * effect whose cut-in queues further tasks. The dialog then ends itself. Dialog requests from
 * cells go through a one-at-a-time task queue that Update ticks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectGetAvatarDialog : AbstractDialog<SelectGetAvatarDialogParam>
{
	[SerializeField] private UILabel _titleLabel = null;
	[SerializeField] private SavingObjectScrollView _scrollview = null;
	[SerializeField] private SelectGetAvatarCell _cellPrefab = null;
	[SerializeField] private int _dispCellCount = 4;
	[SerializeField] private float _cellOffset = 100.0f;
	[SerializeField] private float _effectWaitTime = 0.75f;

	private TaskQueue _taskQ = new TaskQueue();
	private bool _touched = false;

	protected override IEnumerator initDialog()
	{
		Sys.assert(_titleLabel != null, "titleLabel is null.");
		Sys.assert(_scrollview != null, "scrollview is null.");
		Sys.assert(_cellPrefab != null, "cellPrefab is null.");

		var dm = SingletonBase<DataManager>.getInstance();
        var ml = dm.masterLocale;
		var gift = param.gift;
		var chara = dm.player.getMine().findCharacterByCode(gift.characterCode) as PlayerCharacter;
		Sys.assert(chara != null, "character is null.");

		_titleLabel.text = UIFormat.replaceCharacterName(ml.get(LocaleDef.GIFT._766).msg, chara.name);

		// Each privilege value names a class type, grade and pattern, and a lookup that returns
		// null is dropped; for example, three values with one unknown combination give two cells.
		int classCount = gift.privilegeValueCount;
		var classes = new List<MasterClass>(classCount);
		for(int i = 0; i < classCount; ++i)
		{
			var value = gift.getPrivilegeValue(i);
			var c = dm.masterAvatar.getClass(value.classType, value.classGrade, value.classPattern);

			if(c != null)
			{
				classes.Add(c);
			}
		}

		initScrollview();
		addDatas(chara, classes);

		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	private void initScrollview()
	{
		// Shows _dispCellCount cells in one column with vertical movement. Every cell that is
		// created gets this dialog's getAvatar and addTask as its callbacks.
		_scrollview.init<SelectGetAvatarCell.Data, SelectGetAvatarCell>(_cellPrefab.gameObject, (uint)_dispCellCount, 1, UIScrollView.Movement.Vertical,
		(cell, i) =>
		{
			cell.init(getAvatar, addTask);
		});
	}

	private void addDatas(PlayerCharacter chara, List<MasterClass> classes)
	{
		// The same vertical offset, _cellOffset (100 by default), is passed with every cell.
		var offset = new Vector2(0.0f, _cellOffset);

		foreach(var masterClass in classes)
		{
			var data = new SelectGetAvatarCell.Data(chara, masterClass);
			_scrollview.addData(data, offset);
		}

		// Position reset and reposition are called once, after all data is added, rather than once
		// per cell.
		_scrollview.resetPosition();
		_scrollview.reposition();
	}

	private void getAvatar(MasterClass mc)
	{
		if(_touched){return;}

		var gift = param.gift;
		var receivedAvatarPermission = new NetworkApiGiftReceivePrivilege();
		var character = SingletonBase<DataManager>.getInstance().player.getMine().findCharacterByCode(gift.characterCode);

		var tasks = new TaskSystem.Tasks();
		// The gift is marked paid here, before any of the queued tasks run.
		gift.paid();
		receivedAvatarPermission.gift = gift;
		receivedAvatarPermission.receivedClass = mc;
		// On success, the owner's getClass receives the class and character, and the total-get
		// count goes up; both are skipped when getClass is null.
		receivedAvatarPermission.successConnectCallback = (NetworkRequest request, NetworkResponse response) =>
		{
			if(param.getClass != null)
			{
				param.getClass(new GiftBoxDialog.ReceivedAvatarParam(mc, character));
				SingletonBase<DataManager>.getInstance().player.getMine().countUpTotalGetAvatar();
			}
		};

		tasks.Add(new NetworkApiTask(receivedAvatarPermission));

		// The overlay camera is captured now and passed to the cut-in later.
		var camera = SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(CameraManager.LAYER.OVERLAY_3D);
		
		tasks.Add(new WaitTimeTask(_effectWaitTime));

		tasks.Add(new Task(() =>
		{
			SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.GET_AVATAR);
		}));

		tasks.Add(new Task(() =>
		{
			SingletonBaseWithGameObject<EffectManager>.getInstance().emitScreen(PathDef.PACK_TYPE.GET_AVATAR, "GetAvatar",
			null, 
			(AbstractEffect o) =>
			{
				var getAvatar = o.GetComponent<GetAvatarCutIn>();
				// The cut-in's depth is set to the depth of this dialog's first panel plus one.
				getAvatar.setParam(character.name, character.avatar, mc, camera, uiPanels.First().depth + 1);

				var tasks2 = new TaskSystem.Tasks();

				tasks2.Add(getAvatar);

				// The cut-in is itself a task and goes through the same addTasks, only once the
				// effect has been emitted.
				param.addTasks(tasks2);
			},
			() =>
			{
			});
		}));

		// The tasks were added in this order: network call, wait of _effectWaitTime (0.75 s by
		// default), sound, then effect. Running them is left to the caller.
		param.addTasks(tasks);

		// The dialog ends right after handing off the tasks; it does not wait for them.
		end();
	}

	private bool addTask(ITask task)
	{
		// Accepts only one task at a time; false while busy makes the cell's tap play the failure
		// sound.
		if(_taskQ.isEmpty == false){return false;}

		_taskQ.add(task);
		return true;
	}
}

public class SelectGetAvatarDialogParam : AbstractDialogParam
{
	private Gift _gift = null;
	private Action<GiftBoxDialog.ReceivedAvatarParam> _getClass = null;
	private Action<TaskSystem.Tasks> _addTasks = null;

	public Gift gift
	{
		get
		{
			return _gift;
		}
		set
		{
			_gift = value;
		}
	}

	public Action<GiftBoxDialog.ReceivedAvatarParam> getClass
	{
		get
		{
			return _getClass;
		}
		set
		{
			_getClass = value;
		}
	}

	public Action<TaskSystem.Tasks> addTasks
	{
		get
		{
			return _addTasks;
		}
		set
		{
			_addTasks = value;
		}
	}
}
