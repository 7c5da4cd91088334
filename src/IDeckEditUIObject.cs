/*
 * Deck-edit UI contract: load flag, frameIn, frameOut, undisp, end and DeckEditUI buttons.
 */
using UnityEngine;

public interface IDeckEditUIObject
{
	bool isLoaded { get; }
	void frameIn();
	void frameOut();
	void undisp();
	void end();
	DeckEditUI.Button[] buttons { get; }
}
