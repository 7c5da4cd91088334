using UnityEngine;

/// <summary>
/// コモンのダイアログ(1ボタン)
/// </summary>
public class CommonDialogSingleButtonParam : AbstractDialogParam, ICommonDialogSingleButtonParam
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
	/// ボタン
	/// </summary>
	/// <value>The button.</value>
	public CommonButtonParam button { get; set; }
	
	public CommonDialogSingleButtonParam()
	{
		// Uses the decide sound; both labels start empty rather than null.
		button = new CommonButtonParam(SoundDef.SE_COMMON.DECIDE);
		titleLabel = string.Empty;
		contentLabel = string.Empty;
	}
}
