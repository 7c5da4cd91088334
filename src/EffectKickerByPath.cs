/*
 * Kicks an effect named by a resource path, which EffectManager loads before emitting; the path is
 * also settable from code, and copy takes it from another path kicker.
 */
using UnityEngine;
using System;

/** @brief エフェクト起動クラス */
public class EffectKickerByPath : AbstractEffectKicker
{
	///////////////////////////////////////////////
	//	property
	
	[SerializeField]
	protected string _path = null;
	public string path{
		get{
			return _path;
		}
		set{
			_path = value;
		}
	}
	
	///////////////////////////////////////////////
	//	public
	
	public override IHandle kick(Transform parent){
		// A null or empty path yields a null handle and no load is attempted.
		if(string.IsNullOrEmpty(_path))
			return null;
		
		return SingletonBaseWithGameObject<EffectManager>.getInstance().emit(_path, parent, _param, _delay);
	}
	
	public override IHandle kick(Transform parent, Action<AbstractEffect> preEmit, Action onFinished){
		if(string.IsNullOrEmpty(_path))
			return null;

		return SingletonBaseWithGameObject<EffectManager>.getInstance().emit(_path, parent, preEmit, onFinished, _param, _delay);
	}
	
	public override void copy(AbstractEffectKicker from){
		base.copy(from);
		
		// Non-path sources copy only the base fields, leaving the path unchanged.
		var effectKicker = from as EffectKickerByPath;
		if(effectKicker == null)
			return;
		
		_path = effectKicker.path;
	}
}
