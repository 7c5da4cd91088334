/*
 * Holds the camera, box and background controllers in one array and fans init, update, destroy,
 * load checks and effect removal out to each of them in array order.
 */
using UnityEngine;
using System;

public class GachaObjectController {

	/// <summary>
	/// The enum order must match the array order in the constructor, because the typed getters
	/// index by these values.
	/// </summary>
	private enum CONTROLLER {
		CAMERA,
		BOX,
		BG,
	}

	private IGachaObjectController[] _controllers = null;

	public GachaObjectController(GameObject camera) {
		_controllers = new IGachaObjectController[] {
			new GachaCamera(camera),
			new GachaBox(),
			new GachaBg(),
		};
	}
	public GachaCamera cameraCtrl {
		get { return _controllers[(int)CONTROLLER.CAMERA] as GachaCamera; }
	}
	public GachaBox boxCtrl {
		get { return _controllers[(int)CONTROLLER.BOX] as GachaBox; }
	}
	public GachaBg bgCtrl {
		get { return _controllers[(int)CONTROLLER.BG] as GachaBg; }
	}
	
	public void init(IGachaScene scene) {
		forEach((ctrl)=>{
			ctrl.init(scene);
		});
	}
	public void update() {
		forEach((ctrl)=>{
			ctrl.update();
		});
	}
	public void destroy() {
		forEach((ctrl)=>{
			ctrl.destroy();
		});
	}
	/// <summary>
	/// True only if every controller reports loaded. Each one is still checked after the first
	/// failure.
	/// </summary>
	public bool isLoaded() {
		bool isLoaded = true;
		forEach((ctrl)=>{
			if(ctrl.isLoaded()) {
				return;
			}
			isLoaded = false;
		});
		return isLoaded;
	}
	public void removeEffects() {
		forEach((ctrl)=>{
			var receiver = ctrl.bodyReceiver;
			// The camera has no body receiver, so it is skipped.
			if(receiver == null) {
				return;
			}
			receiver.removeMarkingEffects();
		});
	}

	private void forEach(Action<IGachaObjectController> proc) {
		if(_controllers == null) {
			return;
		}
		if(proc == null) {
			return;
		}
		foreach(IGachaObjectController ctrl in _controllers) {
			proc(ctrl);
		}
	}
}
