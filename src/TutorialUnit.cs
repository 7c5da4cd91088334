/// <summary>
/// Tutorial GameMainUnit that builds the same controllers in the same TYPE order, except that
/// TutorialRealPlayer fills the real-player slot.
/// </summary>
public class TutorialUnit : GameMainUnit
{
	public TutorialUnit()
	{
	}

	protected override IGameMainUnitController[] createControllers()
	{
		IGameMainUnitController[] ret = new IGameMainUnitController[]
		{
			new GameMainPlayer(),
			new TutorialRealPlayer(),
			new GameMainEliminator(),
			new GameMainEnemy(),
		};

		Sys.assert(ret.Length == EnumExtension.Length<TYPE>(), "Controllers length is invalid in TutorialUnit.");

		return ret;
	}
}
