/*
 * Runs the battle cockpit's proceed button: showing and hiding it through a tween player,
 * relabelling it, and sending clicks to the cockpit. Start hides the button, runs the ARIA
 * tutorial each time the frame-in tween ends, and deactivates the button when the frame-out tween
 * ends. The end-tween callback list is shared state. frameInSkillName resets it to just the
 * deactivate step, and onEndFrameOutProceedButton appends to it or empties it. init must supply
 * the cockpit before a click or an end callback reads it.
 */
using UnityEngine;

public class BattleObjectController : AbstractPrefab, IBattleCockpitPrefab {
	[SerializeField] private TweenersPlayer _proceedButtonMtp = null;
	[SerializeField] private UILabel _labelProceedButton = null;

	private BattleCockpit _battleCockpit = null;

	/// <summary>
	/// This prefab exposes no cockpit buttons.
	/// </summary>
	public BattleCockpit.Button[] battleCockpitButtons {
		get {
			return null;
		}
	}

	public void init(BattleCockpit cockpit) {
		_battleCockpit = cockpit;
	}

	public void onClickProceedButton() {
		UIInteractionUtils.clickDecideButtonProc(
			() => {
				return _battleCockpit.selectProceedButton();
			},
			null, null,
			SoundDef.SE_COMMON.START_BUTTON,
			SoundDef.SE_COMMON.DECIDE, SoundDef.SE_COMMON.DECIDE
		);
	}

	public void setProceedButtonActive(bool active) {
		_proceedButtonMtp.gameObject.SetActive(active);
	}

	public void frameInProceedButton() {
		// The object is reactivated first because the frame-out callback deactivates it, and a
		// tween on an inactive object would not be seen.
		setProceedButtonActive(true);
		_proceedButtonMtp.playStartTweenerList();
	}

	public void frameOutProceedButton() {
		_proceedButtonMtp.playEndTweenerList();
	}

	public void setLabelProceedButton(string name) {
		_labelProceedButton.text = name;
	}

	public void frameInSkillName() {
		// Clear drops every end callback, including ones appended by onEndFrameOutProceedButton.
		// The deactivate step is then re-added so the next frame-out still hides the button.
		_proceedButtonMtp.onEndTweenerFinished.Clear();
		_proceedButtonMtp.onEndTweenerFinished.Add(new EventDelegate(this.onEndFrameOutProceedButtonInit));
		return;
	}

	public void onEndFrameOutProceedButton(System.Action frameInSkillName) {
		// While the cockpit shows the risk bet, the list is emptied, so nothing runs when the
		// frame-out ends, not even the deactivate step.
		if(_battleCockpit.isDispRiskBet == true) {
			_proceedButtonMtp.onEndTweenerFinished.Clear();
			return;
		}
		// Appended after callbacks already in the list. Nothing here removes it, so it stays until
		// frameInSkillName or the risk-bet branch clears the list.
		_proceedButtonMtp.onEndTweenerFinished.Add(new EventDelegate(() => { frameInSkillName(); }));
	}

	public void onEndFrameOutProceedButtonInit() {
		_proceedButtonMtp.gameObject.SetActive(false);
	}

	public override void setParam(AbstractPrefabParam prefabParam) {}

	//==============================
	// Unityのメソッド
	//==============================
	private void Start() {
		initProceedObjects();
	}

	//==============================
	// private関数
	//==============================
	private void initProceedObjects() {
		Sys.assert(_proceedButtonMtp != null, "Proceed Button Anim Player is null.");

		// The button starts hidden; frameInProceedButton is what brings it back.
		setProceedButtonActive(false);

		// This fires on every finished frame-in, not only the first.
		_proceedButtonMtp.onStartTweenerFinished.Add(new EventDelegate(() => {
			NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.ARIA, null);
		}));
		_proceedButtonMtp.onEndTweenerFinished.Add(new EventDelegate(this.onEndFrameOutProceedButtonInit));
	}
}
