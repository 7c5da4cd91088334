/*
 * A mission-failure cut-in effect: setDesc fills the description label, and emit starts the base
 * effect and then every extra tweener player in the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



/** ミッション失敗カットイン */
public class MissionFailureCutIn : AbstractCutInEffect {

	//=========================================================================
	// プレハブ参照
	//=========================================================================
	[SerializeField]private UILabel _labelDesc;
	[SerializeField]private List<TweenersPlayer> _optionTps;




	//=========================================================================
	// 関数
	//=========================================================================
	/** 再生する前に呼ぶ */
	public void setDesc(string desc) {
		_labelDesc.text = desc;
	}

	/** 再生開始 */
	public override void emit(Action onFinished = null) {
		// The completion callback goes to the base effect; the extra tweeners are only started,
		// not awaited.
		base.emit(onFinished);

		_optionTps.ForEach(tp => tp.playStartTweenerList() );
	}


	void Start() {
		Sys.assert(_labelDesc != null, "label desc is null.");
	}
}
