/*
 * Read-only parameters for a dialog with a title, body text and one button.
 */
using UnityEngine;


public interface ICommonDialogSingleButtonParam : IDialogParam
{
	string titleLabel { get; }
	string contentLabel { get; }
	CommonButtonParam button { get; }
}
