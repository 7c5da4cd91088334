/*
 * Extends the mission cell with a progress percentage and a fill gauge, both derived from the
 * sub-mission's value and required value.
 */
using UnityEngine;

public class MissionDataCellAnalyze : MissionDataCell {
	/** 解析度%の値 */
	[SerializeField]
	private UILabel _analyzeRateLabel;

	/** 解析度のゲージ */
	[SerializeField]
	private UISprite _analyzeRateGauge;
	
	//=========================================================================
	// 関数
	//=========================================================================
	/** 初期化 */
	public override void init(SubMission subMission) {
		Sys.assert(subMission != null, "subMission is null.");

		base.init(subMission);

		// When either value is zero, the label and gauge are left as they are in the prefab.
		if (subMission.requireValue > 0 && subMission.value > 0) {
			// Example: value 37 and requireValue 120 give 30.83…, shown as "30" after flooring,
			// while the gauge fill is about 0.308.
			_analyzeRateLabel.text = Mathf.Floor((float)subMission.value / (float)subMission.requireValue * 100).ToString();
			
			// ゲージ量に送られた進捗割合を設定して、ゲージの長さを決める
			_analyzeRateGauge.fillAmount = (float)subMission.value / (float)subMission.requireValue;
		}
	}

	//=========================================================================
	// 生成時
	//=========================================================================
	/** Start */
	void Start() {
		Sys.assert(_analyzeRateLabel != null, "analyze Rate Label is null.");
		Sys.assert(_analyzeRateGauge != null, "analyze Rate Gauge is null.");
	}
}
