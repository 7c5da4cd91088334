/*
 * Emits one named effect through EffectManager and finishes when the manager reports that the
 * effect ended. init resets the end flag and emits with the stored pack type, path, parent,
 * parameters and delay. The emit callback tints the effect, and the finish callback sets the flag
 * that update polls. Fields are protected so ScreenEffectTask can reuse this state with a
 * different emit.
 */
using UnityEngine;

/// <summary>
/// エフェクトを1回再生するタスク.
/// エフェクトの再生終了を判定するだけ.
/// </summary>
public class OneShotEffectTask : ITask {
	//--------------------------------------------------------------
	protected PathDef.PACK_TYPE _type = PathDef.PACK_TYPE.MAX;
	protected string _effPath = string.Empty;
	protected Transform _parent = null;
	protected AbstractEffect.Param _effParam = null;
	protected float _delay = 0f;
	protected bool _effEnd = false;
	protected Color _effColor = Color.white;

	//--------------------------------------------------------------

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public OneShotEffectTask(
		PathDef.PACK_TYPE type
		,string effPath
		,Transform parent
		,AbstractEffect.Param effParam = null
		,float delay = 0f
		,Color effColor = new Color()
		)
	{
		_type = type;
		_parent = parent;
		_effPath = effPath;
		_effParam = effParam;
		_delay = delay;

		// effColorのデフォルト値がClear(0,0,0,0).
		if( effColor == Color.clear ) effColor = Color.white;

		_effColor = effColor;
	}

	//--------------------------------------------------------------

	public virtual void init()
	{
		EffectManager em = EffectManager.instance;
		// Without an EffectManager nothing is emitted and _effEnd stays false, so update keeps
		// returning RUNNING.
		if( em != null ) {
			_effEnd = false;
			em.emitByName(_type, _effPath, _parent, onEmit, () => { _effEnd = true; }, _effParam, delay:_delay );
		}
	}

	public virtual TaskSystem.RESULT update()
	{
		if( _effEnd ) {
			return TaskSystem.RESULT.SUCCESS;
		}
		return TaskSystem.RESULT.RUNNING;
	}

	public virtual void end()
	{
	}

	private void onEmit( AbstractEffect eff )
	{
		eff.setColor(_effColor);
	}
}
