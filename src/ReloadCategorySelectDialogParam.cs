/*
 * Carries the three callbacks and three starting indices that the category select dialog needs.
 * The constructor fixes all the values, and the properties expose them read-only. The dialog uses
 * each callback to report a button index for its row, and each starting index to choose the
 * initial tab.
 */
using System;

public class ReloadCategorySelectDialogParam : AbstractDialogParam
{
    /// <summary>
    /// The callbacks receive the button index picked in their row, including fallback indices the
    /// dialog chooses itself.
    /// </summary>
    public ReloadCategorySelectDialogParam(
        Action<int> onSelectType,
        Action<int> onSelectPosType,
        Action<int> onSelectSetType,
        int typeIndex,
        int posTypeIndex,
        int setTypeIndex
    ) {
        _onSelectType = onSelectType;
        _onSelectPosType = onSelectPosType;
        _onSelectSetType = onSelectSetType;
        _typeIndex = typeIndex;
        _posTypeIndex = posTypeIndex;
        _setTypeIndex = setTypeIndex;
    }

    private Action<int> _onSelectType;

    public Action<int> onSelectType
    {
        get { return _onSelectType; }
    }

    private Action<int> _onSelectPosType;

    public Action<int> onSelectPosType
    {
        get { return _onSelectPosType; }
    }

    private Action<int> _onSelectSetType;

    public Action<int> onSelectSetType
    {
        get { return _onSelectSetType; }
    }

    private int _typeIndex;

    /// <summary>
    /// Also used as a key into the dialog's type table, so it must match one of its entries.
    /// </summary>
    public int typeIndex
    {
        get { return _typeIndex; }
    }

    private int _posTypeIndex;

    /// <summary>
    /// Also used as a key into the dialog's position table, so it must match one of its entries.
    /// </summary>
    public int posTypeIndex
    {
        get { return _posTypeIndex; }
    }

    private int _setTypeIndex;

    public int setTypeIndex
    {
        get { return _setTypeIndex; }
    }
}
