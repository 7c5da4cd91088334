/// <summary>
/// Carries the rival and the ranking id the rival detail dialog compares by; the id also selects
/// the class, and both are settable.
/// </summary>
public class RivalDetailDialogParam : AbstractDialogParam
{
    public RivalDetailDialogParam(AbstractCharacter rival, uint rankingId)
    {
        _rival = rival;
        _rankingId = rankingId;
    }

    private AbstractCharacter _rival;

    public AbstractCharacter rival
    {
        set { _rival = value; }
        get { return _rival; }
    }

    private uint _rankingId;

    public uint rankingId
    {
        set { _rankingId = value; }
        get { return _rankingId; }
    }
}
