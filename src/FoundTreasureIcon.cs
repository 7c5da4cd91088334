/*
 * One icon for a found treasure, which can be an item, a card, a lost entry, money or stone. set
 * stores the content, draws its image and plate and writes a count label. changeSelect tints the
 * widgets, and callers receive click, trigger and long-press events through predicates. A long
 * press that its predicate accepts swallows the click that follows it. The typed accessors use
 * `as`, so they return null when the content is of another type.
 */
using System;
using UnityEngine;

public class FoundTreasureIcon : MonoBehaviour
{
	/// <summary>
	/// Bundles the three predicates so that init can install them together.
	/// </summary>
	public class Callbacks
	{
		private Predicate<FoundTreasureIcon> _onTrigger;

		private Predicate<FoundTreasureIcon> _onClick;

		private Predicate<FoundTreasureIcon> _onLongPress;

		public Predicate<FoundTreasureIcon> onTrigger
		{
			get
			{
				return _onTrigger;
			}
			set
			{
				_onTrigger = value;
			}
		}

		public Predicate<FoundTreasureIcon> onClick
		{
			get
			{
				return _onClick;
			}
			set
			{
				_onClick = value;
			}
		}

		public Predicate<FoundTreasureIcon> onLongPress
		{
			get
			{
				return _onLongPress;
			}
			set
			{
				_onLongPress = value;
			}
		}

		public Callbacks(Predicate<FoundTreasureIcon> onTrigger = null, Predicate<FoundTreasureIcon> onClick = null, Predicate<FoundTreasureIcon> onLongPress = null)
		{
			_onTrigger = onTrigger;
			_onClick = onClick;
			_onLongPress = onLongPress;
		}
	}

	[SerializeField]
	private UISprite _plateSprite;

	[SerializeField]
	private UILabel _itemCount;

	/// <summary>
	/// Widgets recolored by changeSelect; null entries are skipped.
	/// </summary>
	[SerializeField]
	private UIWidget[] _changeColorWidgets;

	[SerializeField]
	private FoundTreasureImage _treasureImage;

	[SerializeField]
	private Color _selectColor = Color.white;

	[SerializeField]
	private Color _unselectColor = Color.gray;

	private IFoundTreasureContent _foundTreasure;

	/// <summary>
	/// Starts as true, so a first changeSelect(true) changes nothing and the serialized colors
	/// stay, while a first changeSelect(false) applies _unselectColor.
	/// </summary>
	private bool _prevSelected = true;

	private Predicate<FoundTreasureIcon> _onTrigger;

	private Predicate<FoundTreasureIcon> _onClick;

	private Predicate<FoundTreasureIcon> _onLongPress;

	/// <summary>
	/// Set when an accepted long press happens and cleared on the next onClick.
	/// </summary>
	private bool _isLongPressed;

	public int height => _plateSprite.height;

	public int width => _plateSprite.width;

	public IFoundTreasureContent foundTreasure => _foundTreasure;

	public Treasure.TYPE type => _foundTreasure.treasureType;

	public AbstractItem item => _foundTreasure as AbstractItem;

	public Lost lost => _foundTreasure as Lost;

	public PossessionCard card => _foundTreasure as PossessionCard;

	public Predicate<FoundTreasureIcon> onTriggerCallback
	{
		get
		{
			return _onTrigger;
		}
		set
		{
			_onTrigger = value;
		}
	}

	public Predicate<FoundTreasureIcon> onClickCallback
	{
		get
		{
			return _onClick;
		}
		set
		{
			_onClick = value;
		}
	}

	public Predicate<FoundTreasureIcon> onLongPressCallback
	{
		get
		{
			return _onLongPress;
		}
		set
		{
			_onLongPress = value;
		}
	}

	/// <summary>
	/// Copies every predicate, so a null entry in callbacks clears that event.
	/// </summary>
	public void init(Callbacks callbacks)
	{
		_onTrigger = callbacks.onTrigger;
		_onClick = callbacks.onClick;
		_onLongPress = callbacks.onLongPress;
	}

	public void changeSelect(bool selected)
	{
		// Repeated calls with the same value are ignored.
		if (_prevSelected != selected)
		{
			_prevSelected = selected;
			if (_changeColorWidgets != null)
			{
				Color color = ((!selected) ? _unselectColor : _selectColor);
				UIWidget[] changeColorWidgets = _changeColorWidgets;
				foreach (UIWidget uIWidget in changeColorWidgets)
				{
					if (!(uIWidget == null))
					{
						uIWidget.color = color;
						// Any UIButton on the widget gets the same color, so its button states
						// match the widget.
						UIButtonUtils.setAllColor(uIWidget.GetComponent<UIButton>(), color);
					}
				}
			}
			_treasureImage.changeSelectCard(selected);
		}
	}

