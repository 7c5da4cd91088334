/*
 * Runs the continue prompt as a task. init queues initOverlay, which creates a message window of
 * continue messages and then a continue dialog whose two buttons lead to onContinue or to a queued
 * give-up step. onContinue opens an item dialog that receives the revival and master-medal effect
 * types. Outside hero dungeons and high Babel floors it also gets non-billing shop parameters; on
 * those floors a one-button notice is queued first instead. Either ending runs its callback, sets
 * _isEnded and drops _dialog. update succeeds once that flag is set and the queue has drained, and
 * end force-ends queued work, closes the dialog and unloads every handle the overlays loaded.
 */
using System;
using System.Collections.Generic;

public class ContinueDialogTask : ITask {
	//--------------------------------------------------------------
	private Action _continueCB
		;
	private Action _giveUpCB
		;
	private Action _onStartUseItem
		;
	private Action<AbstractItem> _onUseItem
		;

	//--------------------------------------------------------------
	private List<IHandle> _hdls = new List<IHandle>();

	// 続けるか中止で終了したか.
	private bool _isEnded = false;



	//--------------------------------------------------------------
	private TaskQueue _taskQ = new TaskQueue();
	/// <summary>
	/// Set in the continue dialog's creation callback. Nulled by either ending or by end(), so
	/// end() does not close it a second time.
	/// </summary>
	private ContinueDialog _dialog = null;
	/// <summary>
	/// Optional item-use override. When given, onContinue wraps it so the dialog is ended and
	/// onStartUseItem is run before the override is called.
	/// </summary>
	private System.Action<AbstractItem,System.Action<AbstractData
		,uint,System.Action>> _callUse = null;
	private bool _useItemConnect = true;

	//--------------------------------------------------------------
	public ContinueDialogTask(
		 Action continueCB = null			 // 続けますを押した時呼ばれるコールバック.
		 ,Action giveUpCB = null			  // 中止を押した時呼ばれるコールバック.
		 ,Action onStartUseItem = null		 // アイテム使用開始時に呼ばれるコールバック.
		 ,Action<AbstractItem> onUseItem = null // アイテム使用時に呼ばれるコールバック.
		 ,bool useItemConnect = true			// コネクト中表示が必要な場合はtrue.
		 ,Action<AbstractItem,Action<AbstractData,uint,Action>> callUse = null
		// 指定された場合、アイテム使用時にこのメソッドが呼ばれる.
		)
	{
		_continueCB	  = continueCB;
		_giveUpCB		= giveUpCB
			;
		_onStartUseItem  = onStartUseItem

			;
		_onUseItem = onUseItem;
		_useItemConnect = useItemConnect;
		_callUse = callUse;
	}

	//--------------------------------------------------------------
	private static readonly EnumBit32<MasterItem.EFFECT_TYPE> PERMIT_EFFECT_TYPES =
		new EnumBit32<MasterItem.EFFECT_TYPE>(new MasterItem.EFFECT_TYPE[] {
			MasterItem.EFFECT_TYPE.REVIVAL
			,MasterItem.EFFECT_TYPE.MASTER_MEDAL
		});

	/// <summary>
	/// Only queues initOverlay, so the overlays are created on the first update that executes the
	/// queue.
	/// </summary>
	public void init()
	{
		_taskQ.add(
			new Task(
				initOverlay
				,null
				,null
				)
			);
	}

	public TaskSystem.RESULT update()
	{
		_taskQ.execute();
		// Both are needed because _isEnded is set from the use-completion action while continue
		// tasks may still be queued behind it.
		if( _taskQ.isEmpty && _isEnded ) {
			return TaskSystem.RESULT.SUCCESS;
		}

		return TaskSystem.RESULT.RUNNING;
	}

	public void end()
	{
		// Queued tasks are stopped first, then the dialog is closed. If ResourceManager.instance
		// is null, the handles are neither unloaded nor cleared.
		_taskQ.forceEnd();

		if( _dialog != null ) {
			_dialog.end();
			_dialog = null;
		}

		ResourceManager rm = ResourceManager.instance;
		if( rm != null ) {
			foreach( IHandle h in _hdls ) {
				rm.unload(h);
			}
			_hdls.Clear();
		}
	}

