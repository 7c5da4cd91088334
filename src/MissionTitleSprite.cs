/*
 * Sets two title sprites for a sub-mission type from a static prefix table that the static
 * constructor builds once.
 */
using System.Collections;
using UnityEngine;

/// Missionのタイトルアイコンとかセットすましてくれる。
public class MissionTitleSprite : MonoBehaviour {
	// ----------------------------------------------
	// serialize varivbles.
	[SerializeField]
	private UISprite									_spriteTitleIcon1st	= null;

	[SerializeField]
	private UISprite									_spriteTitleIcon2nd	= null;

	// ----------------------------------------------
	// const variables.
	static readonly Hashtable							TITLE_SPRITE_TABLE;

	// ------------------------------------------------
	static MissionTitleSprite() {
		// Maps WAIT_TIME, COLLECT and DEFEAT to sprite name prefixes; setSprite appends 01 and 02
		// to the prefix for the two sprites.
		Hashtable tmpTable								= new Hashtable();
		tmpTable.Add(MasterSubMission.TYPE.WAIT_TIME,	"omega_text_r_escape_");
		tmpTable.Add(MasterSubMission.TYPE.COLLECT,		"omega_text_r_collection_");
		tmpTable.Add(MasterSubMission.TYPE.DEFEAT,		"omega_text_r_hunting_");
		TITLE_SPRITE_TABLE								= tmpTable;
	}


	// ------------------------------------------------
	/// <summary>
	/// Missionタイトルアイコンを設定.
	/// </summary>
	public void	setSprite(MasterSubMission.TYPE type) {
		Sys.assert(type != MasterSubMission.TYPE.NONE, "Mission type is NONE.");
		Sys.assert(_spriteTitleIcon1st != null, "sprite Title Icon 1st is null.");
		Sys.assert(_spriteTitleIcon2nd != null, "sprite Title Icon 2nd is null.");


		// For COLLECT this gives omega_text_r_collection_01 and omega_text_r_collection_02.
		var name					= (string)TITLE_SPRITE_TABLE[type];
		_spriteTitleIcon1st.spriteName	= name + "01";
		_spriteTitleIcon2nd.spriteName	= name + "02";
	}

}
