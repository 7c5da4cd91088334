/*
 * Dialog base whose public close() calls the inherited close and discards its result.
 */
using UnityEngine;
using System.Collections; // IEnumerator使用に必要.

public abstract class AbstractSimpleDispDialog<T> : AbstractDialog<T> where T : class, IDialogParam, ISimpleDispDialogParam
{
	#region メンバ関数
	/*
	 * ダイアログを閉じる.
	 */
	public void close()
	{
		base.close();
	}
	#endregion
}
