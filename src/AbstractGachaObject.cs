/*
 * Loads one prefab asynchronously, using the path type and path that each subclass supplies, then
 * instantiates it, hands it to the scene's far 3D setup and attaches an animation event receiver.
 * init starts the load and isLoaded polls the handle. destroy clears marking effects, destroys the
 * instance, then releases the handle.
 */
using System;
using UnityEngine;

public abstract class AbstractGachaObject : IGachaObjectController {

	private GameObject _obj = null;
	private Animator _anim = null;
	private AnimEventReceiver _bodyReceiver = null;
	private IHandle _hdl = null;

	public GameObject obj {
		get { return _obj; }
	}
	public Animator anim {
		get { return _anim; }
	}
	public AnimEventReceiver bodyReceiver {
		get { return _bodyReceiver; }
	}

	protected abstract PathDef.TYPE pathType { get; }
	protected abstract string objPath { get; }

	public void init(IGachaScene scene) {
		this.load(scene);
	}
	public void update() {}
	public void destroy() {
		// This requires the load callback to have run, because _bodyReceiver and _obj are only
		// assigned inside it.
		_bodyReceiver.removeMarkingEffects();
		UnityEngine.Object.Destroy(_obj);
		this.unload();
	}
	public bool isLoaded() {
		// A null handle means load was never called, so the object counts as not loaded.
		if(_hdl == null) {
			return false;
		}
		return SingletonBaseWithGameObject<ResourceManager>.getInstance().isLoaded(_hdl);
	}

	private void load(IGachaScene scene) {
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		_hdl = rm.loadAsync<GameObject>(
			this.pathType,
			this.objPath,
			(prefab)=>{
				_obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
				scene.setFar3d(_obj);
				_anim = _obj.GetComponent<Animator>();
				_bodyReceiver = _obj.AddComponent<AnimEventReceiver>();
				_bodyReceiver.worldRoot = scene.worldRoot;
			},
			ResourceManager.IMPORTANCE.HIGH,
			NetworkRequest.PRIORITY.HIGH,
			false
		);
	}
	private void unload() {
		if(_hdl == null) {
			return;
		}
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// If the manager instance is gone, the release is skipped.
		if(rm == null) {
			return;
		}
		rm.unload(_hdl);
	}
}
