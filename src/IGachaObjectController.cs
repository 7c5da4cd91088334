/*
 * Gacha object controller: GameObject, Animator and receiver, with an init-update-destroy
 * lifecycle and a load check.
 */
using UnityEngine;

public interface IGachaObjectController
{
	GameObject obj { get; }
	Animator anim { get; }
	AnimEventReceiver bodyReceiver { get; }

	void init( IGachaScene scene );
	void update();
	void destroy();
	bool isLoaded();
}
