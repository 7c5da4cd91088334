/*
 * Scene component base: start must be implemented, end/push/pop hooks default empty.
 */
using UnityEngine;

public abstract class AbstractSceneRoot : MonoBehaviour {
  public abstract void onSceneStart(AbstractSceneParam param);
  public virtual void onSceneEnd(){}
  public virtual void onScenePush(){}
  public virtual void onScenePop(){}
}
