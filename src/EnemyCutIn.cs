/*
 * Fills the two labels of an enemy-turn cut-in with localized text taken from the DataManager
 * master locale. Each setter writes both labels at once. Three of the setters share the same top
 * message and differ only in the lower line, while setEliminatorLostCut uses its own pair. Start
 * only asserts that the labels are assigned.
 */
using UnityEngine;

public class EnemyCutIn : AbstractCutInEffect
{
	[SerializeField]
	private UILabel _labelTop;

	[SerializeField]
	private UILabel _labelUnder;

	/// <summary>
	/// Call before the cut-in is emitted, because each setter only writes the label text.
	/// </summary>
	public void setAppearTurnCut()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_labelTop.text = masterLocale.get(LocaleDef.DUNGEON.M0446_CUTIN_0_0).msg;
		_labelUnder.text = masterLocale.get(LocaleDef.DUNGEON.M0448_CUTIN_0_1).msg;
	}

	public void setVanishTurnCut()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_labelTop.text = masterLocale.get(LocaleDef.DUNGEON.M0446_CUTIN_0_0).msg;
		_labelUnder.text = masterLocale.get(LocaleDef.DUNGEON.M0449_CUTIN_0_2).msg;
	}

	public void setTurnCut()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_labelTop.text = masterLocale.get(LocaleDef.DUNGEON.M0446_CUTIN_0_0).msg;
		_labelUnder.text = masterLocale.get(LocaleDef.DUNGEON.M0447_CUTIN_0).msg;
	}

	/// <summary>
	/// Unlike the three turn setters, both lines here come from a different message pair.
	/// </summary>
	public void setEliminatorLostCut()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		_labelTop.text = masterLocale.get(LocaleDef.DUNGEON.M0518_CUTIN_19).msg;
		_labelUnder.text = masterLocale.get(LocaleDef.DUNGEON.M0519_CUTIN_19_0).msg;
	}

	private void Start()
	{
		Sys.assert(_labelTop != null, "label top is null.");
		Sys.assert(_labelUnder != null, "label under is null.");
	}
}
