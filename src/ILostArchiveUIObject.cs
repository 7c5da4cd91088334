/*
 * Lost-archive UI contract: load flag, frameIn, frameOut and undisp.
 */
using UnityEngine;

public interface ILostArchiveUIObject
{
	bool isLoaded { get; }
	void frameIn();
	void frameOut();
	void undisp();
}