	public void onTrigger()
	{
		if (_onTrigger != null)
		{
			// The predicate's bool is returned by the lambda given to clickIconButtonProc, which
			// also takes the PAGE_CHANGE sound.
			UIInteractionUtils.clickIconButtonProc(() => _onTrigger(this), null, null, SoundDef.SE_COMMON.PAGE_CHANGE);
		}
	}

	public void onClick()
	{
		if (_onClick != null)
		{
			// The click that follows an accepted long press is dropped. The flag is reset only
			// here, and only while a click predicate is set.
			if (!_isLongPressed)
			{
				UIInteractionUtils.clickIconButtonProc(() => _onClick(this), null, null, SoundDef.SE_COMMON.PAGE_CHANGE);
			}
			_isLongPressed = false;
		}
	}

	public void onLongPress()
	{
		// The flag and the sound depend on the predicate returning true, so a rejected long press
		// lets the next click through.
		if (_onLongPress != null && _onLongPress(this))
		{
			_isLongPressed = true;
			SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.PAGE_CHANGE);
		}
	}

	/// <summary>
	/// With null content the image is set with null, the plate falls back to "item_plate_01" and
	/// the count label is left as it was.
	/// </summary>
	public void set(IFoundTreasureContent foundTreasure, AbstractCharacter character = null, uint tmpCount = 0u, AbstractTreasureImage.IMAGE_SIZE imageSize = AbstractTreasureImage.IMAGE_SIZE.NORMAL)
	{
		_foundTreasure = foundTreasure;
		_treasureImage.set(_foundTreasure, imageSize);
		setPlate(_foundTreasure);
		if (_foundTreasure != null)
		{
			Treasure.TYPE type = _foundTreasure.treasureType;
			// Noise is enabled only for the two lost types.
			_treasureImage.setNoiseEnabled(type == Treasure.TYPE.LOST_ENEMY || type == Treasure.TYPE.LOST_SERIES);
			switch (type)
			{
			case Treasure.TYPE.ITEM:
				set(_foundTreasure as AbstractItem);
				break;
			case Treasure.TYPE.CARD:
				set(_foundTreasure as PossessionCard, character);
				break;
			case Treasure.TYPE.LOST_SERIES:
			case Treasure.TYPE.LOST_ENEMY:
				set(_foundTreasure as Lost);
				break;
			case Treasure.TYPE.MONEY:
				set(_foundTreasure as FoundMoney);
				break;
			case Treasure.TYPE.STONE:
				set(_foundTreasure as FoundStone);
				break;
			default:
				Sys.assert(condition: false, "Unknown type.");
				break;
			}
			// Adds a pending amount to the count label: an item with count 5 and tmpCount 2 shows
			// "5 + 2", and a card, whose label is empty, shows " + 2".
			if (tmpCount > 0)
			{
				UILabel itemCount = _itemCount;
				itemCount.text = itemCount.text + " + " + tmpCount;
			}
		}
	}

	/// <summary>
	/// Shortcut that uses the small image size and no character.
	/// </summary>
	public void set(IFoundTreasureContent foundTreasure, uint tmpCount)
	{
		set(foundTreasure, null, tmpCount, AbstractTreasureImage.IMAGE_SIZE.SMALL);
	}

	private void Start()
	{
		Sys.assert(_plateSprite != null, "plateSprite is null.");
		Sys.assert(_itemCount != null, "itemCount is null.");
		Sys.assert(_changeColorWidgets != null, "changeColorWidgets is null.");
		Sys.assert(_treasureImage != null, "treasureImage is null.");
	}

	private void setPlate(IFoundTreasureContent treasureContent)
	{
		_plateSprite.spriteName = getPlateName(treasureContent);
	}

	private void set(AbstractItem item)
	{
		Sys.assert(item != null, "item is null.");
		_itemCount.text = item.count.ToString();
	}

	private void set(Lost lost)
	{
		Sys.assert(lost != null, "lost is null");
		_itemCount.text = lost.count.ToString();
	}

	private void set(PossessionCard possessionCard, AbstractCharacter character)
	{
		Sys.assert(possessionCard != null, "deck card is null.");
		_itemCount.text = string.Empty;
	}

	private void set(FoundMoney money)
	{
		Sys.assert(money != null, "money is null.");
		_itemCount.text = string.Empty;
	}

	private void set(FoundStone stone)
	{
		Sys.assert(stone != null, "stone is null.");
		_itemCount.text = string.Empty;
	}

	/// <summary>
	/// Falls back to "item_plate_01" when either the found content or its treasure is null.
	/// </summary>
	private string getPlateName(IFoundTreasureContent foundTreasure)
	{
		if (foundTreasure == null)
		{
			return "item_plate_01";
		}
		ITreasureContent treasure = foundTreasure.treasure;
		if (treasure == null)
		{
			return "item_plate_01";
		}
		return treasure.plateName;
	}
}
