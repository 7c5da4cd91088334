/*
 * Runs the center panel: its tweens, the loading bar, and screen taps forwarded to the owning
 * FirstLoadUI. setParam stores the param and anchors each listed widget to the param's four anchor
 * points. FirstLoadUI supplies the bar's getters, then starts and ends the bar.
 */
using UnityEngine;

public class FirstLoadUICenterObject : AbstractPrefab, IFirstLoadUIObject {
	[SerializeField]
	private TweenersPlayer _player = null;
	[SerializeField]
	private CommonLoadingBar _loadingBar = null;
	[SerializeField]
	private UIWidget[] _anchoredObj = null;

	private FirstLoadUICenterObjectParam _param = null;

	public void playStart() {
		_player.playStartTweenerList();
	}
	public void playEnd() {
		_player.playEndTweenerList();
	}
	public void initLoadingBar(CommonLoadingBar.GetCount getCur, CommonLoadingBar.GetCount getMax, CommonLoadingBar.GetCount getPer) {
		_loadingBar.init(getCur, getMax, getPer);
	}
	public void startBar() {
		_loadingBar.start();
	}
	public void endBar() {
		_loadingBar.end();
	}
	public void touchScreen() {
		// This needs setParam to have received a FirstLoadUICenterObjectParam; until then _param
		// is null.
		_param.ui.onClickNextWords();
	}
	public override void setParam(AbstractPrefabParam prefabParam) {
		base.setParam(prefabParam);
		FirstLoadUICenterObjectParam param = prefabParam as FirstLoadUICenterObjectParam;
		if(param == null) {
			return;
		}
		_param = param;
		foreach(UIWidget w in _anchoredObj) {
			w.setAncher(param.leftAnchor, param.rightAnchor, param.bottomAnchor, param.topAnchor);
		}
	}
	// Use this for initialization
	void Start () {
		Sys.assert(_player != null, "player is null.");
		Sys.assert(_loadingBar != null, "loadingBar is null.");
	}
}
