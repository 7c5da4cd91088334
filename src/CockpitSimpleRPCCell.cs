/*
 * One row of the real-player list, showing rank number, level, attack, name and avatar icon. init
 * must come first: it stores the character, fills the labels through updateCell and asks
 * AvatarIconManager for the icon, which arrives through the setTexture callback.
 */
using UnityEngine;

public class CockpitSimpleRPCCell : MonoBehaviour {
	[SerializeField]
	private UILabel _levelLabel;
	[SerializeField]
	private UILabel _atkLabel;
	[SerializeField]
	private UILabel _nameLabel;
	[SerializeField]
	private UILabel _rankersNoLabel;
	[SerializeField]
	private UITexture _charaIcon;
	[SerializeField]
	private BoxCollider _collider;

	private RealPlayerCharacter _chara;
	private uint _rankersNo;

	public void init(uint rankersNo, RealPlayerCharacter realChara) {
		Sys.assert(realChara != null, "Cant get the RealPC.");
		_chara = realChara;
		_rankersNo = rankersNo;

		updateCell();
		var iconMgr = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
		// The icon is applied whenever the manager calls setTexture, so the row can be visible
		// briefly without it.
		iconMgr.create(_chara, setTexture);
	}

	public void updateCell() {
		setLevel(_chara.level);
		setAttack(_chara.avatar.classInfo.attackPower);
		setName(_chara.name);
		// Can be called again later to refresh the labels from the stored character and rank.
		updateRankersNo();
	}

	public void setboxColliderEnable(bool enebled) {
		_collider.enabled = enebled;
	}

	private void Start() {
		Sys.assert(_levelLabel != null, "Level Label is null.");
		Sys.assert(_nameLabel != null, "Name Label is null.");
		Sys.assert(_rankersNoLabel != null, "RankersNo Label is null.");
		Sys.assert(_collider != null, "collider is null.");
	}

	private void updateRankersNo() {
		_rankersNoLabel.text = _rankersNo.ToString();
	}

	private void setName(string name) {
		_nameLabel.text = name;
	}

	private void setLevel(uint level) {
		// The label reads "Lv." followed by the level.
		_levelLabel.text = "Lv." + level.ToString();
	}

	private void setAttack(int atk) {
		var driver = SingletonBase<DataManager>.getInstance().masterLocale;
		// The localized attack template has its count placeholder filled with the attack value,
		// cast to uint.
		_atkLabel.text =
				UIFormat.replaceCount(driver.get(LocaleDef.BATTLE.COCKPIT_ATTACK_POWER).msg,
				(uint)atk);
	}

	private void setTexture(Texture texture) {
		_charaIcon.mainTexture = texture;
	}
}
