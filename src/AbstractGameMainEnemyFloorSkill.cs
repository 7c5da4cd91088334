/// <summary>
/// Base for enemy floor skills: it keeps the non-null skill data, and subclasses queue each use as
/// tasks. addCutInTasks records the handle of the "TrapComment" cut-in while it plays, so destroy
/// can stop it.
/// </summary>
public abstract class AbstractGameMainEnemyFloorSkill
{
	public const int TRIGGER_PER_MAX = 100;

	protected AbstractEnemyFloorSkill _data;
	protected IHandle _cutInHdl;

	public AbstractGameMainEnemyFloorSkill(AbstractEnemyFloorSkill data)
	{
		Sys.assert(data != null, "data is null.");
		_data = data;
	}

	public AbstractEnemyFloorSkill data { get { return _data; } }

	public abstract bool addEnemyFloorSkillTasks(TaskSystem.Tasks tasks, GameMainScene scene, GameMainEnemyUnit eUnit);

	public virtual void destroy()
	{
		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		if (effMgr != null && _cutInHdl != null)
		{
			effMgr.stop(_cutInHdl);
			_cutInHdl = null;
		}
	}

	protected bool addCutInTasks(TaskSystem.Tasks tasks, GameMainScene scene, System.Action<EventCutIn> preEmit, TaskSystem.Tasks amongTasks)
	{
		GameMainSceneUtils.addCutInTasks(tasks, scene, "TrapComment", preEmit, amongTasks, null, (hdl) =>
		{
			_cutInHdl = hdl;
		});

		// This runs after the cut-in tasks, so a finished cut-in leaves no handle for destroy to
		// stop.
		tasks.Add(new Task(() =>
		{
			_cutInHdl = null;
		}));

		return true;
	}
}
