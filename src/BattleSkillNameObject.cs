/*
 * Skill-name banner. A label holds the name, a copy in _skillName decides whether to show it, and
 * a tween player animates it in. The banner starts hidden and stays hidden while the name is
 * empty.
 */
using UnityEngine;

public class BattleSkillNameObject : AbstractPrefab {
	[SerializeField] private UILabel _labelSkillName = null;
	[SerializeField] private TweenersPlayer _skillNameMtp = null;

	/// <summary>
	/// Kept alongside the label text; the check at frame-in reads this field, not the label.
	/// </summary>
	private string _skillName = string.Empty;

	//==============================
	// 公開関数
	//==============================
	public void frameInSkillName() {
		// With no name set, nothing is activated or played.
		if(_skillName.Length <= 0) {
			return;
		}
		setSkillNameActive(true);
		_skillNameMtp.playStartTweenerList();
	}

	public void setLabelSkillName(string name) {
		// Label and field are set together so frameInSkillName agrees with what is displayed.
		_labelSkillName.text = name;
		_skillName = name;
	}

	public void deleteLabelSkillName() {
		_labelSkillName.text = string.Empty;
		_skillName = string.Empty;
	}

	public void setSkillNameActive(bool active) {
		_skillNameMtp.gameObject.SetActive(active);
	}

	public override void setParam(AbstractPrefabParam prefabParam) {
		// A null or differently typed parameter is ignored.
		BattleSkillNameObjectParam param = prefabParam as BattleSkillNameObjectParam;
		if(param == null) {
			return;
		}

		//ポジションの初期化
		base.transform.localPosition = param.localPosition;

		return;
	}

	//==============================
	// Unityのメソッド
	//==============================
	private void Start() {
		initSkillNameObjects();
	}

	//==============================
	// private関数
	//==============================
	private void initSkillNameObjects() {
		Sys.assert(_labelSkillName != null, "Label Skill Name is null.");
		Sys.assert(_skillNameMtp != null, "Skill Name Anim Player is null.");

		// The banner starts hidden until frameInSkillName activates it.
		setSkillNameActive(false);
	}
}
