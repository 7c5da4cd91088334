/*
 * Read-only dialog parameters: a title, body text, and left, center and right button settings.
 */
using UnityEngine;


public interface ICommonDialogThreeButtonParam : IDialogParam
{
	string titleLabel { get; }
	string contentLabel { get; }
	CommonButtonParam leftButton { get; }
	CommonButtonParam centerButton { get; }
	CommonButtonParam rightButton { get; }
}
