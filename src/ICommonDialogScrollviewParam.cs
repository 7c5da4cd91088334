/*
 * Extends single-button dialog parameters with a scrolling list: cell width and height, per-entry
 * button settings, and a callback taking a Transform.
 */
using UnityEngine;

using System.Collections.Generic;

public interface ICommonDialogScrollviewParam : ICommonDialogSingleButtonParam
{
	uint cellWidth { get; set; }
	uint cellHeight { get; set; }

	List<CommonButtonParam> scrollStrings { get; set; }
	System.Action<Transform> createScrollObj { get; set; }
}
