/*
 * Sets its lower label to the localized escape-end message when Start runs.
 */
using UnityEngine;

public class EscapeEndCutIn : AbstractCutInEffect
{
	[SerializeField]
	private UILabel _labelUnder;

	private void Start()
	{
		Sys.assert(_labelUnder != null, "label under is null.");
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_labelUnder.text = masterLocale.get(LocaleDef.DUNGEON.M0424_STR_ESCAPE_END).msg;
	}
}
