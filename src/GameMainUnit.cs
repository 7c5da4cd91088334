/*
 * Holds the four unit controllers in one array indexed by TYPE, and forwards init, update, destroy
 * and the loading calls to each controller in that order. The query methods gather units from one
 * controller or from all of them, and can leave out dead units. Subclasses replace controllers by
 * overriding createControllers, which the constructor calls.
 */
using System.Collections.Generic;

public class GameMainUnit : IGameMainController
{
	/// <summary>
	/// Each value is also an index into _controllers, so this order must match the array that
	/// createControllers builds.
	/// </summary>
	public enum TYPE
	{
		PLAYER = 0,
		REAL,
		ELIMINATOR,
		ENEMY,
	}

	protected GameMainScene _scene;
	protected IGameMainUnitController[] _controllers;

	public GameMainUnit()
	{
		_controllers = createControllers();
	}

	public GameMainScene scene { get { return _scene; } }
	public GameMainPlayer playerCtrl { get { return _controllers[(int)TYPE.PLAYER] as GameMainPlayer; } }
	public GameMainRealPlayer realCtrl { get { return _controllers[(int)TYPE.REAL] as GameMainRealPlayer; } }
	public GameMainEliminator eliCtrl { get { return _controllers[(int)TYPE.ELIMINATOR] as GameMainEliminator; } }
	public GameMainEnemy enemyCtrl { get { return _controllers[(int)TYPE.ENEMY] as GameMainEnemy; } }

	public void init(GameMainScene scene)
	{
		_scene = scene;
		foreach (IGameMainUnitController c in _controllers)
		{
			c.init(scene);
		}
	}

	public void update()
	{
		foreach (IGameMainUnitController c in _controllers)
		{
			c.update();
		}
	}

	public void destroy()
	{
		foreach (IGameMainUnitController c in _controllers)
		{
			c.destroy();
		}
	}

	/// <summary>
	/// Reports finished only when every controller has finished; the first controller still loading
	/// ends the check.
	/// </summary>
	public bool isFinishedLoading()
	{
		foreach (IGameMainUnitController c in _controllers)
		{
			if (c.isFinishedLoading() == false)
			{
				return false;
			}
		}

		return true;
	}

	public void onLoaded()
	{
		foreach (IGameMainUnitController c in _controllers)
		{
			c.onLoaded();
		}
	}

	public List<ISceneUnit> getUnits(TYPE type, uint pointId = 0)
	{
		// Returns the controller's own list with no null or empty check, unlike the overload that
		// merges all controllers.
		return _controllers[(int)type].getUnits(pointId);
	}

	public List<ISceneUnit> getLivingUnits(TYPE type, uint pointId = 0)
	{
		List<ISceneUnit> units = _controllers[(int)type].getUnits(pointId);
		List<ISceneUnit> ret = new List<ISceneUnit>();
		units.ForEach(u =>
		{
			if (u.unit.isDead() == false)
			{
				ret.Add(u);
			}
		});
		return ret;
	}

	public List<ISceneUnit> getUnits(uint pointId = 0)
	{
		// Controllers that return null or empty lists are skipped; the others are appended in TYPE
		// order.
		List<ISceneUnit> result = new List<ISceneUnit>();
		foreach (IGameMainUnitController unitController in _controllers)
		{
			List<ISceneUnit> tmpUnits = unitController.getUnits(pointId);
			if (tmpUnits == null || tmpUnits.Count <= 0)
			{
				continue;
			}

			result.AddRange(tmpUnits);
		}

		return result;
	}

	public List<ISceneUnit> getLivingUnits(uint pointId = 0)
	{
		List<ISceneUnit> units = getUnits(pointId);
		List<ISceneUnit> ret = new List<ISceneUnit>();
		units.ForEach(u =>
		{
			if (u.unit.isDead() == false)
			{
				ret.Add(u);
			}
		});
		return ret;
	}

	protected virtual IGameMainUnitController[] createControllers()
	{
		IGameMainUnitController[] ret = new IGameMainUnitController[]
		{
			new GameMainPlayer(),
			new GameMainRealPlayer(),
			new GameMainEliminator(),
			new GameMainEnemy(),
		};

		// Checks that the array has exactly one controller per TYPE value.
		Sys.assert(ret.Length == EnumExtension.Length<TYPE>(), "Controllers length is invalid in GameMainUnit.");

		return ret;
	}
}
