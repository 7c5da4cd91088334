/*
 * Puts a caller-supplied string into a single label.
 */
using UnityEngine;

public class MissionCommonLabelCell : MonoBehaviour {
	/** 説明 */
	[SerializeField]
	private UILabel _valueLabel;

	//=========================================================================
	// 関数
	//=========================================================================
	/** 初期化 */
	public void init(string valueString) {
		// No formatting is applied; the string is shown as passed.
		_valueLabel.text = valueString;
	}

	//=========================================================================
	// 生成時
	//=========================================================================
	/** Start */
	void Start() {
		Sys.assert(_valueLabel != null, "value Label is null.");
	}
}
