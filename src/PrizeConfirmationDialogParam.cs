/*
 * Carries the dialog's title and the found treasures it lists; the dialog reads tmpList for both
 * its cells and the possession count.
 */
using System.Collections.Generic;

/// <summary>
/// 宝物獲得確認ダイアログ構築時のパラメーター
/// </summary>
public class PrizeConfirmationDialogParam : AbstractDialogParam {
	#region member variable
	private string						_title		= string.Empty;
	private List<IFoundTreasureContent>	_tmpList	= new List<IFoundTreasureContent>();
	#endregion	// member variable

	public PrizeConfirmationDialogParam(string title, List<IFoundTreasureContent> tmpList) {
		_title		= title;
		// Keeps the caller's list reference rather than a copy.
		_tmpList	= tmpList;
	}

	#region property
	public string title {
		get {
			return	_title;
		}
	}
	public List<IFoundTreasureContent> tmpList {
		get {
			return	_tmpList;
		}
	}
	#endregion	// property
}
