/*
 * Wraps an existing camera GameObject instead of loading one. init adds an Animator and a
 * target-aim component, so startAnim, setSpeed and setTarget need init first. Nothing is loaded,
 * so isLoaded is always true, destroy does nothing and there is no body receiver.
 */
using UnityEngine;

public class GachaCamera : IGachaObjectController {

	private const int BASE_ANIM_LAYER = 0;

	private GameObject _obj = null;
	private Animator _anim = null;
	private CameraTargetAim _targetAnim = null;

	public GameObject obj {
		get { return _obj; }
	}
	public Animator anim {
		get { return _anim; }
	}
	public AnimEventReceiver bodyReceiver {
		get { return null; }
	}

	public GachaCamera(GameObject camera) {
		this._obj = camera;
	}
	
	public void init(IGachaScene gachaScene) {
		Sys.assert(_obj != null, "Camera go is null.");
		_anim = _obj.AddComponent<Animator>();
		_targetAnim = _obj.AddComponent<CameraTargetAim>();
	}
	public void update() {}
	public void destroy() {}
	public bool isLoaded() {
		return true;
	}
	public void startAnim(RuntimeAnimatorController animCtrl, float startPoint = 0f, float animSpeed = 1f) {
		_anim.runtimeAnimatorController = animCtrl;
		_anim.speed = animSpeed;
		// Replays the current state of the new controller on the base layer from a normalized
		// start point, e.g. 0.5 starts halfway through.
		_anim.Play(_anim.GetCurrentAnimatorStateInfo(BASE_ANIM_LAYER).nameHash, BASE_ANIM_LAYER, startPoint);
	}
	public void setSpeed(float speed) {
		_anim.speed = speed;
	}
	public void setTarget(Transform target) {
		_targetAnim.target = target;
	}
}
