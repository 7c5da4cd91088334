/*
 * Builds an enemy encounter from a raw uint array, where values[0] is the enemy master ID and
 * values[40] the appear ID. Short arrays or an appear ID of 0 leave enemy null. Otherwise an Enemy
 * is made. When the array also reaches the ENEMY_PARAM_ID count, its drop rate, treasure list,
 * level and floor skill are filled from fixed slots.
 */
using UnityEngine;
using System.Collections.Generic;

//
// DungeonEventEnemy
//

/// <summary>
/// 敵ダンジョンイベントパラメータ
/// </summary>
public class DungeonEventEnemy : AbstractDungeonEventTreasure {
	private const uint INVALID_APPEAR_ID = 0;
	private const int TREASURE_START_INDEX = 1;
	private const int TREASURE_END_INDEX = 4;
	private const int FSKILL_START_INDEX = 14;
	private const int FSKILL_END_INDEX = 38;

	private const int DROP_RATE_FROM_MASTER = 999;

	private Enemy _enemy;

	/// <summary>
	/// 敵
	/// </summary>
	public Enemy		enemy			{ get { return _enemy; } }

	/// <summary>
	/// HUD上に表示するアイコンの種類
	/// </summary>
	override public CockpitIconDungeonPoint.ICON_TYPE iconType				{ get { return CockpitIconDungeonPoint.ICON_TYPE.NONE; } }
	/// <summary>
	/// HUD上に表示する枠の種類
	/// </summary>
	override public CockpitIconDungeonPoint.FRAME_TYPE frameType			{ get { return CockpitIconDungeonPoint.FRAME_TYPE.NEGATIVE; } }

	override public bool buff { get { return false; } }
	override public bool debuff { get { return false; } }

	public DungeonEventEnemy(MasterDungeonEventEnemy master, uint[] values) : base(master) {
		// マスタから敵を作る
		uint enemyId = values[0];
		DataManager dataManager = SingletonBase<DataManager>.getInstance();

		// Forty or fewer values leave enemy null, since slot 40 is needed.
		if (values.Length <= 40)  return;

		uint appearId = values[40];
		if ( appearId == INVALID_APPEAR_ID)  return;

		MasterEnemy masterEnemy = dataManager.masterEnemy.get(enemyId);
		this._enemy = new Enemy(appearId, masterEnemy);

		
		// ドロップ
		if (values.Length < EnumExtension.Length<DungeonPoint.ENEMY_PARAM_ID>() ) {
			// Arrays shorter than the ENEMY_PARAM_ID count skip treasures, level and floor skill,
			// and drop at rate 100.
			this._enemy.drop.rate = 100;
			return;
		}

		Sys.assert(values.Length >= EnumExtension.Length<DungeonPoint.ENEMY_PARAM_ID>(), "eveParam is invalid.");

		// 敵ドロップ率
		uint enemyDropRate = values[1];
		// 999 means use the master's itemDropRate; any other value, such as 50, is used as is.
		if (enemyDropRate != DROP_RATE_FROM_MASTER) {
			this._enemy.drop.rate = enemyDropRate;
		} else {
			// マスタのドロップ率
			this._enemy.drop.rate = masterEnemy.itemDropRate;
		}
		
		// アイテムドロップ

		// アイテムドロップ率がすべて 0 なら、アイテムを落ちないように設定
		bool treasureDropFlag = false;
		// Scans slots 1 to 4; any nonzero value enables treasure building.
		for (int i = TREASURE_START_INDEX; i <= TREASURE_END_INDEX; i++) {
			if (values[i] != 0) {
				treasureDropFlag = true;
				break;
			}
		}
		if (treasureDropFlag) {
			List<Treasure> treasures = new List<Treasure>();
			Treasure treasure = null;

			// S
			treasure = createTreasure(Treasure.RANK.S, (Treasure.TYPE)values[2], values[3], values[4], 120);
			if (treasure != null) treasures.Add(treasure);
			// A
			treasure = createTreasure(Treasure.RANK.A, (Treasure.TYPE)values[5], values[6], values[7], 70);
			if (treasure != null) treasures.Add(treasure);
			// B
			treasure = createTreasure(Treasure.RANK.B, (Treasure.TYPE)values[8], values[9], values[10], 30);
			if (treasure != null) treasures.Add(treasure);
			// C
			treasure = createTreasure(Treasure.RANK.C, (Treasure.TYPE)values[11], values[12], values[13], 0);
			if (treasure != null) treasures.Add(treasure);

			// drop.treasures is set only when at least one treasure was built.
			if (treasures.Count > 0)  enemy.drop.treasures = treasures.ToArray();
		}


		if (values.Length <= 39)  return;

		// フロアレベル
		enemy.level = values[39];


		// フロアスキル
		enemy.setFloorSkill();
	}
}
