/*
 * Scroll cell for one dungeon request icon. ICON_TABLE maps each request to a sprite name and
 * locale text, and updateView applies them whenever the cell's data changes. Clicking opens a
 * two-button dialog to set or clear the player's request. Confirming queues a network API task,
 * and only a successful connection appends the completion dialog whose OK button runs the success
 * callback. init must come first, because it stores that callback, the player's current character
 * and the task delegate that every dialog and API task goes through.
 */
using UnityEngine;
using System;
using System.Collections;

public class CockpitIconRequestCell : AbstractScrollObject< CockpitIconRequestCell.IconData >
{
	public class IconData
	{
		private DungeonPlay.REQUEST _request;
		/// <summary>
		/// The constructor replaces this default and there is no setter, so selection is fixed for
		/// each instance while request can still be changed.
		/// </summary>
		private bool _isSelect = true;

		public IconData( DungeonPlay.REQUEST request, bool isSelect )
		{
			_request = request;
			_isSelect = isSelect;
		}

		public DungeonPlay.REQUEST request {
			get { return _request; }
			set { _request = value; }
		}

		public bool isSelect {
			get { return _isSelect; }
		}
	}

	public class IconDispData
	{
		private string _spriteName = string.Empty;
		private LocaleDef.DUNGEON_REQUEST _localeDefName = LocaleDef.DUNGEON_REQUEST.request_de_act;

		public IconDispData( string spriteName, LocaleDef.DUNGEON_REQUEST localeDefName )
		{
			_spriteName = spriteName;
			_localeDefName = localeDefName;
		}

		public string spriteName {
			get { return _spriteName; }
		}

		public LocaleDef.DUNGEON_REQUEST localeDefName {
			get { return _localeDefName; }
		}
	}

	//テーブル
	public static readonly Hashtable ICON_TABLE = new Hashtable() {
		{ DungeonPlay.REQUEST.NONE,					new IconDispData( "omega_icon_rq_mssn",	LocaleDef.DUNGEON_REQUEST.request_mssn )},
		{ DungeonPlay.REQUEST.MISSION_PROGRESS,		new IconDispData( "omega_icon_rq_mssn", LocaleDef.DUNGEON_REQUEST.request_mssn )},
		{ DungeonPlay.REQUEST.ELIMINATOR_VIGILANCE, new IconDispData( "omega_icon_rq_ericl", LocaleDef.DUNGEON_REQUEST.request_ericl )},

		{ DungeonPlay.REQUEST.MASS_OPEN,			new IconDispData( "omega_icon_rq_open",	LocaleDef.DUNGEON_REQUEST.request_open )},
		{ DungeonPlay.REQUEST.TREASURE_BOX_POS, 	new IconDispData( "omega_icon_rq_box", 	LocaleDef.DUNGEON_REQUEST.request_box )},
		{ DungeonPlay.REQUEST.TRAP_POS,				new IconDispData( "omega_icon_rq_trap", LocaleDef.DUNGEON_REQUEST.request_trap )},
		{ DungeonPlay.REQUEST.ENEMY_POS,			new IconDispData( "omega_icon_rq_enemy",LocaleDef.DUNGEON_REQUEST.request_enemy )},
		{ DungeonPlay.REQUEST.TRAP_RELEASE,			new IconDispData( "omega_icon_rq_tpcan",LocaleDef.DUNGEON_REQUEST.request_tpcan )},
		{ DungeonPlay.REQUEST.ENEMY_DISTURBED,		new IconDispData( "omega_icon_rq_encan",LocaleDef.DUNGEON_REQUEST.request_encan )},

		{ DungeonPlay.REQUEST.DYING,				new IconDispData( "omega_icon_de_help",	LocaleDef.DUNGEON_REQUEST.request_de_help )},
		{ DungeonPlay.REQUEST.HP,					new IconDispData( "omega_icon_de_hp",	LocaleDef.DUNGEON_REQUEST.request_de_hp )},
		{ DungeonPlay.REQUEST.LUCK,					new IconDispData( "omega_icon_de_luck",	LocaleDef.DUNGEON_REQUEST.request_de_luck )},
		{ DungeonPlay.REQUEST.ACT,					new IconDispData( "omega_icon_de_act",	LocaleDef.DUNGEON_REQUEST.request_de_act )},
		{ DungeonPlay.REQUEST.SEAL,					new IconDispData( "omega_icon_de_seal",	LocaleDef.DUNGEON_REQUEST.request_de_seal )},
		{ DungeonPlay.REQUEST.ATTR,					new IconDispData( "omega_icon_de_type",	LocaleDef.DUNGEON_REQUEST.request_de_type )}
	};

