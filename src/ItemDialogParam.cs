/*
 * Configures the item dialog: which effect types are listed, which may be used, whether buying is
 * offered, and how use is carried out. The use strategy is either a caller-supplied callUse
 * delegate, a callAddUseTasks task builder, or neither, in which case the item is used directly.
 * The type filters, the shop parameter and the task builder can only be set through the
 * constructor; the other options also have setters.
 */
using System;

using static TaskSystem;

// =========================================================
/** アイテムダイアログのパラメータ */
// =========================================================
public class ItemDialogParam : AbstractDialogParam {
	//=========================================================================
	// 内部クラス
	//=========================================================================
	/** アイテム使用前のタスク追加関数に渡す情報 */
	public class AddUseTasksArgs {
		/// <summary>
		/// An immutable bundle passed back by a task builder: the task list to extend, the target
		/// data, the count, an optional completion action and optional connecting tasks.
		/// </summary>
		private TaskSystem.Tasks _tasks;
		private AbstractData _data;
		private uint _useCount;
		private Action _onFinished;
		private TaskSystem.Tasks _connectingTasks;

		public AddUseTasksArgs(TaskSystem.Tasks tasks, AbstractData data, uint useCount, Action onFinished = null, TaskSystem.Tasks connectingTasks = null) {
			_tasks = tasks;
			_data = data;
			_useCount = useCount;
			_onFinished = onFinished;
			_connectingTasks = connectingTasks;
		}

		public TaskSystem.Tasks tasks{ get{ return _tasks; } }
		public AbstractData data{ get{ return _data; } }
		public uint useCount{ get{ return _useCount; } }
		public Action onFinished{ get{ return _onFinished; } }
		public TaskSystem.Tasks connectingTasks{ get{ return _connectingTasks; } }
	}


	//=========================================================================
	// メンバ変数
	//=========================================================================
	// アイテム一覧に表示する、効果の種類
	private EnumBit32<MasterItem.EFFECT_TYPE> _dispTypes;

	// ダイアログの選択を許可する、効果の種類
	private EnumBit32<MasterItem.EFFECT_TYPE> _permitTypes;

	// アイテム購入ダイアログのパラメータ
	private ShopDialogParam _shopDialogParam;

	// アイテムを使用する前に実行される、タスク追加関数
	private Action<Action<AddUseTasksArgs> > _callAddUseTasks;

	// アイテムを使用する処理
	private Action<AbstractItem, Action<AbstractData, uint, Action> > _callUse;

	// アイテム使用時に、アイテム詳細ダイアログ・アイテム使用ヒント・アイテム使用
	// これらの３つの処理を接続して一気に使用処理を行います
	private bool _useItemConnect;


	// アイテムを使用したあとに実行される、コールバック
	private Action<AbstractItem> _onUseItem;
	
	// ダイアログの操作を無効化することができます
	// ダイアログを閉じる、投擲リングOFF等
	private bool _allowedClose = true;

	// 使用時ＳＥ再生
	private bool _playingSeOnUse;

	//=========================================================================
	// プロパティ
	//=========================================================================
	public EnumBit32<MasterItem.EFFECT_TYPE> dispTypes{ get{ return _dispTypes; } }
	/// <summary>
	/// Because a null argument yields an empty set, a dialog built with defaults lists every item
	/// but enables use for none.
	/// </summary>
	public EnumBit32<MasterItem.EFFECT_TYPE> permitTypes{ get{ return _permitTypes; } }
	/// <summary>
	/// Buying is offered exactly when a shop parameter was supplied.
	/// </summary>
	public bool buyEndbled{ get{ return _shopDialogParam != null; } }
	public ShopDialogParam shopDialogParam{ get{ return _shopDialogParam; } }
	public Action<Action<AddUseTasksArgs> > callAddUseTasks{ get{ return _callAddUseTasks; } }
	public Action<AbstractItem, Action<AbstractData, uint, Action> > callUse{ get{ return _callUse; } set{ _callUse = value; } }
	public bool useItemConnect{ get{ return _useItemConnect; } set{ _useItemConnect = value; } }
	public Action<AbstractItem> onUseItem{ get{ return _onUseItem; } set{ _onUseItem = value; } }
	public bool allowedClose{ get{ return _allowedClose; } set{ _allowedClose = value; } }
	public bool playingSeOnUse{ get{ return _playingSeOnUse; } set{ _playingSeOnUse = value; } }

	//=========================================================================
	// 関数
	//=========================================================================
	/** コンストラクタ */
	public ItemDialogParam(
			ShopDialogParam shopDialogParam = null,
			EnumBit32<MasterItem.EFFECT_TYPE> dispEffectTypes = null,
			EnumBit32<MasterItem.EFFECT_TYPE> permitEffectTypes = null,
			Action<Action<AddUseTasksArgs> > callAddUseTasks = null,
			Action<AbstractItem, Action<AbstractData, uint, Action> > callUse = null,
			bool useItemConnect = true
	) {
		// Defaults: every effect type is listed, none are usable, no shop, and use steps are
		// connected.
		_shopDialogParam = shopDialogParam;
		
		// dispEffectTypesがnullのとき、すべて立てたビット
		_dispTypes = dispEffectTypes != null ? dispEffectTypes : new EnumBit32<MasterItem.EFFECT_TYPE>(EnumExtension.Values<MasterItem.EFFECT_TYPE>());

		// permitEffectTypesがnullのとき、すべて下ろしたビット
		_permitTypes = permitEffectTypes != null ? permitEffectTypes : new EnumBit32<MasterItem.EFFECT_TYPE>();

		// When both delegates are set, ItemDialog calls callUse, and the use delegate it hands out
		// then defers to the task builder.
		_callAddUseTasks = callAddUseTasks;
		_callUse = callUse;
		_useItemConnect = useItemConnect;
	}
}
