/*
 * Base for effect kickers: serializes the parameters and delay passed to EffectManager, while
 * subclasses choose the effect source and implement both kick overloads.
 */
using UnityEngine;
using System;

/** @brief エフェクト起動クラス */
public abstract class AbstractEffectKicker : ScriptableObject
{
	///////////////////////////////////////////////
	//	property

	[SerializeField]
	protected AbstractEffect.Param _param = null;
	public AbstractEffect.Param param{
		get{
			return _param;
		}
	}

	[SerializeField]
	protected float _delay = 0.0f;
	public float delay{
		get{
			return _delay;
		}
	}

	///////////////////////////////////////////////
	//	public
	
	public virtual void copy(AbstractEffectKicker from){
		if(from == null)
			return;

		// Parameters are taken through Clone rather than assigned by reference; the delay is a
		// plain value copy.
		_param = from.param.Clone() as AbstractEffect.Param;
		_delay = from.delay;
	}

	public abstract IHandle kick(Transform parent);
	public abstract IHandle kick(Transform parent, Action<AbstractEffect> preEmit, Action onFinished = null);
}
