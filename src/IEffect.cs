/*
 * Effect contract: initialize under parent and root transforms, emit with an optional finish
 * callback, stop, tint, and fade through an alpha mode.
 */
using UnityEngine;

public interface IEffect
{
	void init(Transform parent, Transform root, AbstractEffect.Param param = null);
	void emit(System.Action onFinished=null);
	void stopEmit();
	void stop();
	
	void setColor(Color color);
	
	void startAlphaMode();
	void setAlphaRate(float rate);
	void endAlphaMode();
}
