/*
 * Success cut-in that fills its lower label with the localized next-room message.
 */
using UnityEngine;

/// <summary>
/// 冒険成功カットイン
/// </summary>
public class AdventureSuccessCutIn : AdventureCutIn
{
    [SerializeField]
    protected UILabel _labelUnder = null;

    /// <summary>
    /// Overrides AdventureCutIn's ITask init, so initializing the task also sets the label text.
    /// </summary>
    public override void init()
    {
        // カットインで表示する文言を適切なものに設定する
        MasterLocaleDriver mld = SingletonBase<DataManager>.getInstance().masterLocale;
        this._labelUnder.text = mld.get(LocaleDef.DUNGEON.ADV_NEXT_ROOM).msg;
    }

    //========================================================
    // Unityメソッド
    //========================================================

    protected virtual void Start()
    {
        // チェック
        Sys.assert(this._labelUnder != null, "label under is null.");
    }
}
