/*
 * Holds the name and description text for CommonDialogMiniMessage. Both fields are fixed by the
 * constructor.
 */
using UnityEngine;

public class CommonDialogMiniMessageParam : AbstractDialogParam
{
    private string _name = string.Empty;
    private string _desc = string.Empty;

    public string name
    {
        get
        {
            return _name;
        }
    }

    public string desc
    {
        get
        {
            return _desc;
        }
    }

    public CommonDialogMiniMessageParam(string name, string desc)
    {
        _name = name;
        _desc = desc;
    }
}
