/*
 * Gacha UI contract: load flag, frameIn, frameOut and undisp.
 */
using UnityEngine;

public interface IGachaUIObject
{
	bool isLoaded { get; }
	void frameIn();
	void frameOut();
	void undisp();
}
