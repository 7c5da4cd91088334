using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アイテムクラスの基幹.
/// </summary>
public abstract class AbstractItem : AbstractData, ILocalSaveData, IServerSaveData, IFoundTreasureContent {

	// マスターデータ.
	private MasterItem _m;

	// 所持数.
	private uint _count;

	/// <summary>
	/// Every item needs its master record; all properties read through it.
	/// </summary>
	public AbstractItem(MasterItem master) {
		Sys.assert (master != null, "master is null.");

		this._m = master;
	}

	public ITreasureContent treasure {
		get { return this._m; }
	}

	public Treasure.TYPE treasureType {
		get { return this._m.treasureType; }
	}

	public MasterItem m {
		get { return this._m; }
	}

	public uint count {
		get { return this._count; }
	}

	/// <summary>
	/// アイテム毎のレアイラスト0番指定.
	/// レアイラストでない場合は0.
	/// </summary>
	public virtual uint exRankerId {
		// Zero means the item has no rare illustration model, and addDirection then adds nothing.
		get { return 0; }
	}

	/// <summary>
	/// ダイレクション表示時にshadowがアタッチされるObject名.
	/// </summary>
	public virtual string shadowAttachObjName {
		get { return "Hips"; }
	}

	//■AbstractData

	/// <summary>
	/// 逆シリアライズ.
	/// </summary>
	/// <param name="data"></param>
	public void deserializeServerSave(Dictionary<string, object> data) {
		DataParser.parse<uint>(	data, 	"count"		, (uint count) => {
			this._count  			= count;
		});
	}

	/// <summary>
	/// ローカルデータシリアライズ.
	/// </summary>
	/// <param name="dstData"></param>
	public void serializeLocalSave(Dictionary<string, object> dstData) {
		dstData["count"]	= this._count;
	}

	/// <summary>
	/// ローカルデータ逆シリアライズ.
	/// </summary>
	/// <param name="srcData">.</param>
	public void deserializeLocalSave(Dictionary<string, object> srcData) {
		DataParser.parse<uint>(	srcData, 	"count"	, (uint count) => {
			this._count 			= count;
		});
	}

	/// <summary>
	/// アイテム加算.
	/// </summary>
	/// <param name="count">.</param>
	public void add(uint count) {
		this._count += count;
	}

	/// <summary>
	/// アイテム減算.
	/// </summary>
	/// <param name="count">.</param>
	public void sub(uint count) {
		// The count is unsigned, so subtracting more than is held would wrap around if the assert
		// does not stop it.
		Sys.assert ( count <= this._count, "invalid sub count. " + count);
		this._count -= count;
	}


	/// <summary>
	/// アイテムを使う.
	/// </summary>
	/// <param name="data">.</param>
	/// <param name="useCount">.</param>
	/// <param name="onFinished">.</param>
	/// <param name="useItemConnect">.</param>
	/// <param name="playingSe">SEを起動するかどうかのflag.</param>
	public virtual void use(AbstractData data, uint useCount, Action onFinished = null, bool useItemConnect = true, bool playingSe = false) {

		// API接続.
		if (useItemConnect) {
			// The request is only queued here; the local effect below runs at once, before the
			// server replies.
			NetworkApiItemUse api = this.createApi (data, useCount, onFinished);
			api.addRequest ();
		}

		// 実際の消費.
		this.useItem (data, useCount, playingSe);

		// API接続をしない場合はその場でonFinisheを呼んであげる.
		if (!useItemConnect && onFinished != null) {
			// Without a server call the callback would never fire, so it is invoked directly.
			onFinished ();
		}
	}

	/// <summary>
	/// Adds the use tasks.
	/// </summary>
	/// <returns><c>true</c>, if use tasks was added, <c>false</c> otherwise.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="data">Data.</param>
	/// <param name="useCount">Use count.</param>
	/// <param name="onFinished">On finished.</param>
	/// <param name="connectingTasks">Connecting tasks.</param>
	/// <param name="useItemConnect">If set to <c>true</c> use item connect.</param>
	/// <param name="playingSeOnUse">SEを起動するかどうかのflag.</param>
	public virtual bool addUseTasks(TaskSystem.Tasks tasks, AbstractData data,uint useCount, Action onFinished = null, TaskSystem.Tasks connectingTasks = null, bool useItemConnect = true, bool playingSeOnUse = false) {

		// Consumption runs inside the task, after the server call succeeds when one is made.
		var useItemFunc = new Action(()=>{
			// 即消費.
			this.useItem(data,useCount,playingSeOnUse);
			if(onFinished != null) {
				onFinished();
			}
		});

		// API接続の用意.
		if(useItemConnect) {
			// API接続.
			NetworkApiItemUse api = this.createApi(data, useCount, useItemFunc);

			// タスクに追加.
			tasks.Add(new NetworkApiTask(api, connectingTasks));
		} else {
			// タスクに追加
			tasks.Add(new Task(()=> {
				useItemFunc();
			}));
		}

		return true;
	}

