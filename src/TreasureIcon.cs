using System;
using UnityEngine;

/// <summary>
/// Icon with a plate and an image for one treasure; clicks go through a callback that reports
/// whether anything was handled.
/// </summary>
public class TreasureIcon : MonoBehaviour {
	//==============================
	// プロパティ
	//==============================
	/// <summary>
	/// ボタンを使用可能かどうか
	/// </summary>
	public bool isUsingButton {
		get {
			// Reads straight from the collider, so using this before the collider is assigned
			// throws.
			return _collider.enabled;
		}
		set {
			_collider.enabled = value;
		}
	}


	//==============================
	// フィールド
	//==============================
	/// <summary>
	/// プレートを表示するスプライト
	/// </summary>
	[SerializeField]
	private UISprite _plateSprite;

	/// <summary>
	/// 当たり判定
	/// </summary>
	[SerializeField]
	private BoxCollider _collider;

	/// <summary>
	/// アイコンを表示する画像
	/// </summary>
	[SerializeField]
	private TreasureImage _treasureImage;

	/// <summary>
	/// クリック時の処理
	/// </summary>
	private Func<bool> _onClick;


	//==============================
	// パブリック関数
	//==============================
	/// <summary>
	/// クリック時の処理を設定する
	/// </summary>
	/// <param name="onClick"></param>
	public void setCallbackOnClick( Func<bool> onClick ) {
		_onClick = onClick;
	}

	/// <summary>
	/// アイコンにお宝を設定する
	/// </summary>
	/// <param name="treasure">お宝</param>
	/// <param name="imageSize">表示サイズ</param>
	public void set( ITreasureContent treasure, AbstractTreasureImage.IMAGE_SIZE imageSize = AbstractTreasureImage.IMAGE_SIZE.SMALL ) {
		setPlate( treasure );
		_treasureImage.set( treasure, imageSize );
	}

	/// <summary>
	/// ノイズの有効/無効を切り替える
	/// </summary>
	/// <param name="enabled">ノイズを有効にするかどうか</param>
	public void setNoiseEnabled( bool enabled ) {
		_treasureImage.setNoiseEnabled( enabled );
	}

	/// <summary>
	/// クリックしたときの処理
	/// </summary>
	public void onClick() {
		// The callback's result picks the sound: true plays POPUP_CLOSE, false or no callback
		// plays CANCEL.
		UIInteractionUtils.clickIconButtonProc( () => _onClick != null && _onClick(), null, null, SoundDef.SE_COMMON.POPUP_CLOSE, SoundDef.SE_COMMON.CANCEL, SoundDef.SE_COMMON.CANCEL );
	}


	//==============================
	// Unity組み込み関数
	//==============================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Start() {
		Sys.assert( _plateSprite != null, "plateSprite is null." );
		Sys.assert( _collider != null, "collider is null." );
		Sys.assert( _treasureImage != null, "treasureImage is null." );
	}


	//==============================
	// プライベート関数
	//==============================
	/// <summary>
	/// プレートを設定する
	/// </summary>
	/// <param name="treasureContent">お宝</param>
	private void setPlate( ITreasureContent treasureContent ) {
		// The plate sprite comes from the content itself, so every content type must give a
		// plateName that exists in the atlas.
		_plateSprite.spriteName = treasureContent.plateName;
	}
}
