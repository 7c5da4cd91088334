using System;

/// <summary>
/// 回復アイテム.
/// </summary>
public abstract class AbstractItemHeal : AbstractItem {

	/// <summary>
	/// 回復タイプ.
	/// </summary>
	public enum HEAL_TYPE {
		NONE,
		RATIO,	// 割合回復.
		FIXED	// 固定数回復.
	}

	public AbstractItemHeal (MasterItem m) : base(m) {
	}

	/// <summary>
	/// 回復タイプ.
	/// </summary>
	public HEAL_TYPE type {
		// The first effect parameter selects ratio or fixed healing.
		get { return (HEAL_TYPE)this.m.effectParams[0]; }
	}

	/// <summary>
	/// 回復値.
	/// </summary>
	public int healValue {
		get { return this.m.healValue; }
	}

	/// <summary>
	/// 回復量を計算するソリューション
	/// </summary>
	/// <returns>The calc heal value.</returns>
	/// <param name="useCount">Use count.</param>
	/// <param name="maxValue">Max value.引数のmaxValueに渡されるのは、maxHpかmaxLuck(気力)</param>
	protected uint getCalcHealValue(uint useCount, uint maxValue = 0) {
		uint gainHealValue = 0;
		switch(this.type) {
		case HEAL_TYPE.RATIO:
			// Ratio rounds up per use, then multiplies, e.g. max 95 at 10%: ceil(9.5) = 10, times
			// 3 uses = 30.
			gainHealValue = (uint)Math.Ceiling( maxValue * this.healValue / 100.0f ) * useCount;
			break;
		case HEAL_TYPE.FIXED:
			// A negative heal value would wrap to a huge unsigned amount.
			gainHealValue = (uint)(this.healValue) * useCount;
			break;
		default:
			// An unknown type heals 0 if the assert returns.
			Sys.assert(false, "unknown heal type." + this.type);
			break;
		}
		return gainHealValue;
	}
}
