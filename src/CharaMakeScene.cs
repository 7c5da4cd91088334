/*
 * Runs the character-creation scene. Update drains one task queue each frame, and every step is
 * added to it. When the UI has loaded, the scene checks whether the player has a usable character
 * and queues UI initialisation, then BGM and tutorial setup, and then starts the chara-make
 * tutorial. execCharaMake queues the character-add request, and for an existing player it first
 * queues a player data refresh and a local save. The request's success callback can queue a
 * starter-deck notice and then the move to the next scene. onSceneEnd ends the UI and restores the
 * previous BGM and the camera listener.
 */
using System.Collections.Generic;
using UnityEngine;


/**
 @brief  キャラメイク シーン
 */
public class CharaMakeScene : GameSceneRoot
{

	/**
	 @brief  遷移先の種類.
	 */
	private enum MAKE_TYPE
	{
		TUTORAL = 0,  //!< 初期化シーンを経由してのキャラメイク.
		TICKET         //!< チケット利用によるキャラメイク.
	}


	/**
	 @brief  キャラメイク UI.
	 */
	[SerializeField]
	private CharaMakeUI _charaMakeUI = null;


	/** 起動時にキャラを持っていない場合のフラグ. */
	private bool _isStartUp = false;

	/** キャラメイク完了後に遷移するメイン. */
	private MAKE_TYPE _makeType;

	/**  長生きタスク引き継ぎの時間. */
	private const uint KEEP_ALIVE_SPAN = 600;
	/** UI用のタスクキュー. */
	private TaskQueue	_taskQ		= new TaskQueue();
	/** チュートリアル用のタスクキュー. */
	private TutorialEventTask _tutorial = new TutorialEventTask();



	// GameSceneRoot
	//-------------------------------------------------------------
	public override CameraManager.LAYER listenLayer
	{
		get { return CameraManager.LAYER.FAR_2D; }
	}


    /**
     @brief  シーン開始 UI読み込み完了後.
             派生ポイント.
     */
	public override void onSceneStartAfterUiLoaded( AbstractSceneParam param )
	{
		base.onSceneStartAfterUiLoaded( param );

		// 初回か.
		DataManager mgr = SingletonBase<DataManager>.getInstance();
		Player mine = mgr.player.getMine();
		if( mine == null || mine.getEnableCharaCount() <= 0 ) {
			_isStartUp = true;
		}
		// No player, or a player with zero enabled characters, counts as a first launch. For
		// example, a count of 0 gives TUTORAL, which later moves to the world map, while a count
		// of 1 or more gives TICKET, which moves to the rankers union base.
		_makeType = _isStartUp ? MAKE_TYPE.TUTORAL : MAKE_TYPE.TICKET;

		// UI 初期化.
		_taskQ.add(
			new Task(
				// 初期化.
				() => {
					_charaMakeUI.init( this );
				},
				// 更新.
				() => {
					// The task stays in progress until the UI resources are loaded and the avatar
					// task has stopped, which holds back the tutorial task queued after it.
					if( !_charaMakeUI.isLoadedUiResources   ) { return TaskSystem.RESULT.PROCESSING; }
					if(  _charaMakeUI.isRunAvatarTask       ) { return TaskSystem.RESULT.PROCESSING; }
					return TaskSystem.RESULT.COMPLETE;
				}
			)
		);


		// チュートリアルイベントタスク.
		_taskQ.add(
			new Task(
				// 初期化.
				() => {
					SoundManager sndMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
					sndMgr.pushBGM( SoundDef.BGM.SPECIAL2 );

					// Both values come from _isStartUp. A first launch passes false as the section
					// flag and uses the U2 intro timing, and a ticket make passes true and uses
					// U1.
					bool isTutorialSection	= !this._isStartUp;
					TutorialDef.TIMING infoTiming		= (this._isStartUp) ? TutorialDef.TIMING.INTRO_DISP_C_U2 : TutorialDef.TIMING.INTRO_DISP_C_U1;

					this._tutorial.init( this, this._charaMakeUI, this._taskQ, isTutorialSection );
					this._tutorial.addTiming( TutorialDef.LOCATION.PARTS_SELECT, infoTiming );
					SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
				}
			)
		);



		// チュートリアルの起動.
		NewTutorialManager ntmInst = SingletonBaseWithGameObject<NewTutorialManager>.getInstance();
		// addTutorialTasks is the callback through which the tutorial manager's tasks join this
		// scene's queue.
		ntmInst.init(this, addTutorialTasks);
		ntmInst.execTutorial(NewTutorialDef.TIMING.CHARA_MAKE);
	}


    public override void onSceneEnd()
	{
		_charaMakeUI.end();

		// Pops the BGM that the tutorial setup task pushed at scene start.
		SingletonBaseWithGameObject<SoundManager>.getInstance().popBGM();

		SingletonBaseWithGameObject<CameraManager>.getInstance().resetListener();
	}

