/*
 * Holds the inputs for a prize selection dialog: a selectable count, two treasure lists and a
 * completion callback that takes two treasure lists. The constructor sets them once, and read-only
 * properties hand them back unchanged.
 */
using System.Collections.Generic;

public class PrizeSelectionDialogParam : AbstractDialogParam
{
    //! ボタン表示数(＝選べる数)
	private uint _posLimit;

    //! ボタン表示数に対応した宝箱リスト
    private List<IFoundTreasureContent> _posList;

    //! 持たずに装置例外消失の宝箱リスト
    private List<IFoundTreasureContent> _tmpList;

    //! 処理確定コールバック
    private System.Action<List<IFoundTreasureContent>, List<IFoundTreasureContent>> _sallCB;

	/// <summary>
	/// Both lists are kept by reference, not copied, so any later change the caller makes to them
	/// shows through posList and tmpList. Nothing checks posLimit against the length of posList.
	/// </summary>
	public PrizeSelectionDialogParam(uint posLimit, List<IFoundTreasureContent> posList, List<IFoundTreasureContent> tmpList, System.Action<List<IFoundTreasureContent>, List<IFoundTreasureContent>> sallCB)
	{
		_posLimit = posLimit;
        _posList = posList;
        _tmpList = tmpList;
        _sallCB = sallCB;
	}

    //! 表示数アクセサ
	public uint posLimit {
        get { return _posLimit; }
    }

    //! リストアクセサ
	public List<IFoundTreasureContent> posList { 
        get { return _posList; }
    }

    //! リストアクセサ
    public List<IFoundTreasureContent> tmpList {
        get { return _tmpList; }
    }

    //! 処理確定コールバックアクセサ
    public System.Action<List<IFoundTreasureContent>, List<IFoundTreasureContent>> sallCB {
        get { return _sallCB; }
    }
}
