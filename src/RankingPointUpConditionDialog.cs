/*
 * Builds a dialog that lists a ranking's point-up conditions. The title is the ranking's name
 * followed by a localized suffix. Each condition string gets its own instantiated cell, placed at
 * a running offset under the same parent. Each cell reports its height, and the offset moves down
 * by that amount, so the cells stack from top to bottom in array order.
 */
using UnityEngine;

public class RankingPointUpConditionDialog : AbstractDialog<RankingPointUpConditionDialogParam>
{
	[SerializeField]
	private UILabel _title;

	[SerializeField]
	private Transform _cellParent;

	[SerializeField]
	private RankingPointUpConditionDialogCell _cellPrefab;

	protected override System.Collections.IEnumerator initDialog()
	{
		Sys.assert(_title != null, "title is null.");
		Sys.assert(_cellParent != null, "cellParent is null.");
		Sys.assert(_cellPrefab != null, "cellPrefab is null.");
		MasterRanking masterRanking = param.ranking;
		_title.text = masterRanking.name + SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.UPPER_CONDITION).msg;
		Vector3 zero = Vector3.zero;
		string[] pointUpConditions = masterRanking.pointUpConditions;
		foreach (string text in pointUpConditions)
		{
			// The clone is detached at first; the cell's init reparents it under _cellParent
			// without keeping world position, so the offset passed in is a local position.
			GameObject gameObject = Object.Instantiate(_cellPrefab.gameObject) as GameObject;
			Sys.assert(gameObject != null, "failed instantiate");
			RankingPointUpConditionDialogCell component = gameObject.GetComponent<RankingPointUpConditionDialogCell>();
			Sys.assert(component != null, "failed get component");
			component.init(_cellParent, zero, text);
			// The next cell starts below this one, at the same x. For example, with heights 40 and
			// 24, cells land at y = 0, -40 and -64.
			zero.y -= ((float)component.height);
		}
		yield break;
	}
}
