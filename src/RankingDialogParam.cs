/*
 * Holds the player and ranking season that RankingDialog reads through its param; both are set
 * only by the constructor.
 */
using UnityEngine;

public class RankingDialogParam : AbstractDialogParam
{
	private Player _player;
	private RankingSeason _season;

	public RankingDialogParam(Player player, RankingSeason season)
	{
		_player = player; _season = season;
	}

	public Player player { get { return _player; } }
	public RankingSeason season { get { return _season; } }
}
