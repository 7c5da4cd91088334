/*
 * A bottom-left battle cockpit part that holds a cancel button and a group of tweened objects.
 * init stores the cockpit that a cancel click is passed to, and Start hides the button. The
 * frame-in and frame-out methods play start and end tween lists, and setParam places the object
 * from a typed parameter.
 */
using UnityEngine;

public class BattleBottomLeftObject : AbstractPrefab, IBattleCockpitPrefab {

		// ======= インスペクタ設定 ======= //

		[SerializeField] private TweenersPlayer[] _objectPlayers;
		[SerializeField] private TweenersPlayer _cancelButtonMtp;

		/// <summary>
		/// Set only by init. onClickCancel dereferences it inside its callback, so init has to run
		/// before the button can be clicked.
		/// </summary>
		private BattleCockpit _battleCockpit;	// バトルコックピット
		
		//===================================================================================
		// プロパティ
		//===================================================================================

		/// <summary>
		/// バトルコックピットのボタン管理情報.
		/// </summary>
		public BattleCockpit.Button[] battleCockpitButtons { get { return null; } }

		//===================================================================================
		// パブリックメソッド
		//===================================================================================

		/// <summary>
		/// 初期設定する.
		/// </summary>
		public void init(BattleCockpit cockpit)
		{
				_battleCockpit = cockpit;
		}
		
		public void onClickCancel() {
				UIInteractionUtils.clickCancelButtonProc(
						() => _battleCockpit.selectCancelButton(),
						null,
						null,
						SoundDef.SE_COMMON.DECISION,
						SoundDef.SE_COMMON.CANCEL,
						SoundDef.SE_COMMON.CANCEL
				);
		}

		public void setCancelButtonActive(bool active) {
				_cancelButtonMtp.gameObject.SetActive(active);
		}
		
		public void frameInCancelButton() {
					// The button is hidden from Start onward, so it is activated before its start
					// tween plays.
					setCancelButtonActive(true);
					_cancelButtonMtp.playStartTweenerList();
		}

		public void frameOutCancelButton() {
					// This only plays the end tween. The button stays active until
					// onEndFrameOutProceedButtonInit or setCancelButtonActive(false) hides it.
					_cancelButtonMtp.playEndTweenerList();
		}

		public void onEndFrameOutProceedButtonInit() {
					_cancelButtonMtp.gameObject.SetActive(false);
		}

		public void frameInOllObject() {
					_objectPlayers.playAllStartWithCurrentValue();
		}
		
		public void frameOutOllObject() {
					_objectPlayers.playAllEndWithCurrentValue();
		}

		/* ******************************************************************************/

		/// <summary>
		/// 初期位置などのパラメーター設定.
		/// </summary>
		public override void setParam(AbstractPrefabParam prefabParam) {
				BattleBottomLeftObjectParam param = prefabParam as BattleBottomLeftObjectParam;
				// A null parameter, or one of another type, leaves the position untouched.
				if (param == null) {
						return;
				}

				base.transform.localPosition = param.localPosition;
		}

		//===================================================================================
		// プライベートメソッド
		//===================================================================================

		/// <summary>
		/// 初期化.
		/// </summary>
		private void Start() {
				Sys.assert(_objectPlayers != null, "objectPlayers is null.");
				Sys.assert(_cancelButtonMtp != null, "cancelButtonMtp is null.");
				setCancelButtonActive(false);
		}
		
}

/// <summary>
/// Declares nothing of its own; the localPosition that setParam reads comes from
/// AbstractPrefabParam.
/// </summary>
public class BattleBottomLeftObjectParam : AbstractPrefabParam {
}
