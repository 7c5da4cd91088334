/// <summary>
/// Carries the player character whose HP and luck the rest dialog compares; it can be replaced
/// after construction.
/// </summary>
public class RestDialogParam : CommonDialogDoubleButtonParam
{
    public RestDialogParam(PlayerCharacter playerChara)
    {
        _playerChara = playerChara;
    }

    private PlayerCharacter _playerChara;

    public PlayerCharacter playerChara
    {
        set { _playerChara = value; }
        get { return _playerChara; }
    }
}
