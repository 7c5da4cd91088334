/*
 * Drives the lower-left avatar screen controls: a skill window toggle and an ACCE ON/OFF button.
 * init stores the AvatarUI, and it must run before the click handlers or setAcceButtonInfo, since
 * they all read _ui. The ACCE click acts only while the screen runs no task: it toggles the state
 * on AvatarUI, then refreshes the button. setAcceButtonInfo disables the button when the current
 * character's class has no ACCE. setParam applies only the position, and only from a matching
 * param type.
 */
using UnityEngine;

/// <summary>アバター画面(2DUI)下部左の任意のオブジェクトスクリプト.</summary>
/// @attention ↓アバター画面(2DUI)→アバター画面2D左下オブジェクト.
public class AvatarUINear2DBottomLeftObject : AbstractAvatarUIObject {
	/// <summary>ACCE ON/OFF ラベル.</summary>
	[SerializeField] private UILabel _acceOnOff = null;
	/// <summary>ACCE ON/OFF ボタン.</summary>
	[SerializeField] private UIButtonCustom _acceOnOffButton = null;
	/// <summary>スキルウィンドウ.</summary>
	[SerializeField] private AvatarSkillWindow _skillWindow = null;
	/// <summary>アバター画面.</summary>
	private AvatarUI _ui = null;

	//
	// パブリック関数
	//
	/// <summary>初期化.</summary>
	/// <param name="ui">アバター画面.</param>
	public void init(AvatarUI ui) {
		_ui = ui;
		// ACCEボタンの状態更新
		_acceOnOffButton.enabled = true;
		// init shows the state held on AvatarUI without checking the class, so the disabling for
		// characters without ACCE appears only once setAcceButtonInfo runs.
		_acceOnOff.text = _ui.isAcceOnOff ? "ON" : "OFF";
	}

	/// <summary>パラメータを設定.</summary>
	/// <param name="prefabParam">パラメータデータ.</param>
	public override void setParam(AbstractPrefabParam prefabParam) {
		AvatarUINear2DBottomLeftObjectParam param = prefabParam as AvatarUINear2DBottomLeftObjectParam;

		if (param == null) {
			return;
		}

		transform.localPosition = param.localPosition;
	}

	//
	// イベントハンドラ
	//
	/// <summary>押下処理「アバタースキル.</summary>
	public void onClickAvatarSkill() {
		// The condition passed in is true while the window is hidden, and dispStart and dispEnd
		// are handed over as the two actions.
		UIInteractionUtils.clickSwitchButtonProc(
			() => _skillWindow.isView == false,
			_skillWindow.dispStart,
			_skillWindow.dispEnd,
			null,
			SoundDef.SE_COMMON.BUTTON_1,
			SoundDef.SE_COMMON.CLOSE,
			SoundDef.SE_COMMON.BUTTON_2
		);
	}
	/// <summary>押下処理「ACCE」.</summary>
	public void onClickAcce() {
		UIInteractionUtils.clickIconButtonProc(
			() => !_ui.isRunTask,
			() => {
				// The toggle comes first so that the refresh reads the new isAcceOnOff value.
				_ui.setAcceOnOff();
				setAcceButtonInfo();
			},
			null,
			SoundDef.SE_COMMON.BUTTON_1,
			SoundDef.SE_COMMON.BUTTON_2,
			SoundDef.SE_COMMON.BUTTON_2
		);
	}
	/// <summary>アバタースキルを設定</summary>.
	/// <param name="classInfo">クラス情報.</param>
	public void setAvatarSkill(MasterClass classInfo) {
		_skillWindow.setData(classInfo);
	}
	/// <summary>ACCEボタンの情報を設定.</summary>.
	public void setAcceButtonInfo() {
		var unitInfo = _ui.player.getCurrentPlayerCharacter().avatar;
		var unitClass = unitInfo.classInfo;
		// アバターがACCEを持っていないならボタンが無効
		if (unitClass.isExistsAcce == false) {
			_acceOnOffButton.enabled = false;
			// Without ACCE the label is fixed to ON and the button is disabled, whatever
			// isAcceOnOff holds.
			_acceOnOff.text = "ON";
			return;
		}
		_acceOnOffButton.enabled = true;
		_acceOnOff.text = _ui.isAcceOnOff ? "ON" : "OFF";
	}
	
	//
	// 派生クラスのオーバーライド関数
	//

	/// <summary>Start.</summary>
	protected override void Start() {
		base.Start();
	}
}
