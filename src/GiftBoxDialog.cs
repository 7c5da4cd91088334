using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 贈り物ボックス.
/// Lists the player's gifts. A tap on a gift receives it (gift/receive); a gift of classes opens
/// the avatar choice first. "Receive all" takes every gift that needs no choice, and "delete"
/// throws the received ones away (gift/delete). What was received is shown in the received list.
/// </summary>
public class GiftBoxDialog : AbstractDialog<GiftBoxDialogParam>
{
	/// <summary>
	/// What the dialog shows; entering a state calls the param's entry callbacks for it.
	/// </summary>
	public enum DISP_STATE
	{
		LIST,			// 一覧.
		RECEIVED,		// 受け取った物.
		AVATAR_LIST,	// アバター選択.
	}

	/// <summary>
	/// Filter of the list by received state.
	/// </summary>
	public enum GIFT_STATUS
	{
		NOT_RECEIVED,
		RECEIVED,
	}

	/// <summary>
	/// A class received from a gift, for the character it went to.
	/// </summary>
	public class ReceivedAvatarParam
	{
		private MasterClass _mc;
		private AbstractCharacter _character;

		public ReceivedAvatarParam( MasterClass mc, AbstractCharacter character )
		{
			_mc = mc;
			_character = character;
		}

		public MasterClass mc { get { return _mc; } }
		public AbstractCharacter character { get { return _character; } }
	}

	[SerializeField] private SavingObjectScrollView _scrollView = null;
	[SerializeField] private GiftBoxCell _cellPrefab = null;
	[SerializeField] private int _dispCellCount = 4;
	[SerializeField] private float _cellOffset = 100.0f;
	[SerializeField] private GameObject _receivedWindow = null;
	[SerializeField] private Transform _receivedParent = null;
	[SerializeField] private ReceivedGiftCell _receivedCellPrefab = null;

	private TaskQueue _taskQ = new TaskQueue();
	private DISP_STATE _dispState = DISP_STATE.LIST;
	private EnumBit32<GIFT_STATUS> _statusFilter = new EnumBit32<GIFT_STATUS>( EnumExtension.Values<GIFT_STATUS>() );
	private List<ReceivedGiftCell> _receivedCells = new List<ReceivedGiftCell>();

	public DISP_STATE dispState { get { return _dispState; } }

