/*
 * Base for cells in the skill and card help list. setParent places the cell under a parent and
 * hooks its drag handler to the scroll view. setData stores a help item and passes it to the
 * subclass's setData with a completion that resizes the widget's collider. disp and unDisp play
 * the start and end tween lists, and unDispEnded polls whether the end list has finished. height
 * adds _additionalHeight to the widget's height for list layout.
 */
using System; // Action利用に必要.
using UnityEngine;

/**
 * スキル・カード選択肢のヘルプ表示用セル基底.
 */
public abstract class AbstractHelpDialogCell : MonoBehaviour
{
	#region フィールド
	/// 表示調整.
	[SerializeField]
	private int _additionalHeight = 8;

	/// アニメーション.
	[SerializeField]
	private TweenersPlayer _player = null;

	/// スクロール.
	[SerializeField]
	private UIDragScrollView _dragScrollview = null;

	/// 登録されたデータ.
	private MasterHelpItem.Item _data = null;
	#endregion

	#region プロパティ
	/// 高さ情報
	public float height
	{
		get
		{
			// Example: a widget 100 high with the default 8 gives a layout height of 108.
			int height = widget.height + _additionalHeight;
			return height;
		}
	}

	/// コンポーネント情報.
	protected abstract UIWidget widget { get ; }

	/// データをロード出来てるかどうか.
	public abstract bool isLoaded { get; }

	/// 取得したデータ.
	protected MasterHelpItem.Item data { get { return _data; } }

	/// ダウンロード終わっていて、フレームアウトアニメーションが終了しているかどうか.
	// CoroutineTask使用でタスクエンドで受け取ってしまうとフレーム処理が取りこぼして待つ期間が伸びるので
	// プロパティで終了取得又は使用時に取得する方式を徹底する.
	public bool unDispEnded{ get { return _player.isEndTweenerListEnded(); } }
	#endregion

	#region generic定義
	/**
	 * データ登録.
	 */
	protected abstract void setData(MasterHelpItem.Item data, Action onFinished);
	#endregion

	#region メンバ関数
	/**
	 * 親オブジェクトをセットする.
	 */
	public void setParent(Transform parent, UIScrollView scrollview)
	{
		// The drag handler needs the scroll view assigned, or dragging the cell would not scroll
		// the list.
		transform.SetParentKeepingLocalWithoutLayer(parent);

		// UIScrollViewをセットして、スクロールを可能に.
		_dragScrollview.scrollView = scrollview;
	}

	/**
	 * 取得したデータ登録.
	 */
	public void setData(MasterHelpItem.Item data)
	{
		_data = data;
		// The subclass calls onFinished once it has filled the content, and the collider is then
		// resized so the touch area matches the new size.
		setData(_data, () => 
			{
				// 表示サイズにあわせる.
				widget.ResizeCollider();
			}
		);
	}

	/**
	 *  表示開始.
	 */
	public void disp()
	{
		_player.playStartTweenerList();
	}

	/**
	 *  表示終了.
	 */
	public void unDisp()
	{
		_player.playEndTweenerList();
	}
	#endregion

	#region 継承関数オーバーライド
	/**
	 * コンポーネントの初期化.
	 */
	protected virtual void Start()
	{
		Sys.assert(_player != null, "player is null.");
		Sys.assert(_dragScrollview != null, "dragScrollview is null.");
	}
	#endregion
}
