using System.Collections.Generic;

/// <summary>
/// Shows one dungeon tip, picked at random from the tip messages, after the given delay (seconds);
/// the player turns its pages while the dungeon loads.
/// </summary>
public class GameMainDungeonTipsDispTask : TaskQueue
{
	private float _delay = 0f;

	public GameMainDungeonTipsDispTask( float delay )
	{
		_delay = delay;
	}

	public override void init()
	{
		base.init();
		if( _delay > 0f )
		{
			add( new WaitTimeTask( _delay ) );
		}

		Dictionary<uint, List<MasterDungeonTipsMessage>> tips = SingletonBase<DataManager>.getInstance().masterMessage.getDungeonTipsMessages();
		if( tips == null || tips.Count <= 0 )
		{
			return;
		}
		List<uint> ids = new List<uint>( tips.Keys );
		List<MasterDungeonTipsMessage> messages = tips[ ids[ UnityEngine.Random.Range( 0, ids.Count ) ] ];

		MessageWindowParam param = new MessageWindowParam();
		param.messageParamQueue = MessageUtils.getDungeonTipsMessageQueue( messages );
		param.turnEnabled = true;
		add( new GameMainWaitDialogTask( param, null, false ) );
	}
}
