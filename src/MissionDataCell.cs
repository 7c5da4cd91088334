/*
 * Shows a sub-mission's title, participant count and remaining time. init records the close time,
 * and Update reformats the remaining-time label every frame from it. Until init runs, the stored
 * end time is DateTime.MinValue. init is virtual so that specialised cells can add fields.
 */
using UnityEngine;
using System;

public class MissionDataCell : MonoBehaviour {
	//=========================================================================
	// 変数
	//=========================================================================
	/** 説明 */
	[SerializeField]
	private UILabel _titleLabel;

	/** 残り時間 */
	[SerializeField]
	private UILabel _limitTimeLabel;

	/** 参加人数 */
	[SerializeField]
	private UILabel _participantLabel;
	
	/** 終了日 */
	private DateTime _missionEndTime = DateTime.MinValue;
	
	//=========================================================================
	// 関数
	//=========================================================================
	/** 初期化 */
	public virtual void init(SubMission subMission) {
		// The close time is cached so the per-frame countdown does not need the sub-mission again.
		_missionEndTime = subMission.closeTime;
		Sys.assert(subMission != null, "subMission is null.");

		_titleLabel.text = subMission.m.name;
		_participantLabel.text = subMission.participantCount.ToString();
	}

	//=========================================================================
	// 生成時
	//=========================================================================
	/** Start */
	void Start() {
		Sys.assert(_titleLabel != null, "limit Time Label is null.");
		Sys.assert(_limitTimeLabel != null, "limit Time Label is null.");
		Sys.assert(_participantLabel != null, "_participant Label is null.");
	}

	//=========================================================================
	// 毎フレーム更新
	//=========================================================================
	/** Update */
	void Update() {
		// Recomputed each frame so the countdown keeps moving without further calls.
		updateMissionTime();
	}

	private void updateMissionTime() {
		_limitTimeLabel.text = UIFormat.formatRemainingTime(_missionEndTime);
	}
}
