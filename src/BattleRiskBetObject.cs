/*
 * Risk-bet display in the battle cockpit: value labels, a tweened panel, a bet pulse and a luck-up
 * effect. Start sets the labels to "0", hides the panel and the luck-up object, and registers a
 * deactivate step for the end of the panel's frame-out. frameOutRiskBetObject plays the frame-out
 * only when the panel is active. Before playing, it adds the caller's callback and then
 * frameInSkillName, which empties the end-callback list and hides the panel.
 */
using UnityEngine;

public class BattleRiskBetObject : AbstractPrefab, IBattleCockpitPrefab {
	[SerializeField] private UILabel[] _labelRiskBetValues = null;
	[SerializeField] private TweenersPlayer _objectRiskBetMtp = null;
	[SerializeField] private TweenersPlayer _labelRiskBetMtp = null;
	[SerializeField] private TweenersPlayer _luckUpMtp = null;

	public BattleCockpit.Button[] battleCockpitButtons {
		get {
			return null;
		}
	}

	public void setTextRiskBetValue(string value) {
		// Null label slots are skipped; every other label gets the same text.
		foreach(UILabel label in _labelRiskBetValues) {
			if(label == null) {
				continue;
			}
			label.text = value;
		}
	}

	public void playAnimBet() {
		_labelRiskBetMtp.playWaitTweenerList();
	}

	public void setTextRiskBetValueWithAnim(string value) {
		setTextRiskBetValue(value);
		playAnimBet();
	}

	public void setRiskBetObjectActive(bool active) {
		_objectRiskBetMtp.gameObject.SetActive(active);
	}

	public void frameInRiskBetObject() {
		// Activation comes before the tween so the frame-in is visible.
		setRiskBetObjectActive(true);
		_objectRiskBetMtp.playStartTweenerList();
	}

	public bool frameOutRiskBetObject(System.Action frameInSkillWindow = null) {
		bool returnValue = false;

		// Returning false means no frame-out was started and the caller's callback was not
		// registered, so it will not fire.
		if(_objectRiskBetMtp.gameObject.activeSelf == false) {
			return returnValue;
		}

		returnValue = true;

		//フレームアウト時にフレームインのデリゲート登録
		if(frameInSkillWindow != null) {
			// Registered ahead of frameInSkillName, so it is earlier in the list that
			// frameInSkillName then clears.
			_objectRiskBetMtp.onEndTweenerFinished.Add(new EventDelegate(() => { frameInSkillWindow(); } ));
		}
		// Clearing the list here also removes the deactivate step from Start, so later frame-outs
		// rely on these per-call registrations.
		_objectRiskBetMtp.onEndTweenerFinished.Add(new EventDelegate(this.frameInSkillName));
		_objectRiskBetMtp.playEndTweenerList();

		return returnValue;
	}

	public void playLuckUpAnim() {
		// The object is activated first because Start leaves it inactive.
		_luckUpMtp.gameObject.SetActive(true);
		_luckUpMtp.playStartTweenerList();
	}

	public void frameInSkillName() {
		_objectRiskBetMtp.onEndTweenerFinished.Clear();
		setRiskBetObjectActive(false);
	}

	public override void setParam(AbstractPrefabParam prefabParam) {
		// A null or differently typed parameter is ignored.
		BattleRiskBetObjectParam param = prefabParam as BattleRiskBetObjectParam;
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
		initRiskBetObjects();
	}

	//==============================
	// private関数
	//==============================
	private void initRiskBetObjects() {
		Sys.assert(_labelRiskBetValues != null, "Risk Bet Label is null.");
		Sys.assert(_objectRiskBetMtp != null, "Object Risk Bet Anim Player is null.");
		Sys.assert(_labelRiskBetMtp != null, "Label Risk Bet Anim Player is null.");
		Sys.assert(_luckUpMtp != null, "Luck Up Anim Player is null.");
		
		// Labels start at "0" until a bet value is set.
		setTextRiskBetValue("0");
		setRiskBetObjectActive(false);
		_objectRiskBetMtp.onEndTweenerFinished.Add(new EventDelegate(this.onEndFrameOutRiskBetObject));
		_luckUpMtp.gameObject.SetActive(false);
	}

	private void onEndFrameOutRiskBetObject() {
		setRiskBetObjectActive(false);
		return;
	}
}
