/*
 * Shows a sub-mission's description text in a label.
 */
using UnityEngine;

public class MissionClearCell : MonoBehaviour {
	/** 説明 */
	[SerializeField]
	private UILabel _descLabel;

	//=========================================================================
	// 関数
	//=========================================================================
	/** 初期化 */
	public void init(SubMission subMission) {
		Sys.assert(subMission != null, "subMission is null.");

		// subMission and its master data must be set, and the label must be assigned in the
		// prefab.
		_descLabel.text = subMission.m.desc;
	}

	//=========================================================================
	// 生成時
	//=========================================================================
	/** Start */
	void Start() {
		Sys.assert(_descLabel != null, "desc Label is null.");
	}
}
