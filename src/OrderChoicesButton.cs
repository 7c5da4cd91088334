/*
 * Button for one IOrderChoices entry. init stores the click and selection callbacks, setData shows
 * the entry's label, applies one of two SpriteChanger sets and sets the selected state, and
 * onClick passes the entry to the click callback.
 */
using System;
using UnityEngine;

/// <summary>
/// コマンドボタン（汎用）.
/// </summary>
public class OrderChoicesButton : MonoBehaviour, IOrderChoicesCell {
	[SerializeField]
	protected	UILabel							_label		= null;	//!< 名前表示用.

	[SerializeField]
	UIButtonCustom								_button		= null;	//!< 選択用.

	[SerializeField]
	private SpriteChanger[]						_originalSprites		= null; // linkされているオリジナルスプライト

	[SerializeField]
	private SpriteChanger[]						_changedSprites			= null; // linkされている変更後スプライト


	// 実データ
	private	IOrderChoices						_data		= null;

	// コールバック.
	private	Action<IOrderChoices>				_onClick	= null;

	//! 選択されているか？
	virtual public bool selected {
		// Write-only; passes the value straight to the button's selected state.
		set {_button.selected = value;}
	}

	//! データを受け取る.
	public IOrderChoices orderChoices {
		get {return _data;}
	}


	/// コールバック登録.
	public void	init(Action<IOrderChoices> onClick, Func<IOrderChoices, bool> isSelected) {
		_onClick			= onClick;
		_isSelected			= isSelected;
	}

	/// <summary>
	/// onClick処理が呼ばれた時.
	/// </summary>
	virtual public void onClick() {
		// クリック時の判定及び、SE処理
		UIInteractionUtils.clickIconButtonProc(
			() => {
				return true;	// no requirement.
			},
			() => {
				// コールバックを呼ぶ.
				_onClick(_data);
			}
		);
	}

	/// <summary>
	/// 要素セット.
	/// </summary>
	public void	setData(IOrderChoices data) {
		// Requires init to have run first, because _isSelected is called below, and requires
		// non-null data.
		_data						= data;

		_label.text					= _data.label;

		// isChangeSprite picks the changed set, otherwise the original set is used; null entries
		// in either array are skipped.
		var changers				= _data.isChangeSprite ? _changedSprites : _originalSprites;

		foreach(var c in changers) {
			if(c == null) continue;

			c.change();
		}

		selected					= _isSelected(_data);
	}


	//デリゲート###########################################
	protected Func<IOrderChoices, bool>		_isSelected	= null;

	//MonoBehaviourメソッド################################
	virtual protected void Start() {
		Sys.assert(_label != null, "label is null.");
		Sys.assert(_button != null, "button is null.");
	}
}
