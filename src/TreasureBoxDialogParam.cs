/*
 * Holds the settings a treasure box dialog is opened with: dialog type, the treasures to show, the
 * selection callback, an optional tutorial task factory, an item-use callback and two item flags.
 * The constructor asserts on the treasure array before storing anything. The properties expose all
 * values, and every one except useItemEnabled can be replaced after construction.
 */
using static TaskSystem;

public class TreasureBoxDialogParam : AbstractDialogParam
{
	
	private TreasureBoxDialog.DIALOG_TYPE	_dialogType;
	
	private Treasure[]						_treasures;
	
	private System.Action<TreasureBoxDialog.SELECTED_TYPE, Treasure> _selectTreasure;
	
	/// <summary>
	/// Optional factory returning tutorial tasks; null when not passed.
	/// </summary>
	private System.Func<Tasks>				_tutorialCallBack;
	
	/// <summary>
	/// Takes an item, a uint and a continuation that itself takes data, a uint and an Action; null
	/// unless passed in.
	/// </summary>
	private System.Action<AbstractItem, uint, System.Action<AbstractData, uint, System.Action>> _callUse;

    private bool                            _useItemConnect                            = true;

    private bool _useItemEnabled                            = true;



	public TreasureBoxDialogParam
	(TreasureBoxDialog.DIALOG_TYPE				type,
	 Treasure[]									treasures,
	 System.Action<TreasureBoxDialog.SELECTED_TYPE, Treasure> selectTreasure,
	 System.Func<Tasks>							tutorialCallback = null,
     bool                                       useItemConnect   = true,
	 System.Action<AbstractItem, uint, System.Action<AbstractData, uint, System.Action>> callUse = null,
     bool                                       useItemEnabled = true
	)
	{
		Sys.assert(treasures != null, "Treasures is null.");
		// The treasure count must be below the number of SELECTED_TYPE values. For example, if the
		// enum had four values, at most three treasures would pass.
		Sys.assert(treasures.Length < System.Enum.GetValues(typeof(TreasureBoxDialog.SELECTED_TYPE)).Length, "Out of range. count = " + treasures.Length);
		
		_dialogType			= type;
		_treasures			= treasures;
		_selectTreasure		= selectTreasure;
		_tutorialCallBack	= tutorialCallback;
		_useItemConnect     = useItemConnect;
		_callUse			= callUse;
        _useItemEnabled = useItemEnabled;
	}
	
	
	public TreasureBoxDialog.DIALOG_TYPE dialogType
	{
		get{return _dialogType;}
		set{_dialogType = value;}
	}
	public Treasure[] treasures
	{
		get{return _treasures;}
		set{_treasures = value;}
	}
	
	public System.Action<TreasureBoxDialog.SELECTED_TYPE, Treasure> selectTreasure
	{
		get{return _selectTreasure;}
		set{_selectTreasure = value;}
	}
	public System.Func<Tasks> tutorialCallBack
	{
		get{return _tutorialCallBack;}
		set{_tutorialCallBack = value;}
	}
	
	public System.Action<AbstractItem, uint, System.Action<AbstractData, uint, System.Action>> callUse
	{
		get{return _callUse;}
		set{_callUse = value;}
	}
    public bool useItemConnect
    {
        get { return _useItemConnect; }
        set { _useItemConnect = value; }
    }
    /// <summary>
    /// Read-only, unlike the other properties, so it can be set only through the constructor.
    /// </summary>
    public bool useItemEnabled
    {
        get { return _useItemEnabled; }
    }
}
