/*
 * Shows the current character's remaining steps and step maximum from its dungeon play data,
 * refreshing both labels every frame in Update. The display object starts hidden in Start and is
 * shown or hidden through setActive. The labels keep updating even while it is hidden.
 */
using UnityEngine;

/**
 * 残り歩数表示機
 */
public class StepController : AbstractPrefab, IGameMainCockpitPrefab
{
	[SerializeField]
	private GameObject _stepObject; // 表示用UIオブジェクト
	[SerializeField]
	private UILabel _stepLabel; // step
	[SerializeField]
	private UILabel _stepMaxLabel; // stepMax

	public GameMainCockpit.Button[] gameMainCockpitButtons
	{
		get
		{
			// This frame offers no cockpit buttons.
			return null;
		}
	}

	// 隠したりする
	public void setActive(bool active)
	{
		if (_stepObject == null)
		{
			return;
		}
		_stepObject.SetActive(active);
	}

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		StepControllerParam param = prefabParam as StepControllerParam;
		if (param == null)
		{
			return;
		}

		this.transform.localPosition = param.localPosition;
	}

	private void Start()
	{
		this.setActive(false);
	}

	private void Update()
	{

		// Does nothing if either label is unassigned.
		if ((_stepLabel == null) || (_stepMaxLabel == null))
		{
			return;
		}

		PlayerDungeonPlay playerDungeonPlay = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
		_stepLabel.text = playerDungeonPlay.step.ToString();
		_stepMaxLabel.text = playerDungeonPlay.stepMax.ToString();

	}
}
