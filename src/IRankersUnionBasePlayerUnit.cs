/*
 * Base player unit at a place point: GameObject, collider, load flags, update, destroy, unload,
 * click handling, and undisp tasks with a default time of 0.5.
 */
using UnityEngine;

public interface IRankersUnionBasePlayerUnit
{
	GameObject obj	{ get; }
	Collider col	{ get; }
	RankersUnionBaseCharacterPlacePoint	point	{ get; }
	bool isWaitLoading	{ get; }
	bool isLoaded	{ get; }

	void update();
	void destroy();
	void unload();
	void onClick();
	void addUndispTasks( TaskSystem.Tasks tasks, float time = 0.5f );
}
