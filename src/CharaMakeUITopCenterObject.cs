/*
 * Top-center character-making panel with no behavior beyond its base.
 */
using UnityEngine;

public class CharaMakeUITopCenterObject : AbstractCharaMakeUIObject
{
  public CharaMakeUITopCenterObject()
  {
  }

  public override void setParam(AbstractPrefabParam prefabParam)
  {
  }

  protected override void Start()
  {
    base.Start();
  }
}
