/*
 * Ranking board UI contract with a load flag and an end call.
 */
using UnityEngine;

public interface IRankingBoardUIObject
{
	bool isLoaded { get; }
	void end();
}
