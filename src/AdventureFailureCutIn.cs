/*
 * Failure cut-in whose lower label gets a localized time-up message with the character's name put
 * in.
 */
using UnityEngine;

/// <summary>
/// 冒険失敗カットイン
/// </summary>
public class AdventureFailureCutIn : AdventureCutIn
{
    [SerializeField]
    protected UILabel _labelUnder = null;

    //========================================================
    // メソッド
    //========================================================
    /// <summary>
    /// 冒険失敗時の演出を初期化する
    /// </summary>
    /// <param name="characterName">キャラクター名</param>
    public void init(string characterName)
    {
        // カットインで表示する文言を適切なものに設定する
        MasterLocaleDriver mld = SingletonBase<DataManager>.getInstance().masterLocale;
        // init(string) is an overload separate from the task init(), so the text is set only when
        // a caller passes a name; Start asserts that the label is assigned.
        this._labelUnder.text = UIFormat.replaceCharacterName(mld.get(LocaleDef.DUNGEON.ADV_TIMEUP_TEXT).msg, characterName);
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
