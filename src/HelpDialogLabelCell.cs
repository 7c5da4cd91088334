using System;
using UnityEngine;

/// <summary>
/// A help page's text: the label shows the entry's content.
/// </summary>
public class HelpDialogLabelCell : AbstractHelpDialogCell
{
	[SerializeField]
	private UILabel _label = null;

	protected override UIWidget widget { get { return _label; } }

	public override bool isLoaded { get { return data != null; } }

	protected override void setData(MasterHelpItem.Item data, Action onFinished)
	{
		_label.text = data.content;
		onFinished();
	}
}
