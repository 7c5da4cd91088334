/*
 * Scroll list cell for one IOrderChoices entry, fed through AbstractScrollObject's data. init
 * stores the click and selection callbacks, and updateView refreshes the label, the selected state
 * and, for isChangeSprite entries, the sprite. onClick hands the current data to the click
 * callback.
 */
using System;
using UnityEngine;

/// <summary>
/// コマンド表示用のセル.
/// </summary>
public class OrderChoicesCell : AbstractScrollObject<IOrderChoices>, IOrderChoicesCell {
	[SerializeField]
	protected	UILabel						_label			= null;	//!< 名前表示用.
	[SerializeField]
	protected	UISprite					_sprite			= null;	//!< コマンド画像表示用.

	[SerializeField]
	UIButtonCustom							_button			= null;	//!< 選択用.
	[SerializeField, HideInInspector]
	private string							_changeSpriteName	= null;	//!< キャラCELLだった物が、メニューの戻る用に利用する用.


	// コールバック.
	private Action<IOrderChoices>			_onClick		= null;
	protected	Func<IOrderChoices, bool>	_isSelected		= null;	//!< 選択されているか？



	//! 横幅.
	public int width {
		// Sprite size scaled by the pressed scale and truncated to an int; for example, width 100
		// with pressedScale.x 1.5 gives 150.
		get {return (int)(_sprite.width * _button.pressedScale.x);}
	}

	//! 縦幅.
	public int height {
		get {return (int)(_sprite.height * _button.pressedScale.y);}
	}

	//! 選択されているか？
	virtual public bool selected {
		set {_button.selected = value;}
	}

	/// データを受け取る.
	public IOrderChoices orderChoices {
		get {return base.data;}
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
				_onClick(base.data);
			}
		);
	}

	/// この時点ではMonoBehaviorの状態が分かるだけ.
	virtual protected void Awake() {
	}

	/// UnityエディタのInspectorで設定した値が入った後.
	override protected void Start() {
		base.Start();

		Sys.assert(_label != null, "label is null.");
		Sys.assert(_sprite != null, "sprite is null.");
		Sys.assert(_button != null, "button is null.");
		Sys.assert(_changeSpriteName != null, "changeSpriteName is null.");
	}

	/// データからセルの内容を更新します.
	override protected void updateView() {
		_label.text					= base.data.label;
		// Needs init to have run, because _isSelected is called here without a check.
		selected					= _isSelected(base.data);

		// Only switches the sprite to _changeSpriteName; an entry without the flag leaves whatever
		// sprite is currently set.
		if(base.data.isChangeSprite) {
			_sprite.spriteName = _changeSpriteName;

			// 画像変更の時、選択時の表示も変える。
			_button.overwriteSpriteNames(_changeSpriteName, _changeSpriteName);
		}
	}

	/// ボタンの差し色を設定.
	protected void setButtonColor(Color changeColor) {
		_button.defaultColor		= changeColor;
		_button.hover				= changeColor;
	}
}
