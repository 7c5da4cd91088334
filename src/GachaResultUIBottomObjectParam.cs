/*
 * Prefab param that carries the GachaUI reference for this panel.
 */
using UnityEngine;

public class GachaResultUIBottomObjectParam : AbstractPrefabParam {
  [SerializeField]
  private GachaUI _ui;

  public GachaUI ui {
    get { return _ui;  }
  }
}
