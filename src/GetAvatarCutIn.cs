/*
 * Plays a cut-in that loads a character model for an avatar adjusted by a class and shows it
 * through an overlay 3D camera until the player clicks. setParam must run before init, because the
 * queued task reads _model and _camera. The task's init starts an asynchronous load, its update
 * polls a flag set by the load callback, and its end places the camera and sets its viewport.
 * update drives the queue each frame and returns SUCCEED only after onClick sets _isEnd. end frees
 * the model's resources and calls cutOut.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static TaskSystem;

/// <summary>
/// 獲得キャラクターカットイン.
/// アバター変更演出とカテゴリ詳細演出を共通化しているクラス.
/// </summary>
public class GetAvatarCutIn : AbstractCutInEffect, ITask
{
	/// <summary>
	/// Animation resource name. It is passed first into the model's additional resource info, and
	/// the controller built from it drives _model.anim.
	/// </summary>
	private const string ANIM_NAME = "p_anim_get_avatar";

	/// <summary> 指定したカメラの設定 </summary>
	[SerializeField]
	private Vector3 _cameraPos = Vector3.zero,
					_cameraRot = Vector3.zero;

	/// <summary> 描画領域 </summary>
	[SerializeField]
	private UIWidget _renderingArea;

	/// <summary> 任意で使用するTweenersPlayerSetting </summary>
	[SerializeField]
	private List<TweenersPlayer> _optionalTp = new List<TweenersPlayer>();

	/// <summary> タスクキュー </summary>
	private TaskQueue _taskQ = new TaskQueue();

	/// <summary> パネル </summary>
	[SerializeField]
	private UIPanel _panel;

	/// <summary> モデル </summary>
	private CharacterModel _model;

	/// <summary> オーバーレイ描画カメラ </summary>
	private Camera _camera;

	/// <summary> 終了フラグ </summary>
	private bool _isEnd;

	/// <summary> キャラクターのモデルを設定 </summary>
	public void setParam(string charaName, AbstractCharacter.Avatar baseAvatar, MasterClass classInfo, Camera overlay3dCamera, int depth)
	{
		// The avatar that is shown is derived from the base avatar combined with the class info,
		// not taken from baseAvatar directly.
		AbstractCharacter.Avatar classAvatar = MasterAvatarDriver.createAvatarByClass(baseAvatar, classInfo);

		// This only builds the model description. Loading and instantiating happen later in init's
		// task, so the model has no scene objects yet.
		_model = new CharacterModel(charaName, classAvatar, new CharacterModel.AdditionalResourceInfo(ANIM_NAME, "w_gun_01", "p_circle_shadow"));
		_camera = overlay3dCamera;
		// The caller's depth orders this panel among the other UI panels.
		_panel.depth = depth;
	}

	// ********************************************************************/
	//	public
	// ********************************************************************/
	public override void emit(Action onFinished = null)
	{
		// onFinished is handed to the base effect, and the optional tweeners then start alongside
		// it.
		base.emit(onFinished);

		//追加で指定されている演出を実行
		_optionalTp.ForEach(_ => _.playStartTweenerList());
	}

	// ********************************************************************/
	// ITask
	// ********************************************************************/
	private static readonly CharacterModel.RESOURCE[] RESOURCES = new CharacterModel.RESOURCE[]
	{
		CharacterModel.RESOURCE.AVATAR,
		CharacterModel.RESOURCE.ANIM,
	};

	/// <summary> 初期化 </summary>
	public void init()
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		// The load callback and the task's update closure both capture this local, and it is the
		// only link between the asynchronous load and the polling.
		bool isLoaded = false;

		tasks.Add
		(
			new Task
			(
				init: () =>
				{
					_model.load
					(
						GetAvatarCutIn.RESOURCES,
						onLoaded: () =>
						{
							// Instantiation waits for the load callback, because the ANIM instance
							// read on the next line exists only after instantiate.
							_model.instantiate(GetAvatarCutIn.RESOURCES);
							_model.anim.runtimeAnimatorController = _model.getInstance(CharacterModel.RESOURCE.ANIM) as RuntimeAnimatorController;

							// The layer is set recursively so that every child renders on the
							// overlay 3D layer, not just the root.
							GameObjectExtension.SetLayerRecursively(_model.root, (int)CameraManager.LAYER.OVERLAY_3D);
							// AlwaysAnimate keeps the animator running even when Unity would
							// otherwise cull it as offscreen.
							_model.anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;

							isLoaded = true;
						}
					);
				},

				update: () =>
				{
					// The task stays RUNNING until onLoaded has run, so the camera setup in end
					// happens only after the model exists.
					return isLoaded ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
				},

				end: () =>
				{
					// The camera takes the serialized position and rotation, so the framing
					// depends on the inspector values.
					_camera.transform.position = _cameraPos;
					_camera.transform.SetEulerAngles(_cameraRot.x, _cameraRot.y, _cameraRot.z);

					setRenderingArea(_camera);
				}
			)
		);


		// Nothing runs until update calls execute on the queue.
		_taskQ.add(tasks);
	}

	/// <summary> 更新 </summary>
	public TaskSystem.RESULT update()
	{
		// The queue is advanced on every update, so loading progresses even before the click.
		_taskQ.execute();

		return _isEnd ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
	}

	/// <summary> 終了 </summary>
	public void end()
	{
		// destroy and unload use the same RESOURCES array as load and instantiate, and destroy
		// comes first so the instances are gone before their resources are released.
		_model.destroy(GetAvatarCutIn.RESOURCES);
		_model.unload(GetAvatarCutIn.RESOURCES);
		cutOut();
	}
	// ********************************************************************/
	// EventListener
	// ********************************************************************/
	/// <summary> クリック時の処理 </summary>
	public void onClick()
	{
		//実行中は無視
		if (!_taskQ.isEmpty) return;

		// This flag is the only path by which update returns SUCCEED.
		_isEnd = true;
	}

	// ********************************************************************/
	// private method
	// ********************************************************************/
	/// <summary> 描画領域から描画エリアを設定 </summary>
	private void setRenderingArea(Camera camera)
	{
		CameraUtils.setViewportFromUIWidget(_renderingArea, camera);
	}
}