	/** 続ける.ボタンタップ時に呼ばれるコールバックメソッド */
	public void onContinue()
	{
		// A tap is ignored while anything is queued, so repeated taps during a dialog or use
		// sequence do not stack a second item dialog.
		if( !_taskQ.isEmpty ) return;

		DataManager dm = DataManager.instance;
		TaskSystem.Tasks continueTasks = new TaskSystem.Tasks();
		Player player = dm.player.getMine();
		PlayerCharacter chara = player.getCurrentPlayerCharacter();
		DungeonPlay dungeon = chara.dungeon;

		bool isHeroDungeon = dm.masterDungeonRequire.isHeroDungeon( dungeon.dungeonId );
		bool isBabelHighFloor = dm.masterDungeonRequire.isBabelHighFloor( dungeon.dungeonId, dungeon.floorId );

		ShopDialogParam shopP = null;
		// On these floors shopP stays null and a one-button notice is queued. Because it is queued
		// before the item dialog below, the notice is shown first.
		if( isHeroDungeon || isBabelHighFloor ) {
			MasterLocaleDriver ml = DataManager.instance.masterLocale;
			CommonDialogSingleButtonParam dialog = new CommonDialogSingleButtonParam(); 

			// ヒーローコネクトかリバイバルキャッチか.
			LocaleDef.SHOP maxStarCountMessageId = isHeroDungeon ? LocaleDef.SHOP.BUY_CONFIRM_095_001
				: LocaleDef.SHOP.BUY_CONFIRM_089_001;

			dialog.titleLabel = ml.get( LocaleDef.SHOP.HERO_MAX_STAR_COUNT_TITLE ).msg;
			dialog.contentLabel = ml.get( maxStarCountMessageId ).msg;
			dialog.button.label = ml.get( LocaleDef.COMMON.OK ).msg;
			_taskQ.add(new GameMainWaitDialogTask( dialog, null, true ));

		} else {
			//< ConnectCoin 不足時購入ダイアログ.
			shopP = new ShopDialogParam(
				0u
				,3u
				,4u
				,ShopDialog.TYPE.NON_BILLING	// 課金不可.
				,null
				);
			//>
		}

		// The callback receives callAddUseTasks, which fills continueTasks for chara with a count
		// of 1. The completion action given to it runs the continue callback, marks the task ended
		// and drops the dialog reference.
		ItemDialogParam itemP = new ItemDialogParam( shopP, PERMIT_EFFECT_TYPES, PERMIT_EFFECT_TYPES
			,(callAddUseTasks) => {
				// 呼ばれている時点でItemDialogが表示状態.
				// _callUseが指定されていなかったら
				if( _callUse == null ) {
					// ItemDialogを非表示にする.
					_taskQ.add( new Task(
						() => {
							_dialog.end();

							if( _onStartUseItem != null ) {
								_onStartUseItem();
							}
						}
						,null
						,null
						)
					);
				}

				// 使用演出/API.
				callAddUseTasks( new ItemDialogParam.AddUseTasksArgs(
					continueTasks
					,chara
					,1
					,()=>{
						if( _continueCB != null ) {
							_continueCB.Invoke();
						}
						_isEnded = true;
						_dialog = null;
						//-------------+------------
						return;
						//-------------+------------
					}
					,null
				));

				// Queued after the hide step (when there is one), so the dialog is ended before
				// the use sequence runs.
				_taskQ.add( continueTasks );
			}
			, null
			, _useItemConnect
			);

		if( _callUse != null ) {
			// Queues the same hide-and-notify step as the non-override path, then hands the item
			// and the dialog's callback to _callUse.
			itemP.callUse = (AbstractItem item,Action<AbstractData,uint,Action> callback) => {
				Sys.assert( _callUse != null, "callUse is null." );
				_taskQ.add(new Task(
					() => {
						_dialog.end();

						if( _onStartUseItem != null ) {
							_onStartUseItem();
						}
					}
					,null
					,null
					)
				);
				_callUse( item, callback );
			};
		}

		itemP.onUseItem = _onUseItem;

		// Queued last so that, on hero or high Babel floors, the notice dialog runs before it.
		_taskQ.add(
			new GameMainWaitDialogTask( itemP )
			);
	}

	//--------------------------------------------------------------
	private void initOverlay()
	{
		OverlayManager om = OverlayManager.instance;
		DataManager dm = DataManager.instance;

		MasterMessageDriver mm = dm.masterMessage;
		MessageWindowParam msgParam = new MessageWindowParam();

		string name = dm.player.getMine().getCurrentPlayerCharacter().name;
		// Each continue message gets the current character's name substituted; the assertion
		// requires at least one message.
		Queue<IMessageParam> msgQueue = MessageUtils.getMessageQueue<MasterContinueMessage>(
			mm.getContinueMessagess
			,(string content) => {
				return UIFormat.replaceCharacterName( content, name );
			});
		Sys.assert( (msgQueue.Count != 0) ,"not found shop buy confirm msg" );
		msgParam.messageParamQueue = msgQueue;

		// The continue dialog is created inside the window's callback because it needs the window
		// mw. Both creations add their handles to _hdls for end() to unload.
		om.createMessageWindow(
			msgParam
			,_hdls
			,(mw) => {
				Sys.assert( mw != null, "Not added MesssageWindow Component." );

				om.createContinueDialog(
					new ContinueDialogParam(
						onContinue
						,()=>{
							// Give-up is queued rather than run at once, so the callback and
							// _isEnded change happen during a later update's queue execution.
							_taskQ.add(new Task(
								()=>{
									if( _giveUpCB != null ) {
										_giveUpCB();
									}
									_isEnded = true;
									_dialog = null;
									//---------+---------
									return;
									//---------+---------
								}
								,null
								,null
								)
							);
						}
						,mw)
					,_hdls
					,(d)=>{
						// The dialog component is captured before both overlays are displayed
						// together.
						_dialog = d.GetComponent<ContinueDialog>();
						// コンティニューダイアログとメッセージウィンドウを表示する.
						om.dispOverlay(false, null, d, mw);
					}
				);
			}
			);
	}

}
