/*
 * Shows one avatar class a character may receive in a scroll list: the class name with a locale
 * suffix, a large ranking image and the grade badge. At construction, Data looks up the
 * MasterRanking for the class type. A click queues a confirm dialog through the owner's addTask
 * callback; deciding in that dialog passes the class to the getAvatar callback. init must supply
 * both callbacks before any click.
 */
using System;
using UnityEngine;

public class SelectGetAvatarCell : AbstractScrollObject<SelectGetAvatarCell.Data>
{
	public class Data
	{
		private PlayerCharacter _chara = null;
		private MasterClass _masterClass = null;
		private MasterRanking _masterRanking = null;

		public Data(PlayerCharacter chara, MasterClass masterClass)
		{
			_chara = chara;
			_masterClass = masterClass;
			// The ranking record is fetched once here by class type, so every refresh of the cell
			// reuses it.
			_masterRanking = SingletonBase<DataManager>.getInstance().masterRanking.get(_masterClass.type);
		}

		public PlayerCharacter chara{get {return _chara;}}
		public MasterClass masterClass{get{return _masterClass;}}
		public MasterRanking masterRanking{get{return _masterRanking;}}
	}

	[SerializeField] private RankingImage2D _icon = null;
	[SerializeField] private UILabel _avatarName = null;
	[SerializeField] private GameObject _gradeParent = null;
	[SerializeField] private RankingGradeIcon.DISP_TYPE _dispType = RankingGradeIcon.DISP_TYPE.NORMAL;

	private Action<MasterClass> _getAvatar = null;
	private Func<ITask, bool> _addTask = null;

	public void init(Action<MasterClass> getAvatar, Func<ITask, bool> addTask)
	{
		_getAvatar = getAvatar;
		_addTask = addTask;
	}

	public void onClick()
	{
		var param = new SelectGetAvatarConfirmDialogParam();
		param.chara = data.chara;
		param.masterClass = data.masterClass;
		// Runs later, from the confirm dialog, and reads the cell's data as it is at that time.
		param.decide = () =>
		{
			_getAvatar(data.masterClass);
		};

		UIInteractionUtils.clickIconButtonProc(
		() =>
		{
			// The bool from addTask chooses between the select and failure sounds. The owning
			// dialog returns false while its queue is busy, so a second tap while a dialog is
			// pending plays the failure sound.
			return _addTask(new GameMainWaitDialogTask(param));
		},
		null,
		null,
		SoundDef.SE_COMMON.SELECT02,
		SoundDef.SE_COMMON.SELECT01_FAILED,
		SoundDef.SE_COMMON.SELECT01_FAILED);
	}

	protected override void Start()
	{
		base.Start();

		Sys.assert(_icon != null, "icon is null.");
		Sys.assert(_avatarName != null, "avatarName is null.");
		Sys.assert(_gradeParent != null, "gradeParent is null.");
	}

	protected override void updateView()
	{
		var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

		_avatarName.text = data.masterClass.name + masterLocale.get(LocaleDef.COMMON._3008).msg;
		_icon.set(data.masterRanking, AbstractRankingImage.TYPE.LARGE);

		UIClassGrade.setGradePrefab(_gradeParent.transform, data.masterClass.grade, _dispType);
	}
}
