/*
 * Starts effect instances and tracks each through a handle kept in _handles. Path requests load
 * the prefab through ResourceManager before the shared delay, instantiate and emit coroutine;
 * prefab requests enter it directly. Being in _handles marks a handle live: stopping removes it so
 * a pending emit is skipped, and the effect's finish callback removes it after playback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/** エフェクトを発生させる */
public class EffectManager : SingletonBaseWithGameObject<EffectManager>
{
	///////////////////////////////////////////////
	//	property
	
	class Handle : IHandle{
		AbstractEffect _effect = null;
		public Handle(){}
		public AbstractEffect effect{
			get{
				return _effect;
			}
			set{
				_effect = value;
			}
		}
	}

	///////////////////////////////////////////////
	//	public

	public IHandle emit(string effectPath, Transform parent, AbstractEffect.Param effectParam = null, float delay = 0.0f){
		return emit(effectPath, parent, null, null, effectParam, delay);
	}

	public IHandle emit(string effectPath, Transform parent, Action<AbstractEffect> preEmit, Action onFinished = null, AbstractEffect.Param effectParam = null, float delay = 0.0f){
		Handle h = null;
		h = new Handle();
		_handles.Add(h);
		// The handle is returned at once, before load and delay finish, so getEffect on it can
		// return null for a while.
		StartCoroutine(tryLoadAndEmit(effectPath, parent, preEmit, onFinished, effectParam, delay, h));
		return h;
	}

	public IHandle emit(GameObject effectPrefab, Transform parent, AbstractEffect.Param effectParam = null, float delay = 0.0f){
		return emit(effectPrefab, parent, null, null, effectParam, delay);
	}

	public IHandle emit(GameObject effectPrefab, Transform parent, Action<AbstractEffect> preEmit, Action onFinished = null, AbstractEffect.Param effectParam = null, float delay = 0.0f){
		Sys.assert(effectPrefab != null, "effectPrefab is null.");
		Handle h = null;
		h = new Handle();
		_handles.Add(h);
		StartCoroutine(emitDelay(effectPrefab, parent, preEmit, onFinished, effectParam, delay, h));
		return h;
	}
	
	public void stopEmit(IHandle h){
		stopEffect(h, eff=>eff.stopEmit());
	}

	public void stop(IHandle h){
		stopEffect(h, eff=>eff.stop());
	}

	public AbstractEffect getEffect(IHandle h){
		if(h == null)
			return null;

		// Handles from elsewhere fail the assertion; a handle that has finished or been stopped
		// returns null.
		Sys.assert(h is Handle, "effect handle is not EffectManager.Handle.");
		Handle effectHandle = h as Handle;
		if(!_handles.Contains(effectHandle))
			return null;
		return effectHandle.effect;
	}

	///////////////////////////////////////////////
	//	private

	List<Handle> _handles = new List<Handle>();

	IEnumerator tryLoadAndEmit(string effectPath, Transform parent, Action<AbstractEffect> preEmit, Action onFinished, AbstractEffect.Param effectParam, float delay, Handle h){
		// 再生終了後に呼ぶ関数をあらかじめ作っておく
		Action end = ()=>{
			if(onFinished != null)
				onFinished();
		};
		
		// load
		GameObject effect = null;
		var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		
		if(!rm.tryGetResource<GameObject>(effectPath, out effect)){
			end();
			yield break;
		}
		
		// The inner coroutine is stepped by hand and its yields passed on, so the WaitForSeconds
		// delay still reaches Unity's scheduler.
		var itr = emitDelay(effect, parent, preEmit, end, effectParam, delay, h);
		while(itr.MoveNext())yield return itr.Current;
	}

	IEnumerator emitDelay(GameObject effectPrefab, Transform parent, Action<AbstractEffect> preEmit, Action onFinished, AbstractEffect.Param effectParam, float delay, Handle h){
		// 遅延処理
		if(0.0f < delay)yield return new WaitForSeconds(delay);
		
		// effectを複製
		var effect = Instantiate(effectPrefab) as GameObject;
		Sys.assert(effect != null, "effect instantiate failed.");
		effect.SetActive(false);
		
		// emit
		var eff = effect.GetComponent<AbstractEffect>();
		Sys.assert(eff != null, "effect not include AbstractEffect Component. effect name : "+effect.name);
		eff.init(transform, parent, effectParam);
		h.effect = eff;
		
		//途中で削除されている場合は、ここでemitしない
		if(_handles.Contains(h)){
			effect.SetActive(true);
			
			// 発生前前処理
			if(preEmit != null)
				preEmit(eff);
			
			// あとは更新処理に任せる
			eff.emit(()=>{
				if(onFinished != null)
					onFinished();
				
				// Clearing the effect and dropping the handle on finish makes later getEffect and
				// stop calls on it no-ops.
				h.effect = null;
				_handles.Remove(h);
			});
		}
	}

	void stopEffect(IHandle h, Action<IEffect> stopAct){
		if(h == null)
			return;
		// Null during delay or load; the handle is then dropped so the pending emit is skipped.
		var eff = getEffect(h);
		if(eff == null){
			_handles.Remove(h as Handle);
			return;
		}

		Handle handle = h as Handle;
		// The handle is removed before stopAct runs, so the effect's own finish callback later
		// finds nothing left to remove.
		_handles.Remove(handle);

		if(stopAct != null)
			stopAct(eff);

		handle.effect = null;
	}
}
