/*
 * Settings for one order-select list: its controller, title, flags, bits, wide-view counts and the
 * list of choices. The controller is fixed by the constructor. Everything else except the choice
 * list can be set after construction, and choices are appended with addOrder.
 */
using System.Collections.Generic;
public class CommonDialogOrderSelectParam
{
    private bool _isExecOnClose;

    private bool _isCloseSelected;

    private string _title;

    private IOrderChoicesController _controller;

    private List<IOrderChoices> _orderChoices;

    private uint _bits;

    private uint _wideViewObjCount;

    private uint _wideObjHorizonalCount;

    public CommonDialogOrderSelectParam(IOrderChoicesController orderChoicesContriller)
    {
        _controller = orderChoicesContriller;
        // The list starts empty, so a param with no addOrder calls produces a list with no
        // choices.
        _orderChoices = new List<IOrderChoices>();
    }

    public bool isExecOnClose
    {
        get
        {
            return _isExecOnClose;
        }
        set
        {
            _isExecOnClose = value;
        }
    }

    public bool isCloseSelected
    {
        get
        {
            return _isCloseSelected;
        }
        set
        {
            _isCloseSelected = value;
        }
    }

    public string title
    {
        get
        {
            return _title;
        }
        set
        {
            _title = value;
        }
    }

    public uint bits
    {
        get
        {
            return _bits;
        }
        set
        {
            _bits = value;
        }
    }

    public IOrderChoicesController controller
    {
        get
        {
            return _controller;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes callers make are seen by the dialog.
    /// </summary>
    public List<IOrderChoices> orderChoices
    {
        get
        {
            return _orderChoices;
        }
    }

    public uint wideViewObjCount
    {
        get
        {
            return _wideViewObjCount;
        }
        set
        {
            _wideViewObjCount = value;
        }
    }

    public uint wideObjHorizonalCount
    {
        get
        {
            return _wideObjHorizonalCount;
        }
        set
        {
            _wideObjHorizonalCount = value;
        }
    }

    public void addOrder(IOrderChoices order)
    {
        // Choices keep the order in which they are added, and duplicates are not filtered.
        _orderChoices.Add(order);
    }
}
