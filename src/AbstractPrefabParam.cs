/*
 * Inspector-set base for prefab parameters; AbstractPrefab.setParam copies its localPosition onto
 * the created prefab's transform.
 */
using UnityEngine;

/// <summary>
/// プレハブのパラメータ基底クラス
/// </summary>
public abstract class AbstractPrefabParam : MonoBehaviour
{
    [SerializeField]
    private Vector3 _localPosition = Vector3.zero;
    public Vector3 localPosition
    {
        get { return _localPosition; }
    }
}
