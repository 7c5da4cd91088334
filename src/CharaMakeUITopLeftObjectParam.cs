/*
 * Empty parameter type for the top-left panel prefab.
 */
using UnityEngine;

public class CharaMakeUITopLeftObjectParam : AbstractPrefabParam
{
  public CharaMakeUITopLeftObjectParam()
  {
  }
}
