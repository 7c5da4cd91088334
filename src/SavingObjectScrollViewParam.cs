using UnityEngine;

/// <summary>
/// SavingObjectScrollView のパラメータ: 表示サイズ
/// </summary>
public class SavingObjectScrollViewParam : AbstractPrefabParam
{
    /// <summary>
    /// Set in the inspector and read-only from code. If it is never set, it stays at zero.
    /// </summary>
    [SerializeField]
    private Vector2 _size = Vector2.zero;
    public Vector2 size
    {
        get { return _size; }
    }
}
