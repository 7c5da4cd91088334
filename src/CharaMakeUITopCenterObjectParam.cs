/*
 * Empty parameter type for the top-center panel prefab.
 */
using UnityEngine;

public class CharaMakeUITopCenterObjectParam : AbstractPrefabParam
{
  public CharaMakeUITopCenterObjectParam()
  {
  }
}
