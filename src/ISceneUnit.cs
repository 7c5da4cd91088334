/*
 * Scene unit that pairs a GameObject with its AbstractUnit.
 */
using UnityEngine;
public interface ISceneUnit
{
	GameObject obj	{ get; }
	AbstractUnit unit	{ get; }
}
