/*
 * Cut-in shown at dungeon start. The top label gets the dungeon's sub-name and the lower label a
 * localized message filled with the dungeon name and floor id; the invite object shows only for
 * invites.
 */
using UnityEngine;

public class DungeonStartCutIn : AbstractCutInEffect {
	[SerializeField]
	private UILabel _labelTop;
	[SerializeField]
	private UILabel _labelUnder;
	[SerializeField]
	private GameObject _inviteGo;

	public void setDungeon(Dungeon data, uint floorId, bool isInvite) {
		// Missing dungeon data or a missing locale entry leaves the labels and invite object
		// unchanged.
		if (data == null || data.m == null) {
			return;
		}

		MasterLocaleDriver mlDriver = SingletonBase<DataManager>.getInstance().masterLocale;
		MasterLocale ml = mlDriver.get(LocaleDef.DUNGEON.DUNGEON_START_CUTIN);
		if (ml == null) {
			return;
		}

		// The dungeon name and floor id are placed into the locale message before any label is
		// touched.
		string fmt = UIFormat.replaceDungeonStartCutInUnderMsg(ml.msg, data.m.name, floorId);

		if (_labelTop != null) {
			_labelTop.text = data.m.subName;
		}
		if (_labelUnder != null) {
			_labelUnder.text = fmt;
		}
		if (_inviteGo != null) {
			_inviteGo.SetActive(isInvite);
		}
	}

	private void Start() {
		Sys.assert(_labelTop != null, "label top is null.");
		Sys.assert(_labelUnder != null, "label under is null.");
		Sys.assert(_inviteGo != null, "inviteGo is null.");
	}
}
