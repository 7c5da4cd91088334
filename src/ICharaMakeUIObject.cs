/*
 * Chara-make UI contract: load flag, frameIn, frameOut, undisp and CharaMakeUI buttons.
 */
using UnityEngine;

public interface ICharaMakeUIObject
{
	bool isLoaded { get; }
	void frameIn();
	void frameOut();
	void undisp();
	CharaMakeUI.Button[] buttons { get; }
}
