/*
 * Gacha scene services: camera, box, camera target, world root, setFar3d and effect removal.
 */
using UnityEngine;

public interface IGachaScene
{
	GachaCamera cameraCtrl { get; }
	GachaBox boxCtrl { get; }
	Transform cameraTarget { get; }
	GameObject worldRoot { get; }
	void setFar3d( GameObject go );
	void removeEffects();
}
