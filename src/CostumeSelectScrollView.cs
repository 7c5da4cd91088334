/*
 * Horizontal scroll list of costume cells with single selection, reporting the chosen costume as a
 * MasterClass. init stores the callback and runs commonInitProcess, which builds the scroll view
 * from the cell prefab and registers each cell with a single-item selection controller; it must
 * run before dataSet or choiceData, which use that controller. dataSet wraps each item in a
 * CostumeChoices, adds it at a square cell size, then selects either the given item or the first.
 * On selection, selectedProcess looks up the MasterClass and passes it to the callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class CostumeSelectScrollView : MonoBehaviour
{
    //-------------------------------------------------------------

    [SerializeField]
    protected SavingObjectScrollView _scrollView;

    [SerializeField]
    private GameObject _costumeSelectCellPrefab;

    protected System.Action<MasterClass> _selectCostume;

    protected SingleItemSelectChoicesController<CostumeSelectScrollCell.Data> _costumeController;

    //セル1つの大きさ
    [SerializeField]
    private int _cellAlignment = 130;

    //列に並べられるセルの数
    [SerializeField]
    private int _cellCount = 6;

    //-------------------------------------------------------------

    //avater data
    public class CostumeChoices :
        IOrderChoices,
    IItemChoicesOrder<CostumeSelectScrollCell.Data>
    {
        private CostumeSelectScrollCell.Data _item;
        private string _label = string.Empty;

        public CostumeChoices(CostumeSelectScrollCell.Data item)
        {
            _item = item;
        }

        /// <summary>
        /// Always empty, since the field is never assigned after it is initialised.
        /// </summary>
        public string label
        {
            get { return _label; }
        }

        public bool isChangeSprite
        {
            get { return false; }
        }

        public CostumeSelectScrollCell.Data item
        {
            get { return _item; }
        }
    }

    //-------------------------------------------------------------

    public void init(System.Action<MasterClass> selectCostume)
    {
        _selectCostume = selectCostume;

        commonInitProcess();
    }

    /// <summary>
    /// Overridable; the base version resolves the class by id, grade and pattern and hands it to
    /// the callback given to init.
    /// </summary>
    public virtual void selectedProcess(CostumeSelectScrollCell.Data data)
    {
        var masterAvatar = SingletonBase<DataManager>.getInstance().masterAvatar;

        var masterCls = masterAvatar.getClass(data.classId, data.classGrade , data.pattern);

        _selectCostume(masterCls);
    }
    
    public void dataSet(List<CostumeSelectScrollCell.Data> dataList ,
        CostumeSelectScrollCell.Data data = null)
    {
        _scrollView.clear();

        // Each entry is a square of _cellAlignment units, 130 by 130 with the default.
        var size = new Vector2(_cellAlignment , _cellAlignment);

        foreach (var cellData in dataList)
        {
            var choicesData = new CostumeChoices(cellData);

            _scrollView.addData<IOrderChoices>(choicesData , size);
        }

        // An explicit data item wins; otherwise the first entry is selected, and an empty list
        // selects nothing.
        if (data != null)
        {
            choiceData(data);
        }
        else
        if (dataList.Count > 0)
        {
            _costumeController.select(dataList.First());
        }

        _scrollView.resetPosition();
        _scrollView.reposition();
    }

    public void choiceData(CostumeSelectScrollCell.Data data)
    {
        _costumeController.select(data);
    }

    public void clearScrollView()
    {
        _scrollView.clear();
    }

    public void refreshScrollView()
    {
        _scrollView.refresh();
    }

    public void centerOn(int dataIdx)
    {
        // Only indices from _cellCount - 1 upward are centred; with the default 6, indices 0 to 4
        // leave the scroll position alone and index 5 centres.
        if (dataIdx >= _cellCount - 1)
        {
            _scrollView.centerOn(dataIdx);
        }
    }

    public void reposition()
    {
        _scrollView.reposition();
    }

    //-------------------------------------------------------------

    protected void commonInitProcess()
    {
        _scrollView.init<IOrderChoices, CostumeSelectScrollCell>(
            _costumeSelectCellPrefab.gameObject,
            (uint)_cellCount,
            1,
            UIScrollView.Movement.Horizontal);

        _costumeController = new SingleItemSelectChoicesController<CostumeSelectScrollCell.Data>(
                selectedProcess, null, true);

        // The cell objects created by init above are each hooked to the selection controller here.
        var scrollCells = _scrollView.getObjs<IOrderChoices, CostumeSelectScrollCell>();

        foreach (var scrollCell in scrollCells)
        {
            _costumeController.init( scrollCell );
        }
    }

    private void Start()
    {
        Sys.assert(_scrollView != null, "ScrollView is null.");
        Sys.assert(_costumeSelectCellPrefab != null, "get Avater Cell Prefab is null.");
    }
}
