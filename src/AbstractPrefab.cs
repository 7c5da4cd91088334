using UnityEngine;

/// <summary>
/// Prefabの基底class
/// </summary>
public abstract class AbstractPrefab : MonoBehaviour
{
    /// <summary>
    /// ローディング完了したか
    /// </summary>
    public virtual bool isLoaded
    {
        // Defaults to true, so subclasses that load asynchronously must override it.
        get { return true; }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void init()
    {
    }

    /// <summary>
    /// 終わる
    /// </summary>
    public virtual void end()
    {
    }

    /// <summary>
    /// プレハブパラメータ反映
    /// </summary>
    public virtual void setParam(AbstractPrefabParam prefabParam)
    {
        // A null param leaves the transform untouched; only localPosition is applied.
        if (prefabParam == null) return;
        transform.localPosition = prefabParam.localPosition;
    }

    /// <summary>
    /// プレハブ生成時に呼ばれる.
    /// </summary>
    public virtual void onCreatedPrefab(AbstractPrefab obj)
    {
    }
}
