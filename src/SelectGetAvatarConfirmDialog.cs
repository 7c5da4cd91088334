/*
 * Confirmation dialog for receiving an avatar class. It loads a 3D model of the character wearing
 * that class and renders it, through the overlay 3D camera, into the area of a UI widget. It also
 * shows the class name, grade badge and skill window. Decide opens a last-confirm dialog through
 * the internal task queue, which Update ticks. When that dialog is decided, recieve defers
 * param.decide until the closing tween ends and then ends this dialog. onEnd destroys and unloads
 * the model before ending the queue.
 */
using System;
using System.Collections;
using UnityEngine;

public class SelectGetAvatarConfirmDialog : AbstractDialog<SelectGetAvatarConfirmDialogParam>
{
	[SerializeField] private UIWidget _renderingArea = null;
	[SerializeField] private Vector3 _cameraPos = new Vector3(0, 80f, 700.0f);
	[SerializeField] private Vector3 _cameraRot = Vector3.zero;
	[SerializeField] private AvatarSkillWindow _avatarSkillWindow = null;
	[SerializeField] private UILabel _getPlansRankName = null;
	[SerializeField] private GameObject _getPlansRankGradeParent = null;
	[SerializeField] private RankingGradeIcon.DISP_TYPE _gradeIconDispType = RankingGradeIcon.DISP_TYPE.NORMAL;

	private CharacterModel _avatar = null;
	private TaskQueue _taskQ = new TaskQueue();

	/// <summary>
	/// The resource kinds that are loaded, instantiated, destroyed and unloaded together for the
	/// model.
	/// </summary>
	private static readonly CharacterModel.RESOURCE[] RESOURCES =
	new CharacterModel.RESOURCE[]{
		CharacterModel.RESOURCE.AVATAR,
		CharacterModel.RESOURCE.ANIM
	};

	public void onClickBack()
	{
		onClickClose();
	}

	public void onClickDecide()
	{
		UIInteractionUtils.clickDecideButtonProc(
		() => 
		{
			return createConfirmDialog();
		});
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_renderingArea != null, "renderingArea is null.");
		Sys.assert(_avatarSkillWindow != null, "avatarSkillWindow is null.");

		var chara = param.chara;
		var mc = param.masterClass;

		// Releases any model left from an earlier init, so that reopening the dialog does not keep
		// two models loaded.
		if(_avatar != null)
		{
			_avatar.destroy(RESOURCES);
			_avatar.unload(RESOURCES);
		}

		var avatarData = MasterAvatarDriver.createAvatarByClass(chara.avatar, mc);
		_avatar = new CharacterModel(chara.name, avatarData);

		// Loading is asynchronous; the callback checks _avatar because onEnd sets it to null if
		// the dialog ends before loading finishes.
		_avatar.load(RESOURCES,
		() =>
		{
            if(_avatar == null){return ;}

            _avatar.instantiate(RESOURCES);
            _avatar.anim.runtimeAnimatorController = _avatar.getInstance(CharacterModel.RESOURCE.ANIM) as RuntimeAnimatorController;
            _avatar.anim.SetTrigger("Act_idle");
            // Parents the model under the dialog and moves it to the overlay layer so that the
            // overlay 3D camera draws it.
            _avatar.root.transform.parent = transform;
            _avatar.root.SetLayerRecursively((int)CameraManager.LAYER.OVERLAY_3D);
		});

		// Fits the camera viewport to the widget, then places the camera using the serialized
		// position and rotation; the default position is (0, 80, 700) with no rotation.
		Camera camera = SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(CameraManager.LAYER.OVERLAY_3D);
		setRenderingArea(camera);
		setCameraParam(camera);

		_getPlansRankName.text = mc.name;
		setGrade(MasterClass.getGradeParam(mc.grade).rankGrade, _getPlansRankGradeParent.transform);

		var avatarSkillWindow = _avatarSkillWindow;
		avatarSkillWindow.setData(mc);

		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	protected override void onEnd()
	{
		if(_avatar != null)
		{
			_avatar.destroy(RESOURCES);
			_avatar.unload(RESOURCES);
			_avatar = null;
		}
		base.onEnd();

		_taskQ.end();
	}

	private void setRenderingArea(Camera camera)
	{
		CameraUtils.setViewportFromUIWidget(_renderingArea, camera);
	}

	private void setCameraParam(Camera camera)
	{
		camera.transform.localPosition = _cameraPos;
		camera.transform.rotation = Quaternion.Euler(_cameraRot);
	}

	private bool createConfirmDialog()
	{
		// Refuses while a last-confirm dialog is still queued, so repeated taps open only one.
		// Returning false plays the failure sound.
		if(_taskQ.isEmpty == false){return false;}

		var dataMgr = SingletonBase<DataManager>.getInstance();
		var masterLocale = dataMgr.masterLocale;

		var dialogParam = new SelectGetAvatarLastConfirmDialogParam();
		dialogParam.title = masterLocale.get(LocaleDef.COMMON._21).msg;
		dialogParam.masterClass = param.masterClass;
		dialogParam.cancel = null;
		dialogParam.decide = () =>
		{
			recieve();
		};

		_taskQ.add(new GameMainWaitDialogTask(dialogParam));

		return true;
	}

	private void recieve()
	{
		Sys.assert(param.decide != null, "decide is null.");

		// Holds param.decide until the end tween finishes, so the caller's work starts only after
		// this dialog has animated away.
		player.onEndTweenerFinished.Add(new EventDelegate(() => 
		{
			param.decide();
		}));
		end();
	}

	private void setGrade(RankingGrade grade, Transform parent)
	{
		UIClassGrade.setGradePrefab(parent, grade, _gradeIconDispType);
	}
}

public class SelectGetAvatarConfirmDialogParam : AbstractDialogParam
{
	private PlayerCharacter _chara = null;
	private MasterClass _masterClass = null;
	private Action _decide = null;

	public PlayerCharacter chara
	{
		get
		{
			return _chara;
		}
		set
		{
			_chara = value;
		}
	}

	public MasterClass masterClass
	{
		get
		{
			return _masterClass;
		}
		set
		{
			_masterClass = value;
		}
	}

	public Action decide
	{
		get
		{
			return _decide;
		}
		set
		{
			_decide = value;
		}
	}
}
