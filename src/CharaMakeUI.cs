/*
 * Root UI of the character-making screen. init stores the scene, sets up the avatar camera and
 * near-2D layer, and hooks single-finger drag to rotate the avatar. end undoes the drag hook. As
 * child prefabs are created, onCreatedPrefab sorts them into button-holding UI objects, the
 * near-2D center object and the center object, and several public methods delegate to these.
 * Avatar rebuilds run through a dedicated task queue with one pending slot, and Update starts that
 * slot when the queue drains, hiding the avatar and showing a loading icon while work runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラメイクUIクラス
/// </summary>
public class CharaMakeUI : AbstractUIRoot
{
	/// <summary>
	/// Pairs a state-table key with the button it controls. setButtonState uses these pairs to
	/// apply states from the master data.
	/// </summary>
	[System.Serializable]
	public class Button : IButton<MasterCharaMakeUIBUttonState.BUTTON>
	{
		[SerializeField]
		private MasterCharaMakeUIBUttonState.BUTTON _key;
		[SerializeField]
		private UIButtonCustom _button;

		public MasterCharaMakeUIBUttonState.BUTTON key { get { return _key; } }
		public UIButtonCustom button { get { return _button; } }
	}

	/// <summary>
	/// 画像を表示するセルクラス
	/// </summary>
	public interface ICharaImageCell
	{
		string imageName { get; }
		IMAGE_TYPE imageType { get; }
	}

	/// <summary>
	/// セルに設定する画像タイプ
	/// </summary>
	public enum IMAGE_TYPE
	{
		SPRITE,
		TEXTURE,
	}

	[SerializeField]
	private GameObject _near2d;
	[SerializeField]
	private Button[] _buttons;
	[SerializeField]
	private AvatarCharaController _avatarChara;
	[SerializeField]
	private GameObject _avatarParent;

	private CharaMakeScene _scene = null;
	private List<ICharaMakeUIObject> _uiObjects = new List<ICharaMakeUIObject>();
	private IHandle _dragHdl = null;
	private TaskQueue _taskQ = new TaskQueue();
	private TaskQueue _avatarTaskQ = new TaskQueue();
	private CharaMakeUINear2DCenterObject _near2DCenterObject = null;
	private CharaMakeUICenterObject _centerObject = null;
	/// <summary>
	/// Holds at most one queued avatar rebuild. A newer request overwrites an older one that has
	/// not started.
	/// </summary>
	private TaskSystem.Tasks _nextAvatarTasks = null;

	public override AbstractMasterUIButtonStateBase.TYPE uiType { get { return AbstractMasterUIButtonStateBase.TYPE.CHARA_MAKE; } }
	public bool isRunAvatarTask { get { return !_avatarTaskQ.isEmpty; } }

	/// <summary>
	/// 初期化
	/// </summary>
	public void init(CharaMakeScene scene)
	{
		base.init();
		_scene = scene;

		_avatarChara.setCameraRect();

		GameObjectExtension.SetLayerRecursively(_near2d, (int)CameraManager.LAYER.NEAR_2D);

		// タッチイベントハンドル登録
		_dragHdl = SingletonBaseWithGameObject<InputReceiver>.getInstance().addCB(InputReceiver.TYPE.SINGLE_DRAG, this.onDrag);
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void end()
	{
		if (_centerObject != null)
		{
			_centerObject.end();
		}

		if (_dragHdl != null)
		{
			SingletonBaseWithGameObject<InputReceiver>.getInstance().rmCB(_dragHdl);
			_dragHdl = null;
		}
	}

	/// <summary>
	/// ボタンの状態設定
	/// </summary>
	public override void setButtonState(AbstractMasterUIButtonStateBase data)
	{
		if (data == null)
		{
			return;
		}

		// Button states are applied to this root's own buttons and to the buttons of every UI
		// object collected from the created prefabs.
		var stateData = data as MasterCharaMakeUIBUttonState;

		setButtonState(stateData, _buttons);

		foreach (var uiObj in _uiObjects)
		{
			setButtonState(stateData, uiObj.buttons);
		}
	}

	/// <summary>
	/// ボタンの状態設定
	/// </summary>
	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, System.Action<CommonSelectionTargetIcon> onEnd)
	{
		instantiateSelectionIcons(data as MasterCharaMakeUIBUttonState, _buttons, onEnd);

		foreach (var uiObj in _uiObjects)
		{
			instantiateSelectionIcons(data as MasterCharaMakeUIBUttonState, uiObj.buttons, onEnd);
		}
	}

	/// <summary>
	/// Avatarのスキル開始
	/// </summary>
	public void onClickAvatarSKill()
	{
		_near2DCenterObject.onClickAvatarSKill();
	}

	/// <summary>
	/// お礼の言葉設定
	/// </summary>
	public void setThanksWord(PlayerCharacter chara)
	{
		_near2DCenterObject.setThanksWord(chara);
	}

	/// <summary>
	/// スキル情報設定
	/// </summary>
	public void setAvatarSkill(MasterClass classInfo)
	{
		_near2DCenterObject.setAvatarSkill(classInfo);
	}

	/// <summary>
	/// キャラメイク実行
	/// </summary>
	public void execCharaMake(PlayerCharacter chara)
	{
		_scene.execCharaMake(chara);
	}


	//---------------------
	// 以下UI以外のControlクラス的なこと

	/// <summary>
	/// 起動時の処理
	/// </summary>
	protected override void Start()
	{
		base.Start();

		Sys.assert(_avatarChara != null, "_avatarChara is null.");
		Sys.assert(_near2d != null, "_near2d is null.");
		Sys.assert(_buttons != null, "_buttons is null.");
		Sys.assert(_avatarParent != null, "_avatarParent is null.");
	}

	/// <summary>
	/// 毎フレームの処理
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// General tasks run first. onDrag also checks this queue and ignores rotation while it has
		// work.
		_taskQ.execute();

		// When the avatar queue is empty, a pending rebuild is started. Otherwise the loading icon
		// is ended and the avatar shown. The avatar parent stays hidden while rebuild tasks run.
		if(_avatarTaskQ.isEmpty)
		{
			// アバター切り替えが複数回連続で掛かった時に登録する
			if(_nextAvatarTasks != null)
			{
				_avatarTaskQ.add(_nextAvatarTasks);

				if (_centerObject != null)
				{
					_centerObject.dispLoadingIcon();
				}

				_nextAvatarTasks = null;
			}
			else
			{
				if (_centerObject != null)
				{
					_centerObject.dispEndLoadingIcon();

					_avatarParent.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			if(_avatarParent.activeSelf)
			{
				_avatarParent.gameObject.SetActive(false);
			}
		}

		// Runs after the check above, so a rebuild queued this frame starts in the same frame.
		_avatarTaskQ.execute();
	}

	/// <summary>
	/// アバターのアップデート
	/// </summary>
	public void updateAvatar(PlayerCharacter chara, bool isResetRotate = false)
	{
		// If the queue is free the rebuild starts now. Otherwise it waits in the single pending
		// slot. Three quick calls during a running rebuild therefore leave only the third queued,
		// and the second is never run. The immediate path calls _centerObject without a null
		// check.
		var tasks = new TaskSystem.Tasks();

		_avatarChara.addAvatarSetTasks(tasks, chara, isResetRotate);

		if(_avatarTaskQ.isEmpty)
		{
			_avatarTaskQ.add(tasks);
			_centerObject.dispLoadingIcon();
		}
		else
		{
			_nextAvatarTasks = tasks;
		}
	}

	/// <summary>
	/// ドラッグイベント
	/// </summary>
	/// <param name="arg">Argument.</param>
	private void onDrag(object arg)
	{
		if(!_taskQ.isEmpty)
		{
			return;
		}

		Vector3 delta = (arg as InputReceiver.DragArg).delta;

		_avatarChara.setRotate(delta);
	}

	/// <summary>
	/// プレハブが生成された時に呼び出される
	/// </summary>
	protected override void onCreatedPrefab(PrefabCreateParam prefabParam, AbstractPrefab go)
	{
		var uiObj = go as ICharaMakeUIObject;

		if (uiObj != null)
		{
			_uiObjects.Add(uiObj);
		}

		var near2DObj = go as CharaMakeUINear2DCenterObject;

		if (near2DObj != null)
		{
			_near2DCenterObject = near2DObj;
			_near2DCenterObject.init(this);
		}

		var centerObj = go as CharaMakeUICenterObject;

		if (centerObj != null)
		{
			_centerObject = centerObj;
			_centerObject.init(this);
		}
	}
}
