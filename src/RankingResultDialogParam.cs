/// <summary>
/// Holds the player whose characters the dialog cycles through, and the character shown first.
/// </summary>
public class RankingResultDialogParam : AbstractDialogParam
{
	private Player _player;

	private PlayerCharacter _character;

	public Player player => _player;

	public PlayerCharacter character => _character;

	public RankingResultDialogParam(Player player, PlayerCharacter character)
	{
		_player = player;
		_character = character;
	}
}
