/*
 * Holds an inspector-assigned StaffRollUI reference and exposes it read-only to
 * StaffRollUITopRightObject.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StaffRollUITopRightObjectParam : AbstractPrefabParam
{
   // 変数の宣言
   [SerializeField]
   StaffRollUI _ui;

   // プロパティ
   public StaffRollUI ui { get { return _ui; } }
}
