/*
 * Plain settings for the scroll-view two-button dialog: title and content text, two button params,
 * an init delegate that fills the scroll view, and a flag for replacing button images. The left
 * button defaults to a cancel sound and the right to a decide sound, and the init delegate starts
 * null.
 */
using System;

public class CommonDialogScrollViewDoubleButtonParam : AbstractDialogParam, IDialogParam, ICommonDialogDoubleButtonParam, ICommonDialogScrollviewDoubleButtonParam{
	Action<SavingObjectScrollView> _init = null;
	bool _replaceButtonImageEnabled = false;

	string _titleLabel = string.Empty;
	string _contentLabel = string.Empty;

	/// <summary>
	/// Assigning leftButton or rightButton replaces these instances, along with the sound each was
	/// built with.
	/// </summary>
	CommonButtonParam _leftButton = new CommonButtonParam(SoundDef.SE_COMMON.BUTTON_CANCEL);
	CommonButtonParam _rightButton = new CommonButtonParam(SoundDef.SE_COMMON.DECIDE);

	public string titleLabel { get { return _titleLabel; } set { _titleLabel = value; } }
	public string contentLabel { get { return _contentLabel; } set { _contentLabel = value; } }

	public CommonButtonParam leftButton { get { return _leftButton; } set { _leftButton = value; } }
	public CommonButtonParam rightButton { get { return _rightButton; } set { _rightButton = value; } }

	//For CommonDialogScrollViewDoubleButton prefab
	public Action<SavingObjectScrollView> init { get { return _init; } set { _init = value; } }

	public bool replaceButtonImageEnabled { get { return _replaceButtonImageEnabled; } set { _replaceButtonImageEnabled = value; } }
}
