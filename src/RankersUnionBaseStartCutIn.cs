/*
 * A cut-in for the start of a rankers union base that fills its top and bottom labels with
 * localized text on Start and exposes a configurable end wait time.
 */
using UnityEngine;

public class RankersUnionBaseStartCutIn : AbstractCutInEffect {

	[SerializeField]
	private UILabel _labelTop;

	[SerializeField]
	private UILabel _labelUnder;

	/* 終了待機時間 */
	[SerializeField]
	protected float _endWaitTime = 3.5f;
	/// <summary>
	/// Read-only for callers; the default of 3.5 can be changed in the inspector or by subclasses.
	/// </summary>
	public float endWaitTime{ get{ return _endWaitTime; } }

	void Start() {
		Sys.assert(_labelTop != null, "label top is null.");
		Sys.assert(_labelUnder != null, "label under is null.");

		// The text comes from the locale master data rather than from the prefab.
		_labelTop.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.RANKERS_UNION_BASE.UNION_START_TOP).msg;
		_labelUnder.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.RANKERS_UNION_BASE.UNION_START_UNDER).msg;
	}
}
