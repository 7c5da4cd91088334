/*
 * Bonus cell for the mission list that marks the current reward with an icon or, when it is not
 * current, tints the labels. The base updateView runs first, so text and layout are set before
 * this class applies colors.
 */
using UnityEngine;

public class MissionListBonusCell : MissionDialogBonusCell
{
	//	Property
	[SerializeField]
	private UIWidget _curRewardIcon = null;

	private bool _curReward = false;
	public bool curReward
	{
		// Write-only; it takes effect on the next updateView.
		set { _curReward = value; }
	}

	[SerializeField]
	private Color _unSelectedGreen = Color.green;


	//	Method
	protected override void Start()
	{
		base.Start();
		Sys.assert(_curRewardIcon != null, "curRewardIcon is null.");
	}


	protected override void updateView()
	{
		base.updateView();

		if (_curReward)
		{
			_curRewardIcon.gameObject.SetActive(true);
		}
		else
		{
			_rewardName.color = _unSelectedGreen;
			_rewardCount.color = _unSelectedGreen;
			_addRewardDesc.color = Color.gray;
			_statusUpIcon.color = Color.gray;
		}

	}
}
