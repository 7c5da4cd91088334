/*
 * Costume scroll view that forwards each cell selection to the callback given in init. init must
 * run first, since it also runs the shared listener and mask setup.
 */
using UnityEngine;

/// <summary>アバターUI用のコスチューム選択スクロールビュー</summary>
public class AvatarUISelectScrollView : CostumeSelectScrollView {
	/// <summary>選択時の処理</summary>
	private System.Action<CostumeSelectScrollCell.Data> _onSelect = null;

	//
	// パブリック関数
	//

	/// <summary>初期化</summary>
	public void init(System.Action<CostumeSelectScrollCell.Data> onSelect) {
		_onSelect = onSelect;

		commonInitProcess();
	}

	/// <summary>選択時の処理</summary>
	public override void selectedProcess(CostumeSelectScrollCell.Data data) {
		Sys.assert(_onSelect != null, "onSelect is null.");
		_onSelect(data);
	}
}
