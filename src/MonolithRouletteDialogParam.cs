/*
 * Inputs for MonolithRoulette: the events on the wheel, which one it lands on, the start and
 * cancel callbacks, the API request it sends, and turn counts for each event.
 */
using System.Collections;

public class MonolithRouletteDialogParam : AbstractDialogParam
{
	private MasterDungeonRandomEvent[] _eventList;

	/// <summary>
	/// Index into eventList of the outcome; the wheel's stop angle is picked inside this event's
	/// slice.
	/// </summary>
	private int _decideEventIndex;

	private System.Action _onClickStartCB;
	private System.Action _onClickCancelCB;

	private NetworkApiDungeonEventRandom _api;

	/// <summary>
	/// Turn counts keyed by int index into eventList; the values are read with uint.Parse.
	/// </summary>
	private Hashtable _eventsParams;

	public MonolithRouletteDialogParam(){}

	public MasterDungeonRandomEvent[] eventList
	{
		get
		{
			return _eventList;
		}

		set
		{
			_eventList = value;
		}
	}  // eventList ..

	public int decideEventIndex
	{
		get
		{
			return _decideEventIndex;
		}

		set
		{
			_decideEventIndex = value;
		}
	}  // decideEventIndex ..

	public System.Action onClickStartCB
	{
		get
		{
			return _onClickStartCB;
		}

		set
		{
			_onClickStartCB = value;
		}
	}  // onClickStartCB ..

	public System.Action onClickCancelCB
	{
		get
		{
			return _onClickCancelCB;
		}

		set
		{
			_onClickCancelCB = value;
		}
	}  // onClickCancelCB ..

	public NetworkApiDungeonEventRandom api
	{
		get
		{
			return _api;
		}

		set
		{
			_api = value;
		}
	}

	public Hashtable eventsParams
	{
		get
		{
			return _eventsParams;
		}

		set
		{
			_eventsParams = value;
		}
	}
}
