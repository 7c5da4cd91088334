/// <summary>
/// Pairs the params for the two lists of CommonDialogDoubleOrderSelect. Both are set only through
/// the constructor and are read-only afterwards.
/// </summary>
public class CommonDialogDoubleOrderSelectParam : AbstractDialogParam
{
    private CommonDialogOrderSelectParam _firstParam;
    private CommonDialogOrderSelectParam _secondParam;

    public CommonDialogOrderSelectParam firstParam
    {
        get
        {
            return _firstParam;
        }
    }

    public CommonDialogOrderSelectParam secondParam
    {
        get
        {
            return _secondParam;
        }
    }

    public CommonDialogDoubleOrderSelectParam(CommonDialogOrderSelectParam firstParam, CommonDialogOrderSelectParam secondParam)
    {
        _firstParam = firstParam;
        _secondParam = secondParam;
    }
}
