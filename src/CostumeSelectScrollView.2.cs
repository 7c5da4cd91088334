/*
 * Costume scroll view that listens for its async-init event and for cell-selection events from
 * EventDispatcher components above it. commonInitProcess, which subclasses call, runs init,
 * registers both listeners and sizes an optional UIMask. After the async init, the buttons are
 * enabled, and selection and cancellation events go to selectedProcess and selectedCancelProcess.
 * OnDestroy removes both listeners.
 */
using UnityEngine;

/// <summary>コスチューム選択スクロールビュー.</summary>
public class CostumeSelectScrollView : BannerScrollView, SubscribeMessageCallback {
	//
	// イベントハンドラ
	//
	/// <summary>初期化(非同期)完了</summary>
	public void OnInitAsync(ScrollViewInitAsyncEvent evt) {
		// 選択制御の設定
		setButtonEnabled(true);
		setScrollButtonEnabled(true);
	}
	
	/// <summary>選択時のイベントを受けて処理開始</summary>
	public void OnEventSelectCell(CostumeSelectScrollCell.Data data) {
		selectedProcess(data);
	}

	/// <summary>選択が解除されたイベントを受けて処理開始</summary>
	public void OnEventSelectedCancel(CostumeSelectScrollCell.Data data) {
		selectedCancelProcess(data);
	}

	//
	// 派生クラスのオーバーライド関数
	//

	/// <summary>解放時のイベントハンドラの削除処理</summary>
	protected override void OnDestroy() {
		base.OnDestroy();

		EventDispatcher.removeEventListener(this, typeof(EventDispatcher<CostumeSelectScrollView.ScrollViewInitAsyncEvent>));
		EventDispatcher.removeEventListener(this, typeof(EventDispatcher<CostumeSelectScrollCell.Data>));
	}
	
	//
	// プライベート関数
	//

	/// <summary>共通初期化処理</summary>
	protected void commonInitProcess() {
		// 初期化処理
		init();

		// GetComponentInParent also checks this object itself, so each dispatcher may sit here or
		// on any ancestor.
		var eventDispatcher = this.GetComponentInParent<EventDispatcher<ScrollViewInitAsyncEvent>>();
		Sys.assert(eventDispatcher != null, "non EventDispatcher : ScrollViewInitAsyncEvent");
		eventDispatcher.addEventListener(this);
		var cellEventDispatcher = this.GetComponentInParent<EventDispatcher<CostumeSelectScrollCell.Data>>();
		Sys.assert(cellEventDispatcher != null, "non EventDispatcher : CostumeSelectScrollCell.Data");
		cellEventDispatcher.addEventListener(this);
		
		// マスク範囲設定(スクロールビューの子に落とすので範囲は固定で良い)
		var mask = GetComponent<UIMask>();
		if(mask != null) {
			// 固定でリストに合わせる
			mask.centerPos = Vector3.zero;
			// The mask is centered at zero and sized to _listSize because it sits under the scroll
			// view.
			mask.size = _listSize;
		}
	}
}
