/*
 * A grid cell of the item dialog that wraps a FoundTreasureIcon, which it creates in Awake. The
 * icon is shown with the cell's Data, meaning the item plus its temporary count. Clicks go to the
 * owner's callback, and each frame the cell asks the owner's predicate whether it is selected,
 * forwarding only changes to the icon.
 */
using System;
using UnityEngine;

/** アイテム表示 */
public class ItemDialogCell : AbstractScrollObject<ItemDialogCell.Data> {
	/** 場所アンカー */
	[SerializeField]
	private Transform _iconParent;
	
	/** 生成プレハブ */
	[SerializeField]
	private FoundTreasureIcon _iconPrefab;
	
	/** アイコン */
	private FoundTreasureIcon _icon;

	/** 選択判定 */
	private Func<IFoundTreasureContent, bool> _onSelected;

	/** 前回の選択状態 */
	private bool _prevSelected = true;

	/// <summary>
	/// Pairs an item with the quantity held only temporarily by the current character; the item's
	/// own count is not changed.
	/// </summary>
	public class Data {
		private IFoundTreasureContent _treasure;
		private uint _tmpCount;

		public Data(IFoundTreasureContent treasure, uint tmpCount) {
			_treasure = treasure;
			_tmpCount = tmpCount;
		}
		public IFoundTreasureContent treasure {
			get{ return _treasure; }
		}
		public uint tmpCount {
			get{ return _tmpCount; }
		}

		/// <summary>
		/// Accumulates, so the same item found in several temporary entries adds up.
		/// </summary>
		public void addTmp(uint count) {
			_tmpCount += count;
		}

	}

	public FoundTreasureIcon icon{ get{ return _icon; } }

	/** 初期化 */
	public void init(Predicate<FoundTreasureIcon> onClick, Func<IFoundTreasureContent, bool> onSelected) {
		// Must be called after Awake, because _icon is only created there; the owner does this
		// through the scroll view's cell initializer.
		_icon.init(new FoundTreasureIcon.Callbacks(null, onClick, null));
		_onSelected = onSelected;
	}

	/** Awake */
	void Awake() {
		Sys.assert(_iconParent != null, "iconParent is null.");
		Sys.assert(_iconPrefab != null, "iconPrefab is null.");

		// The icon prefab's drag-scroll component is kept so that dragging over the icon scrolls
		// the list.
		GameObject obj = Instantiate(_iconPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_iconParent, false);
		_icon = obj.GetComponent<FoundTreasureIcon>();
		Sys.assert(_icon != null, "icon is null.");

		// ドラッグスクロール用
		_dragScrollView = obj.GetComponent<UIDragScrollView>();
	}

	/** 毎フレーム更新 */
	void Update() {
		// 呼び出し側から選択中のビット管理を行って
		// 選択中かどうか判定します
		bool newSelected = _onSelected(this.data.treasure);

		// 状態変化があったときのみ変更を呼び出します
		if(newSelected == _prevSelected) {
			// _prevSelected starts true, so a cell that is not selected on its first frame still
			// calls changeSelect(false) once, while a selected one does not.
			return;
		}
		_prevSelected = newSelected;

		_icon.changeSelect(newSelected);
	}

	/** ビュー更新 */
	protected override void updateView() {
		// Both the item and its temporary count are passed, so the icon can show temporary
		// holdings separately.
		_icon.set(this.data.treasure, this.data.tmpCount);
	}
}
