/*
 * Carries the enemy, set once at construction, for an enemy status dialog.
 */
using UnityEngine;

public class EnemyStatusDialogParam : AbstractDialogParam {
  Enemy _enemy;

  public Enemy enemy {
    get { return _enemy; }
  }

  public EnemyStatusDialogParam(Enemy enemy) {
    _enemy = enemy;
  }
}
