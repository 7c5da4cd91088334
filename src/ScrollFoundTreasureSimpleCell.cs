/*
 * Shows one found treasure as an icon and a name. Awake builds the icon from a prefab under
 * _iconParent. updateView then passes the data to that icon and picks the name by the treasure's
 * type, casting data to the class that matches that type.
 */
using UnityEngine;

/// <summary>
/// 入手アイテム情報を表示するスクロールセル.
/// </summary>
public class ScrollFoundTreasureSimpleCell : AbstractScrollObject<IFoundTreasureContent>
{
	[SerializeField]
	private Transform _iconParent;
	[SerializeField]
	private FoundTreasureIcon _iconPrefab;
	[SerializeField]
	private UILabel _name;
	[SerializeField]
	private UISprite _plate;
	
	private FoundTreasureIcon _icon;

	public int height
	{
		get
		{
			return _plate.height;
		}
	}

	public int width
	{
		get
		{
			return _plate.width;
		}
	}

	private void Awake()
	{
		Sys.assert(_iconParent != null, "iconParent is null.");
		Sys.assert(_iconPrefab != null, "iconPrefab is null.");

		// The icon is created in Awake, so _icon is set before Start and any later view update use
		// it.
		GameObject obj = Instantiate(_iconPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_iconParent, false);

		_icon = obj.GetComponent<FoundTreasureIcon>();
		Sys.assert(_icon != null, "icon is null.");
	}

	protected override void Start()
	{
		base.Start();

		Sys.assert(_name != null, "name is null.");
		Sys.assert(_plate != null, "plate is null.");
	}

	/// <summary>
	/// データを更新します.
	/// </summary>
	protected override void updateView()
	{
		_icon.set(data, null);
		
		// Each case casts data to the class that its type implies. If the type and the actual
		// class did not match, the cast would give null.
		switch(data.treasureType)
		{
		case Treasure.TYPE.ITEM:
			_name.text = (data as AbstractItem).m.name;
			break;

		case Treasure.TYPE.CARD:
			_name.text = (data as PossessionCard).data.m.name;
			break;

		case Treasure.TYPE.LOST_SERIES:
		case Treasure.TYPE.LOST_ENEMY:
			_name.text = (data as Lost).m.name;
			break;

		// Money and stone have no name, so the label is cleared.
		case Treasure.TYPE.MONEY:
		case Treasure.TYPE.STONE:
			_name.text = string.Empty;
			break;

		default:
			Sys.assert(false, "Unknown type.");
			break;
		}
	}
}
