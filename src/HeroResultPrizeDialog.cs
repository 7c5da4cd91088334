/*
 * Shows a single prize: the param carries a Treasure, a dungeon name and an optional end callback,
 * Awake creates the treasure icon once, and initDialog fills the icon and labels from the param.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroResultPrizeDialogParam : AbstractDialogParam
{
	private Treasure _treasure;
	private string _dungeonName;

	public Treasure treasure { get { return _treasure; } }
	public string dungeonName { get { return _dungeonName; } }

	public HeroResultPrizeDialogParam(Treasure treasure, string dungeonName, System.Action onEnd = null)
	{
		_treasure = treasure;
		_dungeonName = dungeonName;

		// The callback is stored in the base param's _onEnd; null means none was given.
		_onEnd = onEnd;
	}
}

public class HeroResultPrizeDialog : AbstractDialog<HeroResultPrizeDialogParam>
{
	[SerializeField]
	Transform _treasureIconParent = null;

	[SerializeField]
	TreasureIcon _treasureIconPrefab = null;

	[SerializeField]
	UILabel _prizeNameLabel = null;

	[SerializeField]
	UILabel _prizeCountLabel = null;

	[SerializeField]
	UILabel _prizeDescLabel = null;

	TreasureIcon _treasureIcon;

	void Awake()
	{
		Sys.assert(_treasureIconParent != null, "treasureIconParent is null.");
		Sys.assert(_treasureIconPrefab != null, "treasureIconPrefab is null.");
		Sys.assert(_prizeNameLabel != null, "prize Name Label is null.");
		Sys.assert(_prizeCountLabel != null, "prize Count Label is null.");
		Sys.assert(_prizeDescLabel != null, "prize Desc Label is null.");

		// The icon is built once per dialog instance, and passing false to SetParent keeps the
		// prefab's local position, rotation and scale under the new parent.
		GameObject go = GameObject.Instantiate(_treasureIconPrefab.gameObject) as GameObject;
		go.transform.SetParent(_treasureIconParent, false);

		_treasureIcon = go.GetComponent<TreasureIcon>();
		Sys.assert(_treasureIcon != null, "treasureIcon is null.");
	}

	protected override IEnumerator initDialog()
	{
		Treasure treasure = param.treasure;
		_treasureIcon.set(treasure.item, AbstractTreasureImage.IMAGE_SIZE.SMALL);

		MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;

		_prizeNameLabel.text = treasure.item.name;
		// The count is shown with a leading plus, for example +5, and the description message gets
		// the dungeon name through UIFormat.replaceDescs.
		_prizeCountLabel.text = "+" + treasure.count;
		_prizeDescLabel.text = UIFormat.replaceDescs(ml.get(LocaleDef.HERO.HERO_RESULT__03_GVING).msg, param.dungeonName);
		yield break;
	}
}
