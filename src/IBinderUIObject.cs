/*
 * Binder UI contract: load flag, an end call and BinderUI buttons.
 */
using UnityEngine;

public interface IBinderUIObject
{
	bool isLoaded { get; }
	void end();
	BinderUI.Button[] buttons { get; }
}
