/*
 * Kicks an effect from a directly referenced prefab by handing it, with the inherited parameters
 * and delay, to the EffectManager singleton; copy also takes the prefab reference.
 */
using UnityEngine;
using System;

/** @brief エフェクト起動クラス */
public class EffectKicker : AbstractEffectKicker
{
	///////////////////////////////////////////////
	//	property
	
	[SerializeField]
	protected GameObject _effect = null;
	public GameObject effect{
		get{
			return _effect;
		}
	}
	
	///////////////////////////////////////////////
	//	public
	
	public override IHandle kick(Transform parent){
		// With no prefab assigned nothing is emitted and callers receive a null handle.
		if(_effect == null)
			return null;

		return SingletonBaseWithGameObject<EffectManager>.getInstance().emit(_effect, parent, _param, _delay);
	}

	public override IHandle kick(Transform parent, Action<AbstractEffect> preEmit, Action onFinished){
		if(_effect == null)
			return null;

		return SingletonBaseWithGameObject<EffectManager>.getInstance().emit(_effect, parent, preEmit, onFinished, _param, _delay);
	}
	
	public override void copy(AbstractEffectKicker from){
		base.copy(from);

		var effectKicker = from as EffectKicker;
		// A source of another kicker type copies only the base fields; the prefab stays.
		if(effectKicker == null)
			return;
		
		_effect = effectKicker.effect;
	}
}
