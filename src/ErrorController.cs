/*
 * Shows a single-button system dialog for an ErrorManager.ERROR and, when the dialog ends, runs
 * the recovery action that ERROR_EXEC_LIST maps to that error. init must supply the ErrorMessages
 * asset before errorExec is called, since titles, texts and the button label come from it; an
 * optional JSON string can override them. errorExec builds the dialog and calls preAndPostProcess
 * at once, so systems are paused before the dialog shows. The closure it returns resumes them and
 * moves to the world map, dungeon, union base, title or reset scene.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class ErrorController : SingletonBase<ErrorController>
{
	/// <summary>
	/// Recovery action run after the error dialog closes. NO_RETURN only closes the dialog and
	/// calls the caller's callback; every other action pauses systems while the dialog is shown and
	/// then changes scene.
	/// </summary>
	enum ERROR_EXEC
	{
		RETURN_TITLE,
		NO_RETURN,
		RELOAD_WORLDMAP,
		RELOAD_MAINGAME,
		RELOAD_RANKERS_UNION,
		RETURN_WORLDMAP,
		RETURN_RANKERS_UNION,
		RETURN_AND_DELETE_BATTLE_LOG,
		RESET,
	}
	/// <summary>
	/// The title scene is reached through SectionManager when nothing is still loading; the reset
	/// scene below is loaded directly with Application.LoadLevel instead.
	/// </summary>
	private const string	ERROR_RETURN_SCENE	= "Title";
	private const string	ERROR_RESET_SCENE	= "Reset";
	/// <summary>
	/// preAndPostProcess handles errors missing from this table as RESET, and it handles every
	/// error as RESET while the local player is missing or the tutorial is unfinished.
	/// </summary>
	private static readonly Hashtable ERROR_EXEC_LIST = new Hashtable()
	{
		{ ErrorManager.ERROR.API_NOT_FOUND,					ERROR_EXEC.RESET },
		{ ErrorManager.ERROR.API_INVALID_TOKEN,				ERROR_EXEC.RESET },
		{ ErrorManager.ERROR.TIMEOUT,						ERROR_EXEC.RESET },
		{ ErrorManager.ERROR.INVALID_TOKEN,					ERROR_EXEC.RETURN_WORLDMAP },
		{ ErrorManager.ERROR.LOGIN_BONUS_CHECK_FAIL,		ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.ALREADY_CLEAR_REWARD,			ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.INVALID_BATTLE_LOG,			ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.NOT_ENOUGH_DRAW_POINT,			ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.NOT_ENOUGH_GOLD,				ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.NOT_MASTER_DATA,				ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.INVALID_BATTLE_LOG_HASH,		ERROR_EXEC.RELOAD_MAINGAME },
		{ ErrorManager.ERROR.INVALID_CURRENT_DUNGEON,		ERROR_EXEC.RETURN_WORLDMAP },
		{ ErrorManager.ERROR.INVALID_FLOOR_CLEAR_CONDITION,	ERROR_EXEC.RETURN_WORLDMAP },
		{ ErrorManager.ERROR.INVALID_MOVE_FLOOR_REQUEST,	ERROR_EXEC.RETURN_AND_DELETE_BATTLE_LOG },
		{ ErrorManager.ERROR.UN_EXPECTED,					ErrorController.ERROR_EXEC.RETURN_TITLE },
        { ErrorManager.ERROR.SET_CARD_BOX_INDEX,            ERROR_EXEC.RESET },
        { ErrorManager.ERROR.EXIST_CARD,                    ERROR_EXEC.RESET },
		{ ErrorManager.ERROR.NOT_INPUT_BOOL_PARAM_SETTING,	ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.INVALID_DUNGEON_KEYS,			ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.INVALID_MATCHING_API,			ERROR_EXEC.RETURN_WORLDMAP },
		{ ErrorManager.ERROR.WORLDMAP_DATA_CHANGED,			ERROR_EXEC.RELOAD_WORLDMAP },
		{ ErrorManager.ERROR.INVALID_REQUEST_PARAM,			ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.SESSION_EXPIRED,				ERROR_EXEC.RETURN_TITLE },
		{ ErrorManager.ERROR.NOT_ENOUGH_REST,				ERROR_EXEC.RETURN_WORLDMAP },
		{ ErrorManager.ERROR.INVALID_RANKERS_UNION_STATE,	ERROR_EXEC.RETURN_RANKERS_UNION },
		{ ErrorManager.ERROR.ERROR_WITHOUT_DETAIL,			ERROR_EXEC.RETURN_AND_DELETE_BATTLE_LOG },
		{ ErrorManager.ERROR.OLD_RESPONSE,					ERROR_EXEC.RELOAD_WORLDMAP },
		{ ErrorManager.ERROR.INVALID_RANKERS_UNION_TOKEN,	ERROR_EXEC.RELOAD_RANKERS_UNION },
		{ ErrorManager.ERROR.STAMINA_UPDATE_BEFORE_MASTER,	ERROR_EXEC.RELOAD_MAINGAME },
		{ ErrorManager.ERROR.INVALID_PARALLEL_REQUEST,		ErrorController.ERROR_EXEC.RESET },
		// クライアント内でのエラーはエラーコード別で別々に処理を登録.
		{ ErrorManager.ERROR.INVALID_GET_GUILD_PROFILE,		ErrorController.ERROR_EXEC.RESET },
        { ErrorManager.ERROR.INVALID_GET_GUILD_DECK,        ErrorController.ERROR_EXEC.RESET },
		{ ErrorManager.ERROR.RANKERS_UNION_ERROR_102,		ErrorController.ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.RANKERS_UNION_ERROR_103,		ErrorController.ERROR_EXEC.RESET },
		{ ErrorManager.ERROR.RANKERS_UNION_ERROR_104,		ErrorController.ERROR_EXEC.RESET },
		{ ErrorManager.ERROR.RANKERS_UNION_ERROR_105,		ErrorController.ERROR_EXEC.NO_RETURN },
		{ ErrorManager.ERROR.RANKERS_UNION_ERROR_106,		ErrorController.ERROR_EXEC.RETURN_AND_DELETE_BATTLE_LOG },
	};

	//----------------------------------------------------------------------------
	//	member.
	//----------------------------------------------------------------------------
	private ErrorMessages	_msgs;
	private static System.Action cul;


	//----------------------------------------------------------------------------
	//	public methods.
	//----------------------------------------------------------------------------
	/// <summary>
	/// 初期化する.
	/// </summary>
	public void init( ErrorMessages msgs )
	{
		// Required before errorExec; the assertion there fails while this is unset.
		_msgs = msgs;
	}

	/// <summary>
	/// Error発生時の処理を行う.
	/// </summary>
	/// <param name="error">エラー種類</param>
	/// <param name="option">表示メッセージ等.
	/// { "title": "Ti", "msg": "Ms", "retry": true/false }
	/// </param>
	public void errorExec( ErrorManager.ERROR error, string option, System.Action onEnd )
	{
		Sys.assert( _msgs != null, "error controller is not initialized." );

		var param = new CommonDialogSingleButtonParam();
		// Copied so that the openURL option can swap in a wrapper that still calls the original
		// onEnd.
		var end = onEnd;
		param.titleLabel = _msgs.findTitle( error );
		param.contentLabel = _msgs.findMsg( error );
		param.button.label = _msgs.dialogSingleBtn;
		// The button sound is muted unless the table maps the error to NO_RETURN. This check
		// ignores the tutorial state, so a NO_RETURN error during the tutorial keeps its sound
		// even though preAndPostProcess treats it as RESET.
		if( !ERROR_EXEC_LIST.ContainsKey( error ) || (ERROR_EXEC)ERROR_EXEC_LIST[ error ] != ERROR_EXEC.NO_RETURN )
		{
			param.button.se = SoundDef.SE_COMMON.NONE;
		}
		if( option != null )
		{
			var opt = Json.Deserialize( option ) as Dictionary<string, object>;
			DataParser.parse<string>( opt, "title", delegate( string title ) {
				param.titleLabel = title;
			} );
			// The option keys apply in order: title and msg replace the asset texts, then
			// errorCode is appended. For example, msg "Busy" with errorCode "42" gives
			// "Busy\n\nERROR CODE [42]".
			DataParser.parse<string>( opt, "msg", delegate( string msg ) {
				param.contentLabel = msg;
			} );
			DataParser.parse<string>( opt, "errorCode", delegate( string code ) {
				param.contentLabel += "\n\nERROR CODE [" + code + "]";
			} );
			DataParser.parse<string>( opt, "openURL", delegate( string openURL ) {
				// The wrapper opens the URL first and then calls the original callback. It is
				// passed to preAndPostProcess, so it runs at the same points the plain callback
				// would.
				end = delegate {
					//エラーでURLを開く場合は、リトライさせないとタイトルに戻ってしまうため
					UnityEngine.Application.OpenURL( openURL );
					if( onEnd != null ){ onEnd(); }
				};
			} );
		}

		param.onStart = delegate
		{
			SingletonBaseWithGameObject<NewTutorialManager>.getInstance().releaseButtonControl();
		};
		// This is called now, not when the button is pressed, so the pausing inside happens before
		// the dialog is displayed.
		param.onEnd = preAndPostProcess( error, end );
		SingletonBaseWithGameObject<OverlayManager>.getInstance().dispSystemDialogSingleButton( param );
	}

	//----------------------------------------------------------------------------
	//	privates.
	//----------------------------------------------------------------------------
	/// <summary>
	/// エラー毎の前後処理を登録する.
	/// </summary>
	private System.Action preAndPostProcess( ErrorManager.ERROR error, System.Action onEnd )
	{
		var datMgr = SingletonBase<DataManager>.getInstance();
		Sys.assert( datMgr != null, "DataManager is not initialized." );
		// Defaults to RESET. The table is consulted only when the local player exists and has
		// finished the tutorial, which also guarantees pm is non-null in every later branch that
		// reads it.
		var errorExec = ERROR_EXEC.RESET;

		//プレイヤー情報無い場合リセットさせる
		Player pm = datMgr.player.getMine();
		if( pm != null
			&& pm.playerTutorialState.isTutorialEnd
			&& ERROR_EXEC_LIST.ContainsKey( error ) )
		{
			errorExec = (ERROR_EXEC)ERROR_EXEC_LIST[ error ];
		}

		//処理無しで後続処理だけ呼び出す.
		if( errorExec == ERROR_EXEC.NO_RETURN )
		{
			// No system is paused on this path, so nothing needs resuming.
			return delegate {
				if( onEnd != null ){ onEnd(); }
			};
		}

		//サウンド停止.
		var sndMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
		var scnMgr = SingletonBaseWithGameObject<SceneManager>.getInstance();
		var ovlMgr = SingletonBaseWithGameObject<OverlayManager>.getInstance();
		var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		var netMgr = SingletonBaseWithGameObject<NetworkProcessManager>.getInstance();
		// These calls run immediately while the dialog is being built; only the returned delegate
		// runs when the dialog ends.
		sndMgr.stopAllSE();
		sndMgr.stopCurrentBGM();
		sndMgr.cleanAllVoice();
		scnMgr.pause();
		ovlMgr.pauseGameOverlay();
		resMgr.pause();
		netMgr.pause();
		//再開系に何らかの処理を登録.
		return delegate {
			// The full sound stop is skipped for the world map, dungeon reload and union base
			// moves. SE, BGM and voices were already stopped when the dialog was built.
			if
			(
				errorExec != ERROR_EXEC.RELOAD_WORLDMAP &&
				errorExec != ERROR_EXEC.RELOAD_MAINGAME &&
				errorExec != ERROR_EXEC.RETURN_WORLDMAP &&
				errorExec != ERROR_EXEC.RELOAD_RANKERS_UNION &&
				errorExec != ERROR_EXEC.RETURN_RANKERS_UNION
			)
			{
				sndMgr.stopAllSound();
			}
			// Resource and network work resume before the branches, so the moves below can load
			// and request, and so isProcessing reflects current work.
			resMgr.resume();
			netMgr.resume();
			var secMgr = SingletonBaseWithGameObject<SectionManager>.getInstance();
			if( errorExec == ERROR_EXEC.RELOAD_WORLDMAP )
			{
				secMgr.moveToWorldMap( new NetworkApiWorldMapEntry(), null, null, SectionManager.FADE_TYPE.CAPTURE );
			}
			else if( errorExec == ERROR_EXEC.RELOAD_MAINGAME )
			{
				// Re-enters the floor the current character was on, using the dungeon, floor and
				// appear ids still held on the player.
				DungeonPlay dungeon = pm.getCurrentPlayerCharacter().dungeon;
				secMgr.moveToGameMain( false, dungeon.dungeonId, dungeon.floorId, dungeon.appearId, dungeon.isInvite, false, null, false );
			}
			else if( errorExec == ERROR_EXEC.RETURN_WORLDMAP )
			{
				var entry = new NetworkApiWorldMapEntry();
				PlayerCharacter player = pm.getCurrentPlayerCharacter();
				// The player's dungeon state is cleared in the callback handed to moveToWorldMap,
				// not before the move starts.
				secMgr.moveToWorldMap(
					entry,
					delegate
					{
						player.initPlayerDungeon();	//再度ロードを防ぐためにフロアをクリアしておく
						player.exitDungeon();
					},
					null,
					SectionManager.FADE_TYPE.CAPTURE
				);
			}
			else if( errorExec == ERROR_EXEC.RETURN_RANKERS_UNION
					||  errorExec == ERROR_EXEC.RELOAD_RANKERS_UNION )
			{
				// Both union actions rebuild the RankersUnionBase section from a fresh base entry
				// request with a capture fade.
				var param = new SectionManager.SectionParam();
				param.networkApi = new NetworkApiRankersUnionBaseEntry();
				param.nextSceneName = "RankersUnionBase";
				secMgr.setFadeType( SectionManager.FADE_TYPE.CAPTURE );
				secMgr.moveSection( param );
			}
			else
			{
				if( errorExec == ERROR_EXEC.RETURN_AND_DELETE_BATTLE_LOG )
				{
					// Clears the current character's battle data, then falls through to the same
					// title-or-reset choice that RETURN_TITLE and RESET use.
					PlayerCharacter player = pm.getCurrentPlayerCharacter();
					player.initBattle();
				}
				// If a resource load or network request is still in progress, the reset scene is
				// loaded even for RETURN_TITLE. onEnd runs before LoadLevel, and the return keeps
				// it from running a second time below.
				if( resMgr.isProcessing() || netMgr.isProcessing() || errorExec == ERROR_EXEC.RESET )
				{
					if( onEnd != null ){ onEnd(); }
					UnityEngine.Application.LoadLevel( ERROR_RESET_SCENE );
					return;
				}
				else
				{
					// Returns to the title scene without saving and without a network request.
					var param = new SectionManager.SectionParam();
					param.nextSceneName = ERROR_RETURN_SCENE;
					param.networkApi = null;
					param.pullParams = null;
					param.isSave = false;
					param.onSwitch = delegate() {
						//タイトル遷移時点で破棄されるオーバーレイを破棄しOverlayManager内部でエラーが起きないようにする.
						ovlMgr.endDispOverlayAll();
						datMgr.refresh();
					};
					secMgr.moveSection( param );
				}
			}
			// Called after the move has started, on every path except the early return above.
			if( onEnd != null ){ onEnd(); }
		};
	}
}