	protected override IEnumerator initDialog()
	{
		Sys.assert( _scrollView != null, "scrollView is null." );
		Sys.assert( _cellPrefab != null, "cellPrefab is null." );

		_scrollView.init<Gift, GiftBoxCell>( _cellPrefab.gameObject, (uint)_dispCellCount, 1, UIScrollView.Movement.Vertical,
			( cell, i ) => {
				cell.init( onClickGift );
			} );
		updateList();
		setDispState( DISP_STATE.LIST );
		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	/// <summary>
	/// A gift was tapped: it is received, or for a gift of classes the class is chosen first.
	/// </summary>
	public void onClickGift( Gift gift )
	{
		if( !_taskQ.isEmpty || gift == null || gift.received )
		{
			return;
		}
		gift.read();
		if( gift.type == Gift.TYPE.PRIVILEGE )
		{
			openAvatarList( gift );
			return;
		}
		receive( new List<Gift>() { gift } );
	}

	/// <summary>Receives every gift that needs no choice.</summary>
	public void onClickReceiveAll()
	{
		if( !_taskQ.isEmpty )
		{
			return;
		}
		List<Gift> gifts = param.gifts.FindAll( ( gift ) => { return !gift.received && gift.type != Gift.TYPE.PRIVILEGE; } );
		if( gifts.Count <= 0 )
		{
			return;
		}
		receive( gifts );
	}

	/// <summary>Throws the received gifts away.</summary>
	public void onClickDelete()
	{
		if( !_taskQ.isEmpty )
		{
			return;
		}
		List<Gift> gifts = param.gifts.FindAll( ( gift ) => { return gift.received; } );
		if( gifts.Count <= 0 )
		{
			return;
		}
		NetworkApiGiftDelete api = new NetworkApiGiftDelete();
		api.gifts = gifts;
		api.successConnectCallback = ( request, response ) => {
			SingletonBase<DataManager>.getInstance().player.getMine().removeGifts( gifts.ToArray() );
			param.gifts.RemoveAll( ( gift ) => { return gifts.Contains( gift ); } );
			updateList();
		};
		_taskQ.add( new NetworkApiTask( api ) );
		_taskQ.add( new LocalSaveTask() );
	}

	/// <summary>Shows only the gifts not yet received, or all of them again.</summary>
	public void onClickStatus()
	{
		if( !_taskQ.isEmpty )
		{
			return;
		}
		if( _statusFilter.isUp( GIFT_STATUS.RECEIVED ) )
		{
			_statusFilter = new EnumBit32<GIFT_STATUS>( new GIFT_STATUS[] { GIFT_STATUS.NOT_RECEIVED } );
		}
		else
		{
			_statusFilter = new EnumBit32<GIFT_STATUS>( EnumExtension.Values<GIFT_STATUS>() );
		}
		updateList();
	}

	/// <summary>Closes the received list and goes back to the gifts.</summary>
	public void onClickReceivedClose()
	{
		if( !_taskQ.isEmpty )
		{
			return;
		}
		setDispState( DISP_STATE.LIST );
	}

	private void receive( List<Gift> gifts )
	{
		NetworkApiGiftReceive api = new NetworkApiGiftReceive();
		api.gifts = gifts;
		api.successConnectCallback = ( request, response ) => {
			List<ReceivedGiftCell.AbstractReceivedGiftData> datas = new List<ReceivedGiftCell.AbstractReceivedGiftData>();
			gifts.ForEach( ( gift ) => {
				gift.paid();
				IFoundTreasureContent content = getReceivedContent( gift );
				if( content != null )
				{
					datas.Add( new ReceivedGiftCell.ItemData( content ) );
				}
			} );
			showReceived( datas );
		};
		_taskQ.add( new NetworkApiTask( api ) );
		_taskQ.add( new LocalSaveTask() );
	}

	private void openAvatarList( Gift gift )
	{
		SelectGetAvatarDialogParam avatarParam = new SelectGetAvatarDialogParam();
		avatarParam.gift = gift;
		avatarParam.getClass = ( ReceivedAvatarParam received ) => {
			showReceived( new List<ReceivedGiftCell.AbstractReceivedGiftData>() { new ReceivedGiftCell.ClassData( received ) } );
		};
		avatarParam.addTasks = ( tasks ) => {
			_taskQ.add( tasks );
		};
		avatarParam.onEnd = () => {
			if( _dispState == DISP_STATE.AVATAR_LIST )
			{
				setDispState( DISP_STATE.LIST );
			}
		};
		setDispState( DISP_STATE.AVATAR_LIST );
		_taskQ.add( new GameMainWaitDialogTask( avatarParam, null ) );
		_taskQ.add( new LocalSaveTask() );
	}

	private void showReceived( List<ReceivedGiftCell.AbstractReceivedGiftData> datas )
	{
		updateList();
		_receivedCells.ForEach( ( cell ) => { Destroy( cell.gameObject ); } );
		_receivedCells.Clear();
		if( datas.Count <= 0 || _receivedCellPrefab == null )
		{
			return;
		}
		datas.ForEach( ( data ) => {
			GameObject obj = Instantiate( _receivedCellPrefab.gameObject ) as GameObject;
			ReceivedGiftCell cell = obj.GetComponent<ReceivedGiftCell>();
			cell.init( _receivedParent, new FoundTreasureIcon.Callbacks() );
			cell.setData( data );
			_receivedCells.Add( cell );
		} );
		setDispState( DISP_STATE.RECEIVED );
	}

	/// <summary>
	/// What a received gift became for the player: the amount of money or stones, or the item or
	/// lost as the player now holds it. Cards are shown in the card list only.
	/// </summary>
	private static IFoundTreasureContent getReceivedContent( Gift gift )
	{
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		switch( gift.type )
		{
		case Gift.TYPE.EURO:
			return new FoundMoney( new Money( gift.count ) );
		case Gift.TYPE.STONE:
			return new FoundStone( new Stone( gift.count ) );
		case Gift.TYPE.ITEM:
			return player.getItem( gift.contentId );
		case Gift.TYPE.LOST:
			return player.getLost( gift.contentId );
		}
		return null;
	}

	private void updateList()
	{
		_scrollView.clear();
		Vector2 offset = new Vector2( 0.0f, _cellOffset );
		param.gifts.ForEach( ( gift ) => {
			GIFT_STATUS status = gift.received ? GIFT_STATUS.RECEIVED : GIFT_STATUS.NOT_RECEIVED;
			if( _statusFilter.isUp( status ) )
			{
				_scrollView.addData( gift, offset );
			}
		} );
		_scrollView.resetPosition();
		_scrollView.reposition();
	}

	private void setDispState( DISP_STATE state )
	{
		_dispState = state;
		if( _receivedWindow != null )
		{
			_receivedWindow.SetActive( state == DISP_STATE.RECEIVED );
		}
		param.callEntryCallbacks( state, ( task ) => { _taskQ.add( task ); } );
	}
}
