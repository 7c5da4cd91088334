using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リロードウィンドウ.
/// The cockpit window that lists the cards still reloading: it frames in and out with the cockpit,
/// opens and closes on a tap, and shows the cards of the kind and place chosen in the category
/// dialog, marked unusable where the cockpit's check says so.
/// </summary>
public class CockpitReloadWindowController : AbstractPrefab
{
	/// <summary>Card kinds of the category dialog's first row.</summary>
	public enum TYPE
	{
		MOVE,
		SOLO,
		COOP,
		SKILL,
		ASSIST,
		ALL,
	}

	/// <summary>Card places of the category dialog's second row.</summary>
	public enum POS_TYPE
	{
		DECK,
		PRIZE,
		CLASS,
		ASSIST,
		PARTY,
		EXRANKER,
		ALL,
	}

	private static readonly Dictionary<TYPE, MasterCard.TYPE[]> CARD_TYPES = new Dictionary<TYPE, MasterCard.TYPE[]>()
	{
		{ TYPE.MOVE,	new MasterCard.TYPE[] { MasterCard.TYPE.MOVE } },
		{ TYPE.SOLO,	new MasterCard.TYPE[] { MasterCard.TYPE.SOLO } },
		{ TYPE.COOP,	new MasterCard.TYPE[] { MasterCard.TYPE.COOP } },
		{ TYPE.SKILL,	new MasterCard.TYPE[] { MasterCard.TYPE.BATTLE } },
		{ TYPE.ASSIST,	new MasterCard.TYPE[] { MasterCard.TYPE.FORMATION } },
		{ TYPE.ALL,		new MasterCard.TYPE[] { MasterCard.TYPE.MOVE, MasterCard.TYPE.SOLO, MasterCard.TYPE.COOP, MasterCard.TYPE.BATTLE, MasterCard.TYPE.FORMATION } },
	};

	/// <summary>The places of the possessed cards; the formation places hold no possessed cards.</summary>
	private static readonly Dictionary<POS_TYPE, PossessionCard.TYPE[]> POS_TYPES = new Dictionary<POS_TYPE, PossessionCard.TYPE[]>()
	{
		{ POS_TYPE.DECK,		new PossessionCard.TYPE[] { PossessionCard.TYPE.DECK } },
		{ POS_TYPE.PRIZE,		new PossessionCard.TYPE[] { PossessionCard.TYPE.PRIZE } },
		{ POS_TYPE.CLASS,		new PossessionCard.TYPE[] { PossessionCard.TYPE.CLASS } },
		{ POS_TYPE.ASSIST,		new PossessionCard.TYPE[0] },
		{ POS_TYPE.PARTY,		new PossessionCard.TYPE[0] },
		{ POS_TYPE.EXRANKER,	new PossessionCard.TYPE[0] },
		{ POS_TYPE.ALL,			new PossessionCard.TYPE[] { PossessionCard.TYPE.DECK, PossessionCard.TYPE.CLASS, PossessionCard.TYPE.PRIZE } },
	};

	[SerializeField] private TweenersPlayer _frameInOutTp = null;
	[SerializeField] private TweenersPlayer _openCloseTp = null;
	[SerializeField] private SavingObjectScrollView _scrollView = null;
	[SerializeField] private CockpitReloadCard _cellPrefab = null;
	[SerializeField] private CardObject _cardObjPrefab = null;
	[SerializeField] private int _dispCellCount = 6;
	[SerializeField] private float _cellOffset = 100.0f;

	private bool _opened = false;
	private bool _isBattle = false;
	private Func<Card, List<string>, bool> _isUsable = null;
	private TYPE _type = TYPE.ALL;
	private POS_TYPE _posType = POS_TYPE.ALL;
	private bool _isInitScrollView = false;
	private List<CockpitReloadCard> _cells = new List<CockpitReloadCard>();
	private TaskQueue _taskQ = new TaskQueue();

	public bool opened { get { return _opened; } }
	/// <summary>In the battle the window starts on the battle's skill cards.</summary>
	public bool isBattle { set { _isBattle = value; _type = value ? TYPE.SKILL : TYPE.ALL; } }
	/// <summary>Tells whether a card can be used now; the reasons it cannot go to the list.</summary>
	public Func<Card, List<string>, bool> isUsable { set { _isUsable = value; } }

	private void Update()
	{
		_taskQ.execute();
	}

	public void frameIn()
	{
		_frameInOutTp.playStartTweenerList();
	}

	public void frameOut()
	{
		if( _opened )
		{
			switchOpen();
		}
		_frameInOutTp.playEndTweenerList();
	}

	/// <summary>True while the window is still moving (framing or opening).</summary>
	public bool isStartFramin()
	{
		return !_frameInOutTp.isStartTweenerListEnded() || !_frameInOutTp.isEndTweenerListEnded()
			|| !_openCloseTp.isStartTweenerListEnded() || !_openCloseTp.isEndTweenerListEnded();
	}

	public void switchOpen()
	{
		_opened = !_opened;
		if( _opened )
		{
			updateList();
			_openCloseTp.playStartTweenerList();
		}
		else
		{
			_openCloseTp.playEndTweenerList();
		}
	}

	public void setObjsCollider( bool isEnabled )
	{
		_cells.ForEach( ( cell ) => { cell.setboxColliderEnable( isEnabled ); } );
	}

	/// <summary>Opens the category dialog; the choice changes the list.</summary>
	public void onClickCategory()
	{
		if( !_taskQ.isEmpty )
		{
			return;
		}
		ReloadCategorySelectDialogParam param = new ReloadCategorySelectDialogParam(
			( int index ) => { _type = (TYPE)index; },
			( int index ) => { _posType = (POS_TYPE)index; },
			null, (int)_type, (int)_posType, 0 );
		param.onEnd = updateList;
		_taskQ.add( new GameMainWaitDialogTask( param ) );
	}

	private void updateList()
	{
		if( _scrollView == null || _cellPrefab == null )
		{
			return;
		}
		if( !_isInitScrollView )
		{
			_scrollView.init<CockpitReloadCard.ReloadCardData, CockpitReloadCard>( _cellPrefab.gameObject, (uint)_dispCellCount, 1, UIScrollView.Movement.Horizontal,
				( cell, i ) => {
					CardObject cardObj = ( Instantiate( _cardObjPrefab.gameObject ) as GameObject ).GetComponent<CardObject>();
					cell.init( ( c ) => { return false; }, cardObj );
					_cells.Add( cell );
				} );
			_isInitScrollView = true;
		}
		_scrollView.clear();
		PlayerCharacter chara = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		Vector2 offset = new Vector2( _cellOffset, 0.0f );
		foreach( PossessionCard.TYPE posType in POS_TYPES[ _posType ] )
		{
			foreach( MasterCard.TYPE cardType in CARD_TYPES[ _type ] )
			{
				List<PossessionCard> cards = chara.getReloadingCards( cardType, posType );
				if( cards == null )
				{
					continue;
				}
				foreach( PossessionCard card in cards )
				{
					List<string> reasons = new List<string>();
					bool usable = _isUsable == null || _isUsable( card.data, reasons );
					_scrollView.addData( new CockpitReloadCard.ReloadCardData( card.dispReloadWait, card, null, null, usable, reasons ), offset );
				}
			}
		}
		_scrollView.resetPosition();
		_scrollView.reposition();
	}
}
