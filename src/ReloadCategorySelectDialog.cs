/*
 * A dialog with three rows of tag buttons (type, position type and set type) that reports each
 * pick through callbacks in its param. Type and position type limit each other. Each table maps a
 * selected value to the indices of buttons to disable in the other row, plus a fallback index. If
 * the other row's current choice becomes disabled, that row is moved to the fallback and the move
 * is reported. Set type buttons call the caller's callback directly with no coupling. initDialog
 * seeds the current values, wires the buttons, then runs both selections once so the disabled
 * states match the starting indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReloadCategorySelectDialog : AbstractDialog<ReloadCategorySelectDialogParam>
{
    [SerializeField]
    private CommonTagButton[] _typeButtons;

    [SerializeField]
    private CommonTagButton[] _setTypeButtons;

    [SerializeField]
    private CommonTagButton[] _posTypeButtons;

    [SerializeField]
    private UITabButtonController _categoryTabController;

    [SerializeField]
    private UITabButtonController _posTabController;

    [SerializeField]
    private UITabButtonController _setTabController;

    /// <summary>
    /// Holds the other row's button indices to disable and the index to fall back to when the
    /// current choice there is disabled.
    /// </summary>
    private class CategoryData
    {
        private int[] _invalidButtonList;

        public int[] invalidButtonList
        {
            get { return _invalidButtonList; }
        }

        private int _mainButtonIndex;

        public int mainButtonIndex
        {
            get { return _mainButtonIndex; }
        }

        public CategoryData(int[] invalidButtonList, int mainButtonIndex)
        {
            _invalidButtonList = invalidButtonList;
            _mainButtonIndex = mainButtonIndex;
        }
    }

    /// <summary>
    /// Maps a type to the position-type buttons it disables. For example, COOP disables position
    /// buttons 3, 4 and 5, with a fallback of 6.
    /// </summary>
    private static readonly Hashtable ENENABLE_BUTTON_TYPE = new Hashtable
    {
        {
            CockpitReloadWindowController.TYPE.MOVE,
            new CategoryData(new int[] { 2, 3, 4, 5 }, 6)
        },
        {
            CockpitReloadWindowController.TYPE.SOLO,
            new CategoryData(new int[] { 2, 3, 4, 5 }, 6)
        },
        {
            CockpitReloadWindowController.TYPE.COOP,
            new CategoryData(new int[] { 3, 4, 5 }, 6)
        },
        {
            CockpitReloadWindowController.TYPE.SKILL,
            new CategoryData(new int[] { 2, 3, 4, 5 }, 6)
        },
        {
            CockpitReloadWindowController.TYPE.ASSIST,
            new CategoryData(new int[] { 0, 1, 2 }, 6)
        },
        {
            CockpitReloadWindowController.TYPE.ALL,
            new CategoryData(new int[] { }, 6)
        },
    };

    /// <summary>
    /// Tracks the shown selections so each row can check the other without asking the tab
    /// controllers.
    /// </summary>
    private int _curType;

    private int _curPosType;

    /// <summary>
    /// Maps a position type to the type buttons it disables. For example, CLASS disables type
    /// buttons 0, 1, 3 and 4, with a fallback of 2.
    /// </summary>
    private static readonly Hashtable ENENABLE_BUTTON_POS_TYPE = new Hashtable
    {
        {
            CockpitReloadWindowController.POS_TYPE.DECK,
            new CategoryData(new int[] { 4 }, 5)
        },
        {
            CockpitReloadWindowController.POS_TYPE.PRIZE,
            new CategoryData(new int[] { 4 }, 5)
        },
        {
            CockpitReloadWindowController.POS_TYPE.CLASS,
            new CategoryData(new int[] { 0, 1, 3, 4 }, 2)
        },
        {
            CockpitReloadWindowController.POS_TYPE.ASSIST,
            new CategoryData(new int[] { 0, 1, 2, 3 }, 4)
        },
        {
            CockpitReloadWindowController.POS_TYPE.PARTY,
            new CategoryData(new int[] { 0, 1, 2, 3 }, 4)
        },
        {
            CockpitReloadWindowController.POS_TYPE.EXRANKER,
            new CategoryData(new int[] { 0, 1, 2, 3 }, 4)
        },
        {
            CockpitReloadWindowController.POS_TYPE.ALL,
            new CategoryData(new int[] {}, 5)
        },
    };

    protected override IEnumerator initDialog()
    {
        Sys.assert(_typeButtons != null, "typeButtons is null.");
        Sys.assert(_setTypeButtons != null, "setTypeButtons is null.");
        Sys.assert(_posTypeButtons != null, "poTypeButtons is null.");
        Sys.assert(_categoryTabController != null, "categoryTabController is null.");
        Sys.assert(_posTabController != null, "posTabController is null.");
        Sys.assert(_setTabController != null, "setTabController is null.");

        // The current values are set before the select calls below, because those calls compare
        // against them.
        _curType = param.typeIndex;
        _curPosType = param.posTypeIndex;
        setTagButtons(_typeButtons, _categoryTabController, param.typeIndex, selectType);
        setTagButtons(_posTypeButtons, _posTabController, param.posTypeIndex, selectPosType);
        setTagButtons(_setTypeButtons, _setTabController, param.setTypeIndex, param.onSelectSetType);
        // selectType may move _curPosType to a fallback, so selectPosType then runs with the
        // corrected value.
        selectType(_curType);
        selectPosType(_curPosType);
        yield break;
    }

    private void setTagButtons(CommonTagButton[] tagButtons, UITabButtonController tabButtonController, int index, System.Action<int> callBack)
    {
        // Each button's tag equals its array position, which is the index the tables and callbacks
        // use. The array order must therefore match the enum order.
        int buttonIndex = 0;
        foreach (CommonTagButton button in tagButtons)
        {
            button.buttonTag = buttonIndex;
            button.onClickCallback = callBack;
            if (buttonIndex == index)
            {
                // Only the button at the starting index is drawn as selected; an out-of-range
                // index selects none.
                tabButtonController.forceDisp(buttonIndex);
            }
            buttonIndex++;
        }
    }

    private void selectType(int index)
    {
        param.onSelectType(index);
        // The int index is cast to the enum to find the table entry, so it must be a key present
        // in the table.
        CategoryData categoryData = ENENABLE_BUTTON_TYPE[(CockpitReloadWindowController.TYPE)index] as CategoryData;
        int[] invalidButtonList = categoryData.invalidButtonList;
        foreach (CommonTagButton button in _posTypeButtons)
        {
            button.button.enabled = Array.IndexOf(invalidButtonList, button.buttonTag) == -1;
        }
        // Example: picking COOP while position 4 is current finds 4 in {3, 4, 5}, so position
        // switches to 6 and is reported.
        if (Array.IndexOf(invalidButtonList, _curPosType) >= 0)
        {
            param.onSelectPosType(categoryData.mainButtonIndex);
            _posTabController.forceDisp(categoryData.mainButtonIndex);
            _curPosType = categoryData.mainButtonIndex;
        }
        else if (_curPosType == ENENABLE_BUTTON_POS_TYPE.Count - 1)
        {
            param.onSelectPosType(ENENABLE_BUTTON_POS_TYPE.Count - 1);
            _posTabController.forceDisp(ENENABLE_BUTTON_POS_TYPE.Count - 1);
            _curPosType = ENENABLE_BUTTON_POS_TYPE.Count - 1;
        }

        _curType = index;
    }

    private void selectPosType(int index)
    {
        param.onSelectPosType(index);
        // Mirror of selectType: this row's table disables type buttons and may move the type to
        // its fallback.
        CategoryData categoryData = ENENABLE_BUTTON_POS_TYPE[(CockpitReloadWindowController.POS_TYPE)index] as CategoryData;
        int[] invalidButtonList = categoryData.invalidButtonList;
        foreach (CommonTagButton button in _typeButtons)
        {
            button.button.enabled = Array.IndexOf(invalidButtonList, button.buttonTag) == -1;
        }
        if (Array.IndexOf(invalidButtonList, _curType) >= 0)
        {
            param.onSelectType(categoryData.mainButtonIndex);
            _categoryTabController.forceDisp(categoryData.mainButtonIndex);
            _curType = categoryData.mainButtonIndex;
        }
        else if (_curType == ENENABLE_BUTTON_TYPE.Count - 1)
        {
            param.onSelectType(ENENABLE_BUTTON_TYPE.Count - 1);
            _categoryTabController.forceDisp(ENENABLE_BUTTON_TYPE.Count - 1);
            _curType = ENENABLE_BUTTON_TYPE.Count - 1;
        }

        _curPosType = index;
    }
}