	[SerializeField]
	private UISprite _spriteIcon;
	[SerializeField]
	private UISprite _spriteBase;
	[SerializeField]
	private UIButtonCustom _iconButton = null;

	//リクエスト成功コールバック
	private Action _successRequestCallback = null;
	//プレイヤーキャラ
	private PlayerCharacter _character = null;
	//タスク
	private AbstractCockpitIcon.AddTasks _addTasks;

	#region 初期化
	//初期化
	public void init( Action successRequest, AbstractCockpitIcon.AddTasks addTasks = null )
	{
		_successRequestCallback = successRequest;
		// Caches the current character once; the click dialog and icon colouring read its request
		// state through this reference.
		_character = SingletonBase< DataManager >.getInstance().player.getMine().getCurrentPlayerCharacter();
		_addTasks = addTasks;
	}
	#endregion

	#region Public
	//外からクリックされた
	public void onClick()
	{
		UIInteractionUtils.clickIconButtonProc( () => {

			//テーブルに入っていないリクエストチェック
			if ( !ICON_TABLE.ContainsKey( data.request ) ) {
				return false;
			}

			//タスクチェック
			if ( _addTasks == null ) {
				return false;
			}

			//リクエスト文言取得
			MasterLocaleDriver ml = SingletonBase< DataManager >.getInstance().masterLocale;
			IconDispData iddName = ICON_TABLE[ data.request ] as IconDispData;
			string requestMsg = ml.get( iddName.localeDefName ).msg;

			//表示情報生成
			CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
			// Offers to set the request unless this cell is selected and already equals the
			// character's current request, in which case it offers to clear it. For example, a
			// selected TRAP_POS cell still gets the set dialog while the character's request is
			// MASS_OPEN.
			if ( !data.isSelect || _character.dungeon.request != data.request ) {
				param.titleLabel = ml.get( LocaleDef.DUNGEON_REQUEST.request_set_title ).msg;
				param.contentLabel = requestMsg + ml.get( LocaleDef.DUNGEON_REQUEST.request_set_msg ).msg;
				param.rightButton.callback = addRequestDungeonSetRequest;
			} else {
				param.titleLabel = ml.get( LocaleDef.DUNGEON_REQUEST.request_clear_title ).msg;
				param.contentLabel = requestMsg + ml.get( LocaleDef.DUNGEON_REQUEST.request_clear_msg ).msg;
				param.rightButton.callback = addRequestDungeonClearRequest;
			}
			param.rightButton.label = ml.get( LocaleDef.COMMON.send ).msg;
			param.leftButton.label = ml.get( LocaleDef.COMMON.label_cancel ).msg;

			//ダイアログ登録
			return _addTasks( false, new GameMainWaitDialogTask( param ));
		});
	}

	//アイコンサイズ
	public void setIconSize( float iconScale )
	{
		// z stays 1 so only the 2D size changes; the button's normalScale is set to match the
		// sprite's scale.
		var scale = new Vector3( iconScale, iconScale, 1f );
		_spriteBase.transform.localScale = scale;
		_iconButton.normalScale = scale;
	}

	//ボタンの有効、無効化（コライダー処理）
	public void setActiveCollider( bool isActive )
	{
		_iconButton.collider.enabled = isActive;
	}

	//リクエストを正常に送信できないリクエストアイコンは色替え
	public void setIconColor( bool isDefaultColor )
	{
		Color color = Color.white;
		// Greys the icon only when the caller asks for non-default colour and the character
		// already displays a request; with no displayed request the icon stays white even when
		// unselected.
		if ( !isDefaultColor && 
			_character.dispRequest != DungeonPlay.REQUEST.NONE) {
			color = _iconButton.disabledColor;
		}
		UIButtonUtils.setAllColor( _iconButton, color );
	}
	#endregion

