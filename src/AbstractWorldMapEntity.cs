using UnityEngine;

/// <summary>
/// 世界地図上の実体.
/// </summary>
public abstract class AbstractWorldMapEntity : MonoBehaviour
{
    /// <summary>
    /// 幅取得.
    /// </summary>
    public abstract float width { get; }

    /// <summary>
    /// 高さ取得.
    /// </summary>
    public abstract float height { get; }

    /// <summary>
    /// pos取得.
    /// </summary>
    public Vector3 pos
    {
        get
        {
            // Local offset is scaled by the parent's x scale only, e.g. parent at (100,0,0), scale
            // 2, local (10,0,0) gives (120,0,0).
            return transform.parent.localPosition + transform.localPosition * transform.parent.localScale.x;
        }
    }
}
