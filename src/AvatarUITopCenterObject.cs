using UnityEngine;

/// <summary>アバター画面(2DUI)上部中央の任意のオブジェクトスクリプト.</summary>
/// @attention ↓アバター画面(2DUI)→アバター画面2D上部中央オブジェクト.
public class AvatarUITopCenterObject : AbstractAvatarUIObject {
	/// <summary>アバター画面.</summary>
	private AvatarUI _ui = null;

	/// <summary>
	/// Set on the first press and cleared again if going back fails, so later presses are ignored
	/// only while going back is accepted.
	/// </summary>
	private bool _isBack = false;
	
	//
	// パブリック関数
	//
	/// <summary>初期化.</summary>
	/// <param name="ui">アバター画面.</param>
	public void init(AvatarUI ui) {
		_ui = ui;
	}

	//
	// イベントハンドラ
	//
	/// <summary>押下処理「前へ戻る」.</summary>
	public void onClickBack() {
		if (_isBack) {
			return;
		}
		_isBack = true;
		UIInteractionUtils.clickCloseButtonProc(
			() => {
				// The result of backUnionBaseIcon chooses between the close sound and the reject
				// sound.
				bool isBackAccepted = _ui.backUnionBaseIcon();
				if (!isBackAccepted) {
					_isBack = false;
				}
				return isBackAccepted;
			},
			null,
			null,
			SoundDef.SE_COMMON.CLOSE,
			SoundDef.SE_COMMON.BUTTON_2,
			SoundDef.SE_COMMON.BUTTON_2
		);
	}

	/// <summary>パラメータを設定.</summary>
	/// <param name="prefabParam">パラメータデータ.</param>
	public override void setParam(AbstractPrefabParam prefabParam) {
		AvatarUITopCenterObjectParam param = prefabParam as AvatarUITopCenterObjectParam;

		if (param == null) {
			return;
		}

		transform.localPosition = param.localPosition;
	}

	//
	// 派生クラスのオーバーライド関数
	//

	/// <summary>Start.</summary>
	protected override void Start() {
		base.Start();
	}
}