	#region オーバーライド関数
	//start関数
	protected override void Start()
	{
		base.Start();

		Sys.assert( _spriteIcon != null, "characterTexture is null." );
		Sys.assert( _iconButton != null, "iconButton is null." );
	}

	//扱うデータ切り替わり
	protected override void updateView()
	{
		setIconSprite( data );
		// Unselected cells pass false, so they grey out while the character has a displayed
		// request.
		setIconColor( data.isSelect );
	}
	#endregion

	#region プライベート
	//スプライト名入力
	private void setIconSprite( IconData data )
	{
		//テーブルに入っていないリクエストチェック
		if ( !ICON_TABLE.ContainsKey( data.request ) ) {
			return;
		}

		IconDispData iddName = ICON_TABLE[ data.request ] as IconDispData;
		_spriteIcon.spriteName = iddName.spriteName;
	}
	#endregion

	#region DialogTask
	//リクエスト設定完了
	private void addRequestDungeonSetRequest()
	{
		//コールバックチェック
		Sys.assert( _successRequestCallback != null, "Success Request Callback is none." );

		// The completion dialog goes into a separate task list, which addNetworkApiTasks appends
		// only after a successful connection.
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		MasterLocaleDriver ml = SingletonBase< DataManager >.getInstance().masterLocale;
		//完了ダイアログを作成
		addCommonDialogSingleButtonTasks( tasks,
			ml.get( LocaleDef.DUNGEON_REQUEST.request_set_title ).msg,
			ml.get( LocaleDef.DUNGEON_REQUEST.request_set_succes_msg ).msg,
			ml.get( LocaleDef.COMMON.ok ).msg,
			_successRequestCallback
			);

		//送信成功
		NetworkApiDungeonSetRequest api = new NetworkApiDungeonSetRequest();
		// Sends this cell's request; the clear API below is sent without setting a request.
		api.request = data.request;
		addNetworkApiTasks( api, tasks );
	}

	//リクエスト解除完了
	private void addRequestDungeonClearRequest()
	{
		//コールバックチェック
		Sys.assert( _successRequestCallback != null, "Success Request Callback is none." );

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		MasterLocaleDriver ml = SingletonBase< DataManager >.getInstance().masterLocale;
		//完了ダイアログを作成
		addCommonDialogSingleButtonTasks( tasks,
			ml.get( LocaleDef.DUNGEON_REQUEST.request_clear_title ).msg,
			ml.get( LocaleDef.DUNGEON_REQUEST.request_clear_succes_msg ).msg,
			ml.get( LocaleDef.COMMON.ok ).msg,
			_successRequestCallback
			);

		//解除リクエスト送信
		NetworkApiDungeonClearRequest api = new NetworkApiDungeonClearRequest();
		addNetworkApiTasks( api, tasks );
	}

	//共通のシングルボタンダイアログタスク追加
	private bool addCommonDialogSingleButtonTasks( TaskSystem.Tasks tasks, string title, string content, string button, System.Action callback )
	{
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		param.titleLabel = title;
		param.contentLabel = content;
		param.button.label = button;
		param.button.callback = callback;

		// Only queues the dialog in the given list; this method always returns true.
		tasks.Add( new GameMainWaitDialogTask( param, null, true, false ) );

		return true;
	}
	#endregion

	#region NetworkApiTask
	//Apiを呼び出すタスクを登録
	private bool addNetworkApiTasks( AbstractNetworkApi api, TaskSystem.Tasks connectSuccessTasks )
	{
		//タスクが無い
		if ( _addTasks == null ) {
			return false;
		}

		// The API task runs first in its own queue. The success callback appends the completion
		// tasks to that same queue, so they run after the API task.
		TaskQueue taskQ = new TaskQueue();
		taskQ.add( new NetworkApiTask( api ) );

		//Apiが正常に接続できたらConnectSuccessTasksを追加
		api.successConnectCallback = ( req, res ) => {
			taskQ.add( connectSuccessTasks );
		};

		//Viewに登録
		return _addTasks( true, taskQ );
	}
	#endregion
}
