/*
 * Values a two-button dialog reads: title, body, left and right buttons, image-swap flag.
 */
using UnityEngine;


public interface ICommonDialogDoubleButtonParam : IDialogParam {
	string titleLabel { get; }
	string contentLabel { get; }
	CommonButtonParam leftButton { get; }
	CommonButtonParam rightButton { get; }
	bool replaceButtonImageEnabled { get; }
}
