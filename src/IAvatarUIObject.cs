/*
 * Avatar UI contract: load flag, frameIn, frameOut, undisp and AvatarUI buttons.
 */
using UnityEngine;

public interface IAvatarUIObject
{
	bool isLoaded { get; }
	void frameIn();
	void frameOut();
	void undisp();
	AvatarUI.Button[] buttons { get; }
}
