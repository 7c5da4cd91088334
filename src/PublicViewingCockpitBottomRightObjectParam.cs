/*
 * Holds a serialized, read-only cockpit reference that the bottom-right buttons call.
 */
using UnityEngine;

/// <summary>
/// 公開観戦画面下部の右にあるオブジェクト
/// プレハブ生成用パラメーター.
/// </summary>
public class PublicViewingCockpitBottomRightObjectParam : AbstractPrefabParam {
	[SerializeField]
	private PublicViewingCockpit _cockpit = null;

	public PublicViewingCockpit cockpit {
		get { return _cockpit; }
	}
}
