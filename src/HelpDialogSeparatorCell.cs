using System;
using UnityEngine;

/// <summary>
/// A help page's separator line.
/// </summary>
public class HelpDialogSeparatorCell : AbstractHelpDialogCell
{
	[SerializeField]
	private UISprite _line = null;

	protected override UIWidget widget { get { return _line; } }

	/// <summary>
	/// There is no asset to wait for, so the cell counts as loaded as soon as its data is set.
	/// </summary>
	public override bool isLoaded { get { return data != null; } }

	protected override void setData(MasterHelpItem.Item data, Action onFinished)
	{
		// This finishes at once, inside setData.
		onFinished();
	}
}
