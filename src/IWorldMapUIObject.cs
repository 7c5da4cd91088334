/*
 * World-map UI contract: load flag, frameIn, frameOut, undisp, end and WorldMapUI buttons.
 */
using UnityEngine;

public interface IWorldMapUIObject
{
	bool isLoaded { get; }
	void frameIn();
	void frameOut();
	void undisp();
	void end();
	WorldMapUI.Button[] buttons { get; }
}