	//-------------------------------------------------------------
	// End of GameSceneRoot


	/**
	 @brief  キャラクター作成先START.
	 */
	public void execCharaMake( PlayerCharacter character )
	{
		if( !_isStartUp ) {
			// マスタデータ取得.
			TaskQueue getDataTaskQ = new TaskQueue();
			getDataTaskQ.add(
				new Task(
					() => {
						NetworkApiDataGet dataApi = new NetworkApiDataGet();
						dataApi.addDataType( DataManager.TYPE.PLAYER );
						// The inner queue is filled only when its first task runs, so the fetch
						// request and the data pull go behind that task inside the same inner
						// queue.
						getDataTaskQ.add(
							new NetworkApiTask( dataApi )
						);

						// 引き直し.
						List<DataManager.PullParam> types = new List<DataManager.PullParam>();
						DataManager.PullParam param = new DataManager.PullParam();
						param.pullType = DataManager.TYPE.PLAYER;
						types.Add( param );

						getDataTaskQ.add(
							new PullDataTask( types.ToArray() )
						);
					}
				)
			);
			// The whole inner queue is added as one entry ahead of the local save and the
			// character-add request.
			_taskQ.add( getDataTaskQ );

			// ローカルセーブ.
			_taskQ.add(
				new LocalSaveTask()
			);
		}


		NetworkApiCharacterAdd api = new NetworkApiCharacterAdd();
		api.character = character;
		// Runs when the add request succeeds, and reads the new character back from the player
		// data by its id.
		api.successConnectCallback = delegate( NetworkRequest request, NetworkResponse response ) 
		{
			PlayerCharacter pchar = SingletonBase<DataManager>.getInstance().player.getMine().getPlayerCharacter(
				character.characterId
			);
			// A deck with no cards means the starter deck is not ready yet, so a notice dialog is
			// queued before the scene move.
			if( pchar.curDeck.cardCount == 0 ) {
				// スターターデッキを準備していません.
				MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;

				CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
				param.titleLabel = locale.get( LocaleDef.CHARAMAKE.CAUTION_STARTER_DECK_NOHAVE ).msg;	// スターターデッキ準備中
				param.contentLabel = locale.get( LocaleDef.CHARAMAKE.CONTENT_STARTER_DECK_NOHAVE_CHARASEL ).msg;// まもなくスターターデッキが．．．
				param.button.label			= locale.get( LocaleDef.COMMON.CB_CLOSE ).msg;

				_taskQ.add(
					new GameMainWaitDialogTask(
						param,
						null
					)
				);
			}


			// The destination depends on _makeType, which is fixed at scene start, and not on the
			// new character count.
			switch( _makeType ) {
			case MAKE_TYPE.TUTORAL :
				_taskQ.add(
					new Task(
						() =>
						{
							// ワールドマップへ.
							moveToWorldMap();
						}
					)
				);
				break;

			case MAKE_TYPE.TICKET :
				_taskQ.add(
					new Task(
						() =>
						{
							// キャラ選択へ.
							moveToRankersUnionBase();
						}
					)
				);
				break;

			default :
				break;
			}
		};

		_taskQ.add(
			new NetworkApiTask( api )
		);
	}




	// MonoBehaviour
	//-----------------------------------------------------------
	protected override void Start()
	{
		Sys.assert( _charaMakeUI != null, "CharaMake UI is null." );
	}

	/**
	 @brief  更新.
	 */
	protected override void Update() {
		base.Update();
		// Draining the queue here advances every task the scene adds.
		_taskQ.execute();
	}

    private void OnApplicationPause( bool pause )
    {
    }
    //-----------------------------------------------------------
	// End of MonoBehaviour





	/**
	 @brief  ワールドマップに移行.
	 */
	private void moveToWorldMap()
	{
		NetworkApiWorldMapEntry networkApi = NetworkApiUtils.createApiWorldMapEntry(
			SingletonBaseWithGameObject<URLSchemeManager>.getInstance()
		);

		SectionManager.SectionParam param = new SectionManager.SectionParam();
		param.networkApi = networkApi;
		param.nextSceneName = "WorldMap";
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection( param );
	}

	/**
	 @brief  ランカースユニオンベースに移行. キャラ選択.
	 */
	private void moveToRankersUnionBase()
	{
		NetworkApiRankersUnionBaseEntry networkApi = new NetworkApiRankersUnionBaseEntry();
		SectionManager.SectionParam param = new SectionManager.SectionParam();
		param.networkApi = networkApi;
		param.nextSceneName = "RankersUnionBase";
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection( param );
	}


	/**
	 @brief  チュートリアルイベント.
	 */
	private void addTutorialTasks(TaskSystem.Tasks tasks) {
		// An empty task list is ignored and is not queued.
		if (tasks.Count <= 0) return;
		this._taskQ.add(tasks);
	}
}
