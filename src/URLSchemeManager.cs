/*
 * Forwards URL scheme queries and removals to the receiver that init stores, and holds no other
 * state. Before init, or when init got null, the lookup returns null and removal does nothing;
 * startup passes the result of FindObjectOfType for the receiver.
 */
using UnityEngine;

/// <summary>
/// 協業でのスキーム
/// </summary>
public class URLSchemeManager : SingletonBaseWithGameObject<URLSchemeManager>
{
	//=========================================================================
	// 定数・定義
	//=========================================================================
	// なし

	//=========================================================================
	// 変数
	//=========================================================================
    private URLSchemeReceiver _receiver;

    //=========================================================================
	// プロパティ
	//=========================================================================
	// なし

	//=========================================================================
	// 初期化
	//=========================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
    public URLSchemeManager() {}

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="receiver">自身の生成に使用したReceiver</param>
    public void init(URLSchemeReceiver receiver) {
        _receiver = receiver;
    }

    //=========================================================================
    // イベント
    //=========================================================================
    // なし

    //=========================================================================
    // データ取得
    //=========================================================================
    /// <summary>
    /// 協業データを取得
    /// </summary>
    public URLSchemeCollabo getCollaboUrlScheme()
    {
        // The as cast returns null both when there is no scheme of that type and when the stored
        // object is not a URLSchemeCollabo.
        return getUrlSchemeByType(AbstractURLScheme.TYPE.COLLABO) as URLSchemeCollabo;
    }

    //=========================================================================
    // 操作
    //=========================================================================
    /// <summary>
    /// スキームデータを削除
    /// </summary>
    public void removeUrlScheme(AbstractURLScheme urlScheme) {
        if (_receiver == null) {
            return;
        }
        // Removal is delegated to the receiver; without one, the call is a no-op.
        _receiver.removeUrlScheme(urlScheme);
    }

    /// <summary>
    /// スキームデータ取得
    /// </summary>
    AbstractURLScheme getUrlSchemeByType( AbstractURLScheme.TYPE type ) {

        if(_receiver == null) {
            return null;
        }
        // Returns whatever the receiver holds for the type, including null.
        return _receiver.getUrlSchemeByType(type);
    }
}
