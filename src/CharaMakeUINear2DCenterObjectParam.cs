/*
 * Empty parameter type for the near-2D center panel prefab.
 */
using UnityEngine;

public class CharaMakeUINear2DCenterObjectParam : AbstractPrefabParam
{
  public CharaMakeUINear2DCenterObjectParam()
  {
  }
}
