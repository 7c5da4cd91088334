/*
 * Shows a card that can be marked for sale in a scroll list, with its price, a card visual and a
 * deck-set marker. A tap calls the owner's onClick predicate, whose result chooses the success or
 * failure sound. A long press calls the card-info callback, and onTrigger resets the long-press
 * flag so that the click that follows a long press is ignored. The selection highlight is copied
 * from SaleCard.isSale every frame rather than only on refresh.
 */
using System;
using UnityEngine;

public class ScrollSaleCardIcon : AbstractScrollObject<ScrollSaleCardIcon.SaleCard>
{
	public class SaleCard
	{
		private Card _card;
		private bool _isSale;
		private bool _isDeckSet;

		public SaleCard(Card card, bool isDeckSet)
		{
			Sys.assert(card != null, "card is null.");

			_card = card;
			_isDeckSet = isDeckSet;
		}

		public Card card{get{return _card;}}
		public bool isSale{get{return _isSale; } set{_isSale = value;}}
		public bool isDeckSet{get{return _isDeckSet;}}
	}

	[SerializeField] private Transform _cardObjParent = null;
	[SerializeField] private CardObject _cardObjPrefab = null;
	[SerializeField] private UIButtonCustom _button = null;
	[SerializeField] private UILabel _price = null;
	[SerializeField] private GameObject _deckSet = null;

	private CardObject _cardObj = null;
	private Predicate<SaleCard> _onClick = null;
	/// <summary>
	/// Set once a long press has shown card info; it blocks the next onClick until onTrigger clears
	/// it.
	/// </summary>
	private bool _isLongPressed = false;
	private Func<Card, bool> _dispCardInfo = null;

	public void init(Predicate<SaleCard> onClick, Func<Card, bool> dispCardInfo)
	{
		_onClick = onClick;
		_dispCardInfo = dispCardInfo;
	}

	public void onTrigger()
	{
		_isLongPressed = false;
	}

	public void onClick()
	{
		if(_isLongPressed){return ;}

		UIInteractionUtils.clickIconButtonProc(
		() =>
		{
			return _onClick(data);
		},
		null,
		null,
		SoundDef.SE_COMMON.SELECT02,
		SoundDef.SE_COMMON.SELECT01_FAILED,
		SoundDef.SE_COMMON.SELECT01_FAILED);
	}

	public void onLongPress()
	{
		if(_dispCardInfo != null)
		{
			UIInteractionUtils.clickIconButtonProc(
			() =>
			{
				return _dispCardInfo(data.card);
			},
			SoundDef.SE_COMMON.SELECT02,
			SoundDef.SE_COMMON.SELECT01_FAILED);
			// Set whatever the info callback returned, so the following onClick is skipped.
			_isLongPressed = true;
		}
	}

	private void Awake()
	{
		Sys.assert(_cardObjParent != null, "cardObjParent is null.");
        Sys.assert(_cardObjPrefab != null, "cardObjPrefab is null.");

		// The card visual is created once, in Awake, under the given parent; passing false keeps
		// its local transform. Every later updateView reuses the same instance.
		var obj = Instantiate(_cardObjPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_cardObjParent, false);
		_cardObj = obj.GetComponent<CardObject>();
		Sys.assert(_cardObj != null, "cardObj is null.");
	}

	protected override void Start()
	{
		base.Start();

		Sys.assert(_button != null, "button is null.");
		Sys.assert(_price != null, "price is null.");
		Sys.assert(_deckSet != null, "deckSet is null.");
	}

	private void Update()
	{
		changeSelectColor();
	}

	protected override void updateView()
	{
		var card = data.card;

		_price.text = card.m.price.ToString();

		_cardObj.updateCardInfo(card);

		_deckSet.SetActive(data.isDeckSet);
	}

	/// <summary>
	/// Runs every frame because isSale can be changed outside updateView. The button's selected
	/// state sets its color, and that defaultColor is then copied onto the card visual.
	/// </summary>
	private void changeSelectColor()
	{
		var isSelect = data.isSale;
		_button.selected = isSelect;
		_cardObj.setCardColor(_button.defaultColor);
	}
}
