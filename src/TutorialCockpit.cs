/// <summary>
/// Tutorial cockpit that keeps GameMainCockpit's behaviour and adds nothing.
/// </summary>
public class TutorialCockpit : GameMainCockpit
{
	public TutorialCockpit()
	{
	}
}
