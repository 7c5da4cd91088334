/*
 * Game-main controller that also returns scene units for a point id that defaults to 0.
 */
using System.Collections.Generic;

public interface IGameMainUnitController : IGameMainController
{
	List<ISceneUnit> getUnits( uint pointId = 0 );
}
