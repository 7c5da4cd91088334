/*
 * Emits a screen effect through EffectManager.emitScreen instead of the base class's named emit,
 * passing the caller's pre-emit hook. The private onFinished sets the inherited end flag that the
 * base update polls, then calls the caller's finish callback. The base constructor gets no effect
 * parameters, and this init uses neither the base colour nor its emit hook.
 */
using UnityEngine;

/// <summary>
/// 画面に被るエフェクトを再生するタスク.
/// </summary>
public class ScreenEffectTask : OneShotEffectTask {
	//--------------------------------------------------------------
	private System.Action<AbstractEffect> _preEmit;
	private System.Action _onFinished;

	//--------------------------------------------------------------
	public ScreenEffectTask(
		PathDef.PACK_TYPE pack,
		string effPath,
		Transform parent,
		System.Action<AbstractEffect> preEmit = null,
		System.Action onFinished = null,
		float delay = 0f
	) : base(pack, effPath, parent, null, delay:delay) {
		_preEmit = preEmit;
		_onFinished = onFinished;
	}

	//--------------------------------------------------------------
	public override void init() {
		EffectManager em = EffectManager.instance;
		if (em != null)
		{
			_effEnd = false;
			// Passes the private onFinished, not _onFinished, so the end flag is set even when no
			// caller callback was given.
			em.emitScreen(_type, _effPath, _parent, _preEmit, onFinished, _delay);
		}
	}

	private void onFinished() {
		_effEnd = true;
		if (_onFinished != null) {
			_onFinished();
		}
	}
}
