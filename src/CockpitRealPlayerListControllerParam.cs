/*
 * Holds the game scene and cockpit references that CockpitRealPlayerListController reads, exposed
 * read-only and set through serialization.
 */
using System.Runtime;
using UnityEngine;

///	@file CockpitRealPlayerListControllerParam.cs
public class CockpitRealPlayerListControllerParam : AbstractPrefabParam
{ 
	#region variables

	[SerializeField] 
	private GameMainScene _scene;	
	[SerializeField] 
	private GameMainCockpit _cockpit;

	#endregion

	#region properties
	public GameMainScene scene { get { return _scene; } }
	public GameMainCockpit cockpit { get { return _cockpit; } }
	#endregion
}
