using UnityEngine;

/// <summary> 風船バルーンモンスター生成時の情報 </summary>
public class BalloonMonsterControllerParam : AbstractPrefabParam {
}
