using UnityEngine;

/// <summary>
/// コモンダイアログ 3ボタン用
/// </summary>
public class CommonDialogThreeButtonParam : AbstractDialogParam, ICommonDialogThreeButtonParam
{		
	/// <summary>
	/// タイトルラベル.
	/// </summary>
	/// <value>The title label.</value>
	public string titleLabel { get; set; }
	
	/// <summary>
	/// テキストのラベル.
	/// </summary>
	/// <value>
	/// The content label.
	/// </value>
	public string contentLabel { get; set; }
	
	/// <summary>
	/// 左のボタンパラメータ
	/// </summary>
	/// <value>The left button.</value>
	public CommonButtonParam leftButton { get; set; }

	/// <summary>
	/// 中央のボタンパラメータ
	/// </summary>
	/// <value>The center button.</value>
	public CommonButtonParam centerButton { get; set; }
	
	/// <summary>
	/// 右のボタンパラメータ
	/// </summary>
	/// <value>The right button.</value>
	public CommonButtonParam rightButton { get; set; }
	
	public CommonDialogThreeButtonParam()
	{
		// Left plays the cancel sound, center and right the decide sound. Each button is a
		// separate instance, so changing one leaves the others as they are.
		leftButton = new CommonButtonParam(SoundDef.SE_COMMON.CANCEL);
		centerButton = new CommonButtonParam(SoundDef.SE_COMMON.DECIDE);
		rightButton = new CommonButtonParam(SoundDef.SE_COMMON.DECIDE);
		
		titleLabel = string.Empty;
		contentLabel = string.Empty;
	}
};
