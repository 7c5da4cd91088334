/*
 * Base asset for cut data, holding the camera animator controller set in the inspector.
 */
using UnityEngine;

/// <summary>
/// 演出データ
/// </summary>
public abstract class AbstractCutData : ScriptableObject
{
    // カメラ
    [SerializeField]
    private RuntimeAnimatorController _cameraAnim = null;

    public RuntimeAnimatorController cameraAnim{ get {return _cameraAnim;} }
}
