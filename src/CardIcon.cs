/*
 * A scroll-list cell that shows one card through a CardObject it creates in Awake, marks whether
 * the card is in the deck set, and colours itself by selection state. The click, long-press and
 * selection behaviour all come from the callbacks passed to init, so init has to run before any
 * data is shown. Update asks the selection callback on every frame. A long press that its callback
 * accepts blocks the click that follows, until onTrigger clears the flag.
 */
using System;
using UnityEngine;

public class CardIcon : AbstractScrollObject<CardIcon.Data>
{
	/// <summary>
	/// Holds the card and its deck-set flag together; updateView reads both.
	/// </summary>
	public class Data
	{
		private Card _card;
		private bool _isDeckSet;

		public Data(Card card, bool isDeckSet)
		{
			_card = card;
			_isDeckSet = isDeckSet;
		}

		public Card card
		{
			get
			{
				return _card;
			}
		}
		public bool isDeckSet
		{
			get
			{
				return _isDeckSet;
			}
		}
	}

	[SerializeField]
	private UISprite _plate;
	[SerializeField]
	private Transform _cardObjParent;
	[SerializeField]
	private CardObject _cardObjPrefab;
	[SerializeField]
	private GameObject _set;
	[SerializeField]
	private UIButtonCustom _button;
	private CardObject _cardObj;
	/// <summary>
	/// The click and long-press callbacks return true when they handled the card.
	/// </summary>
	private Predicate<Card> _onClick;
	private Predicate<Card> _onLongPress;
	private Func<Card, bool> _isSelected;

	/// <summary>
	/// Set only when the long-press callback accepts, so the release that follows does not also
	/// count as a click.
	/// </summary>
	private bool _isLongPressed = false;
	private bool _selected = true;
	/// <summary>
	/// Stays false until the first colour write, so the first check always applies colours whatever
	/// _selected starts as.
	/// </summary>
	private bool _colorApplied = false;

	public Card card
	{
		get
		{
			return data == null ? null : data.card;
		}
	}

	public void init(Predicate<Card> onClick, Predicate<Card> onLongPress, Func<Card, bool> isSelected, Func<Card, bool> isDeckCard)
	{
		_onClick = onClick;
		_onLongPress = onLongPress;
		_isSelected = isSelected;
	}

	public void onTrigger()
	{
		_isLongPressed = false;
	}

	public void onClick()
	{
		if(_isLongPressed)
		{
			return;
		}
		UIInteractionUtils.clickIconButtonProc(
			() => data != null && _onClick(data.card)
			, null
			, null
			, global::SoundDef.SE_COMMON.MAIN_DECISION
			, global::SoundDef.SE_COMMON.TOUCH_DETAIL
			, global::SoundDef.SE_COMMON.TOUCH_DETAIL);
	}

	public void onLongPress()
	{
		// A null long-press callback leaves the flag unset, so the click still fires on release.
		if(_onLongPress != null && _onLongPress(data.card))
		{
			_isLongPressed = true;
			// 長押しでカード詳細を開くので Unity標準ボタンの押し時効果音
			SingletonBaseWithGameObject<global::SoundManager>.getInstance().playSE(global::SoundDef.SE_COMMON.MAIN_DECISION);
		}
	}
	
	/// <summary>
	/// Queues one info dialog task for the given card, always returning true.
	/// </summary>
	public bool addDispInfoDialogTasks(TaskQueue taskQ, Card card)
	{
			// カード情報ダイアログを表示
				taskQ.add(
					new GameMainWaitDialogTask( new CardInfoDialogParam( card ) )
				);
		return true;
	}

	void Awake()
	{
		Sys.assert(_cardObjParent != null, "cardObjParent is null.");
		Sys.assert(_cardObjPrefab != null, "cardObjPrefab is null.");
		
		// Created in Awake so _cardObj exists before updateView or Update touch it; SetParent with
		// false keeps the prefab's local transform.
		var temp = Instantiate(_cardObjPrefab.gameObject) as GameObject;
		temp.transform.SetParent(_cardObjParent, false);
		_cardObj = temp.GetComponent<CardObject>();
		Sys.assert(_cardObj != null, "cardObj is null.");
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(_plate != null, "plate is null.");
		Sys.assert(_set != null, "set is null.");
		Sys.assert(_button != null, "button is null.");
	}

	void Update()
	{
		changeSelectColor();
	}

	protected override void updateView()
	{
		// Assumes data is set; only changeSelectColor checks it for null.
		_cardObj.updateCardInfo(data.card, null);
		_set.SetActive(data.isDeckSet);
		changeSelectColor();
	}

	private void changeSelectColor()
	{
		if(data == null)
		{
			return;
		}
		Card tempCard = data.card;
		bool selected = _isSelected(tempCard);
		// Colors are written only on the first check and when the selection changes, since this
		// runs every frame from Update.
		if(!_colorApplied || selected != _selected)
		{
			_colorApplied = true;
			_selected = selected;
			_button.selected = selected;
			// Once the button's selected state is set, the card's colour is copied from the
			// button's defaultColor.
			_cardObj.setCardColor(_button.defaultColor);
		}
	}
}
