/*
 * Collects ranking entries for the result ranking dialog. Entries added through add appear as rows
 * in the same order. The list starts empty, and an empty list gives an empty scroll view.
 */
using System.Collections.Generic;

/**
* ダンジョンリザルトのランキング差分表示ダイアログ用のパラメータ.
*/
public class DungeonResultRankingDialogParam : AbstractDialogParam {
	//=========================================================================
	// static private
	//=========================================================================
	/** ランキング情報. */
	private List<ScrollDungeonResultRankingCell.Data> _rankingDatas = new List<ScrollDungeonResultRankingCell.Data>();

	//=========================================================================
	// プロパティ
	//=========================================================================
	/**
	* ランキング情報.
	*/
	public List<ScrollDungeonResultRankingCell.Data> rankingDatas
	{
		get {
			// Returns the live list, so entries added later are seen by anyone holding it.
			return _rankingDatas;
		}
	}

	//=========================================================================
	// public
	//=========================================================================
	//-------------------------------------------------------------------------
	// エントリ
	//-------------------------------------------------------------------------

	/**
	* コンストラクタ.
	*/
	public DungeonResultRankingDialogParam()
	{
	}

	/**
	* ランキング要素の追加.
	*/
	public void add(ScrollDungeonResultRankingCell.Data rankingData)
	{
		// Duplicates are not filtered; each call adds one more row.
		_rankingDatas.Add(rankingData);
	}
}
