/*
 * Shows a sub-mission's name and description and lists its rewards as bonus cells.
 * createRewardScrollview walks master data from the sub-mission to a reward detail that pairs up
 * to five reward ids with values. Each nonzero id names a reward holding up to five type, id and
 * count slots, and each filled slot becomes one cell carrying its detail's value. When no cell is
 * added, the list and the reward heading sprite are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionDialog : AbstractDialog<MissionDialogParam>
{
	//	Const
	private const uint SCROLL_VIEW_OBJ = 3u;

	//	Property
	private MessageWindow _messageWindow;
	public MessageWindow messageWindow
	{
		get { return _messageWindow; }
		set { _messageWindow = value; }
	}


	//	Field
	[SerializeField]
	private UILabel _labelTitle = null;
	[SerializeField]
	private UILabel _labelDesc = null;
	[SerializeField]
	private SavingObjectScrollView _scrollView = null;
	[SerializeField]
	private GameObject _missionDialogBonusCell = null;
	[SerializeField]
	private Vector2 _listAlignmentOffset = Vector2.zero;
	[SerializeField]
	private UISprite _rewardTextSprite = null;
	//	Method
	protected override IEnumerator initDialog()
	{
		Sys.assert(_labelTitle != null, "label Title is null.");
		Sys.assert(_labelDesc != null, "label Desc is null.");
		Sys.assert(_scrollView != null, "scroll View is null.");
		Sys.assert(_missionDialogBonusCell != null, "mission Dialog Bonus Cell is null.");

		_labelTitle.text = param.subMission.m.name;
		_labelDesc.text = param.subMission.m.desc;

		_scrollView.init<MissionDialogBonusCell.Data, MissionDialogBonusCell>(_missionDialogBonusCell, SCROLL_VIEW_OBJ, 1u, UIScrollView.Movement.Vertical);

		createRewardScrollview();

		yield break;
	}


	private void createRewardScrollview()
	{
		var masterMission = SingletonBase<DataManager>.getInstance().masterMission;
		var masterSubMission = masterMission.getSubMission(param.mission.m.missionId, param.subMission.m.subMissionId);
		var masterMissionRewardDetail = masterMission.getMissionRewardDetail(masterSubMission.rewardDetailId);
		var dataCount = 0;

		// The fixed bound indexes rewardIds and values directly, so both arrays must hold at least
		// five entries.
		for (uint i = 0; i < 5; ++i)
		{
			var rewardId = masterMissionRewardDetail.rewardIds[i];
			var value = masterMissionRewardDetail.values[i];

			// A zero id skips only this slot, and later slots are still read; for rewardIds {10,
			// 0, 12, 0, 0}, rewards 10 and 12 are listed.
			if (rewardId == 0)
			{
				continue;
			}

			var masterMissionReward = masterMission.getMissionReward(rewardId);

			for (uint j = 0; j < 5; ++j)
			{
				var type = masterMissionReward.rewardTypes[j];
				var rewardItemId = masterMissionReward.rewardIds[j];
				var rewardItemCount = masterMissionReward.rewardCounts[j];

				// An all-empty slot ends this reward's items, unlike the outer loop, so later
				// slots of the same reward are never read.
				if (type == Treasure.TYPE.NONE && rewardItemId == 0 && rewardItemCount == 0)
				{
					break;
				}

				ITreasureContent reward = Treasure.getTreasureContent(type, rewardItemId);
				// The value comes from detail slot i, so every item of one reward shares it.
				var data = new MissionDialogBonusCell.Data(rewardItemId, rewardItemCount, reward, value);

				_scrollView.addData(data, _listAlignmentOffset);
				++dataCount;
			}
		}

		if (dataCount > 0)
		{
			// Scrolling and layout are reset only after every cell has been added.
			_scrollView.top(0);
			_scrollView.resetPosition();
			_scrollView.reposition();
			_scrollView.refresh();
		}
		else
		{
			_scrollView.gameObject.SetActive(false);
			_rewardTextSprite.gameObject.SetActive(false);
		}
	}

}
