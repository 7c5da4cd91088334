using System.Collections.Generic;

/// <summary>
/// At the dungeon exit, shows what the character found, one confirmation dialog per result screen
/// of the flow: each screen lists the found treasures of its types under its own title, and a
/// screen with nothing to list is skipped.
/// </summary>
public class GameMainDungeonResultPrizeConfirmTask : TaskQueue
{
	private Player _player = null;
	private PlayerCharacter _character = null;
	private DungeonResultTreasureConfirmFlow _flow = null;

	public GameMainDungeonResultPrizeConfirmTask( Player player, PlayerCharacter character, DungeonResultTreasureConfirmFlow flow )
	{
		Sys.assert( character != null, "character is null." );
		_player = player;
		_character = character;
		_flow = flow;
	}

	public override void init()
	{
		base.init();
		if( _flow == null || _flow.results == null )
		{
			return;
		}

		// The contents are gathered when the task starts, after the exit request has set them.
		List<IFoundTreasureContent> founds = new List<IFoundTreasureContent>();
		_character.getTempPosCards().ForEach( ( card ) => { founds.Add( card ); } );
		founds.AddRange( _character.getTempItems().Values );
		founds.AddRange( _character.getTempLosts().Values );
		if( _character.tempMoney > 0 )
		{
			founds.Add( new FoundMoney( new Money( _character.tempMoney ) ) );
		}
		if( _character.tempStones > 0 )
		{
			founds.Add( new FoundStone( new Stone( _character.tempStones ) ) );
		}

		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		foreach( DungeonResultTreasureConfirmFlow.Disp disp in _flow.results )
		{
			List<Treasure.TYPE> types = new List<Treasure.TYPE>( disp.dispTreasureTypes ?? new Treasure.TYPE[ 0 ] );
			List<IFoundTreasureContent> list = founds.FindAll( ( found ) => { return types.Contains( found.treasureType ); } );
			if( list.Count <= 0 )
			{
				continue;
			}
			MasterLocale title = masterLocale.get( disp.resultTitleLocale );
			add( new GameMainWaitDialogTask( new PrizeConfirmationDialogParam( title != null ? title.msg : string.Empty, list ) ) );
		}
	}
}
