using System;
using System.Collections.Generic;

/// <summary>
/// The gift box dialog's parameters: the gifts to list, and callbacks that may add tasks to the
/// dialog when it enters one of its display states.
/// </summary>
public class GiftBoxDialogParam : AbstractDialogParam
{
	/// <summary>
	/// Adds a task to the dialog's queue; the dialog runs it before it takes the next tap.
	/// </summary>
	public delegate void AddTask( ITask task );

	private List<Gift> _gifts = null;
	private Dictionary<GiftBoxDialog.DISP_STATE, List<Action<AddTask>>> _entryCallbacks = new Dictionary<GiftBoxDialog.DISP_STATE, List<Action<AddTask>>>();

	public GiftBoxDialogParam( List<Gift> gifts )
	{
		Sys.assert( gifts != null, "gifts is null." );
		_gifts = gifts;
	}

	public List<Gift> gifts { get { return _gifts; } }

	public void addEntryCallback( GiftBoxDialog.DISP_STATE state, Action<AddTask> callback )
	{
		if( !_entryCallbacks.ContainsKey( state ) )
		{
			_entryCallbacks.Add( state, new List<Action<AddTask>>() );
		}
		_entryCallbacks[ state ].Add( callback );
	}

	/// <summary>
	/// Calls the callbacks registered for the state, in the order they were added.
	/// </summary>
	public void callEntryCallbacks( GiftBoxDialog.DISP_STATE state, AddTask addTask )
	{
		List<Action<AddTask>> callbacks;
		if( !_entryCallbacks.TryGetValue( state, out callbacks ) )
		{
			return;
		}
		callbacks.ForEach( ( callback ) => { callback( addTask ); } );
	}
}
