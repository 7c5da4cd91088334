/*
 * Cut data asset that adds the box's animator controller to the camera one.
 */
using UnityEngine;

public class GachaCutData : AbstractCutData
{
    // 箱
    [SerializeField]
    private RuntimeAnimatorController _boxAnim = null;
	public RuntimeAnimatorController boxAnim{ get{return _boxAnim;} }
}
