/*
 * Restores HP. The amount comes from getCalcHealValue with the unit's hpMaxBase as the ratio base,
 * and the used count is then taken from the current character's items. The direction runs the base
 * model sequence for ex-ranker id 5 and adds a joy act.
 */
using UnityEngine;

public class ItemHealHp : AbstractItemHeal {

	public ItemHealHp (MasterItem m) : base(m) {
	}

	public override uint exRankerId{
		get {
			return 5;
		}
	}

	public override bool addDirection(ITaskHolder tasks, GameMainScene scene, Transform target) {
		base.addDirection(tasks, scene, target);
		scene.unitCtrl.playerCtrl.addActTasks (tasks, AbstractPlayerController.FLAGED_ANIM.JOY);

		return true;
	}

	public uint getHealHpValue(AbstractUnit unit, uint useCount) {
		Sys.assert(unit != null, "unit is null.");

		// RATIO example: healValue 30 and hpMaxBase 250 give ceil(75) = 75 per use, so 2 uses heal
		// 150.
		return this.getCalcHealValue(useCount, unit.hpMaxBase);
	}

	protected override void useItem(AbstractData data, uint useCount, bool playingSe) {
		// データ.
		var character = data as AbstractUnit;
		Sys.assert (character != null, "data is cannot cast to AbstractUnit.");

		// 回復.
		character.addHp (this.getHealHpValue(character, useCount), true);

		// アイテム使用.
		DataManager.getInstance().player.getMine().subItemCurrentCharacter (this.m.itemId, useCount);
	}
}
