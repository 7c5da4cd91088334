using UnityEngine;

/// <summary>
/// コモンダイアログ 2ボタン用
/// </summary>
public class CommonDialogDoubleButtonParam : AbstractDialogParam, ICommonDialogDoubleButtonParam
{
	/// <summary>
	/// タイトルラベル.
	/// </summary>
	/// <value>The title label.</value>
	public string titleLabel { get; set; }

	/// <summary>
	/// テキストのラベル.
	/// </summary>
	/// <value>The content label.</value>
	public string contentLabel { get; set; }
	
	/// <summary>
	/// 左のボタンパラメータ
	/// </summary>
	/// <value>The left button.</value>
	public CommonButtonParam leftButton { get; set; }

	/// <summary>
	/// 右のボタンパラメータ
	/// </summary>
	/// <value>The right button.</value>
	public CommonButtonParam rightButton { get; set; }

	/// <summary>
	/// ボタン画像差し替え有効にする
	/// </summary>
	/// <value><c>true</c> if replace button image; otherwise, <c>false</c>.</value>
	public bool replaceButtonImageEnabled { get; set; }

	public CommonDialogDoubleButtonParam()
	{
		// Left plays the cancel sound and right the decide sound; replaceButtonImageEnabled is
		// left false, and both labels start empty rather than null.
		leftButton = new CommonButtonParam(SoundDef.SE_COMMON.CANCEL);
		rightButton = new CommonButtonParam(SoundDef.SE_COMMON.DECIDE);

		titleLabel = string.Empty;
		contentLabel = string.Empty;
	}
}
