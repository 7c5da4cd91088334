using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

//****************************************************************************
// AbstractScrollObject
//****************************************************************************
public abstract class AbstractScrollObject<T> : UnityEngine.MonoBehaviour where T : class
{
    [SerializeField]
    protected UIDragScrollView _dragScrollView;     // 各Itemはドラッグスクロールビューを持つ
    private T _data;

    //----------------------------------------------------
    // property
    //----------------------------------------------------
    public T data { get { return _data; } }

    /// <summary>
    /// Hooks the item's drag view to the parent scroll view before reparenting. The layer falls
    /// back to the default here and has to be set again afterwards.
    /// </summary>
    public void setParent(UIScrollView parent)
    {
        Sys.assert(parent != null, "arg error.");
        _dragScrollView.scrollView = parent;

        transform.SetParentKeepingLocalWithoutLayer(parent.transform); //layerがデフォルトになるので、後で再度セットされる.
    }

    /// <summary>
    /// The data is stored even when checkUpdateData rejects it, so the data property can hold a
    /// value that the view does not show yet. Null clears the view through resetView instead.
    /// </summary>
    public void setData(T data)
    {
        _data = data;

        if (data != null)
        {
            if (!checkUpdateData(data))
            {
                return;
            }

            updateView();
        }
        else
        {
            resetView();
        }
    }

    public void setDragEnable(bool enable)
    {
        _dragScrollView.enabled = enable;
    }

    //============================================================
    // virtual
    //============================================================
    protected virtual void Start()
    {
        Sys.assert(_dragScrollView != null, "dragScrollview is null.");
    }

    protected virtual void resetView() { }
    /// <summary>
    /// Returning false skips updateView for that data.
    /// </summary>
    protected virtual bool checkUpdateData(T Data) { return true; }
    protected abstract void updateView();
}