	/// <summary>
	/// 使用演出を追加する.
	/// </summary>
	/// <returns><c>true</c>, if direction was added, <c>false</c> otherwise.</returns>
	/// <param name="tasks">Tasks.</param>
	/// <param name="scene">Scene.</param>
	/// <param name="target">Target.</param>
	public virtual bool addDirection(ITaskHolder tasks, GameMainScene scene, Transform target) {

		// Items without a model return false so callers can fall back to their own effect.
		if(this.exRankerId == 0) {
			return false;
		}

		// モデルロード.
		var taskQ = new TaskQueue();
		ExRankerModel exRankerModel = null;
		ExRankerModelUtils.addLoadModelTasks(taskQ, exRankerId, model => {
			exRankerModel = model;
		});

		// モデル生成と演出組み立て.
		taskQ.add(new Task(()=> {
			// The model is only created when this task runs, after the load tasks above filled
			// exRankerModel.
			exRankerModel.createModel(target.parent.transform);
			exRankerModel.obj.transform.localPosition = target.localPosition;
			exRankerModel.obj.SetLayerRecursively(Layer.ALL_3D);
			exRankerModel.anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			exRankerModel.anim.applyRootMotion = false;
			exRankerModel.obj.SetActive(false);

			// 腰に影.
			var attachObj = exRankerModel.obj.transform.FindRecursively(this.shadowAttachObjName);
			// 0 stands for no shadow when the attach object is missing.
			uint shadowId = (attachObj != null) ? scene.shadowCtrl.addShadow(exRankerModel.root, attachObj.gameObject, 90f) : 0u;


			// These tasks are added while the queue is already running, so they run after this
			// task in the order added.
			taskQ.add(new Task(()=>{
				// カメラをプレイヤーから見た場合のカメラ距離でセット.
				GameMainSceneUtils.setCameraTargetPlayer(scene, exRankerModel.data.fieldCameraDist);
			}));

			taskQ.add(scene.cameraCtrl.createWaitCameraFixTask());

			// リアルプレイヤーを消す
			var player = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
			var realUnits = scene.unitCtrl.realCtrl.getUnits(player.dungeon.pointId);
			foreach(GameMainRealPlayerUnit realUnit in realUnits) {
				if (realUnit == null) {
					// 詳細不明nullパターン.
					continue;
				}
				realUnit.addVanishTasks(taskQ);
			}

			// アニメーション終了判定.
			PlayAnimTask.EndJudge isIceBeamEffectEnd = (float elapsedTime) => {
				// The state name is checked as well, so a previous state that has already
				// finished playing does not end the task at once.
				AnimatorStateInfo stateInfo = exRankerModel.anim.GetCurrentAnimatorStateInfo(0);
				return stateInfo.IsName("Base Layer.use") && stateInfo.normalizedTime >= 1.0f;
			};

			// 少し待ってから表示.
			taskQ.add(new WaitTimeTask(0.5f));
			taskQ.add(new Task(()=>{
				exRankerModel.obj.SetActive(true);
			}));

			// フェードイン.
			taskQ.add(new GameMainFadeAlphaTask(exRankerModel, 0.0f, 1.0f, 0.5f));

			// アニメ再生.
			taskQ.add(new PlayAnimTask(exRankerModel.anim,"Act_use", isIceBeamEffectEnd));

			// 影削除.
			taskQ.add(new Task(()=>{
				//影削除.
				scene.shadowCtrl.removeShadow(shadowId);
			}));

			// フェードアウト.
			taskQ.add(new GameMainFadeAlphaTask(exRankerModel, 1.0f, 0.0f, 1.0f));

			// 削除.
			taskQ.add(new Task(()=>{
				exRankerModel.destroy();
			}));
			taskQ.add(new Task(()=>{
				exRankerModel.unload();
			}));

			// 再描画.
			var currentPoint = scene.dungeonCtrl.getPoint(player.dungeon.pointId);
			taskQ.add(new Task(()=>{
				currentPoint.updateRealPlayerProd();
			}));

			// リアルプレイヤーを再表示
			foreach(GameMainRealPlayerUnit realUnit in realUnits) {
				if (realUnit == null) {
					// 詳細不明nullパターン.
					continue;
				}
				realUnit.addAppearTasks(taskQ);
			}
		}));

		tasks.add(taskQ);

		return true;
	}

	/// <summary>
	/// APIを生成.
	/// </summary>
	/// <param name="data">使用される物.</param>
	/// <param name="useCount">.</param>
	/// <param name="onFinished">.</param>
	/// <returns>.</returns>
	protected virtual NetworkApiItemUse createApi(AbstractData data,uint useCount, Action onFinished) {
		// The success callback fires only when the server call succeeds.
		NetworkApiItemUse api = new NetworkApiItemUse();

		api.item = this.m;
		api.count = useCount;
		api.successConnectCallback = (req, res) => {
			// API完了後にその場でonFinishを呼んであげる.
			if (onFinished != null) {
				onFinished ();
			}
		};

		return api;
	}

	/// <summary>
	/// 実際にアイテムを使用したときの挙動.
	/// </summary>
	/// <param name="data">.</param>
	/// <param name="useCount">.</param>
	protected abstract void useItem(AbstractData data, uint useCount, bool playingSe);
}
