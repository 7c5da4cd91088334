/*
 * Lists the rewards of a cleared sub-mission in a vertical scroll view. The reward set is chosen
 * from the sub-mission's reward detail using the character's encounter reward value. Each filled
 * slot becomes one cell, up to five. The scroll view is hidden before the start animation and
 * shown again, with its layout refreshed, once that animation finishes. This happens only if at
 * least one reward was added.
 */
using UnityEngine;

using System.Collections;

//　ミッションクリア報酬ダイアログ
public class MissionClearBonusDialog : AbstractDialog<MissionClearBonusDialogParam>
{
	/// <summary>
	/// Also the upper bound of the reward slot loop, so the reward arrays need at least this many
	/// entries unless an empty slot ends the loop first.
	/// </summary>
	private	const	uint	SCROLL_VIEW_OBJ	=	5;	// スクロールビューに表示するオブジェクトの合計

	[SerializeField]
	SavingObjectScrollView	_scrollView	= null;
	[SerializeField]
	GameObject							_missionDialogBonusCell	= null;
	/// <summary>
	/// Offset passed with each cell as it is added to the list.
	/// </summary>
	[SerializeField]
	Vector2	_listAlignmentOffset	= Vector2.zero;	//	リストアライメント調整

	protected override IEnumerator initDialog()
	{
		Sys.assert(_scrollView != null, "scroll View is null.");
		Sys.assert(_missionDialogBonusCell != null, "mission Dialog Bonus Cell is null.");

		// スクロールビュー初期化
		_scrollView.init<MissionDialogBonusCell.Data, MissionDialogBonusCell>(
			_missionDialogBonusCell, SCROLL_VIEW_OBJ, 1,
			UIScrollView.Movement.Vertical
		);

		// スクロールビューデータ作成
		createRewardScrollview();

		yield break;
	}

	//  ポップアップを開始演出前に設定
	protected override void preStartAnim()
	{
		base.preStartAnim();
		_scrollView.gameObject.SetActive(false);
	}

	//  報酬のスクロールビューデータ作成
	void createRewardScrollview()
	{
		DataManager dataMng = SingletonBase<DataManager>.getInstance();
		PlayerCharacter charaData	=	dataMng.player.getMine().getCurrentPlayerCharacter();
		MasterSubMissionDetail submissiondata = dataMng.masterMission.getSubMission(param.mission.m.missionId, param.subMission.m.subMissionId);

		// 宝箱要素数設定表の仕様変更
		// 最初の値だけ未配布の整理券数として使用するので
		// 整理券の増加を行わなくした。
		uint encounterSubMissionRewardValue = charaData.playerDungeon.encounterSubMissionRewardValue;

		// The reward id depends on the character's encounter reward value, so one sub-mission can
		// give different reward sets.
		uint rewardId = dataMng.masterMission.getMissionRewardDetail(submissiondata.rewardDetailId).getRewardId(encounterSubMissionRewardValue);

		int	rewardItemCount = 0;
		if(rewardId != (uint)MasterMissionReward.REWARD_ID.NONE)
		{
			// 報酬内部のマスターを取得
			MasterMissionReward rewards = dataMng.masterMission.getMissionReward(rewardId);
			// 報酬取得情報を入力
			for(uint rewardIndex = 0;rewardIndex < SCROLL_VIEW_OBJ;rewardIndex++)
			{
				// A slot with type NONE, an INVALID id and a count of 0 marks the end of the list.
				// With filled slots 0 and 1 and an empty slot 2, two cells are added and the loop
				// stops.
				if(rewards.rewardTypes[rewardIndex] == Treasure.TYPE.NONE &&
					rewards.rewardIds[rewardIndex] == (uint)MasterMissionReward.REWARD_ITEM_ID.INVALID &&
					rewards.rewardCounts[rewardIndex] == 0)
				{
					break;
				}
				// アイテムコンテンツ
				ITreasureContent content = Treasure.getTreasureContent(
					rewards.rewardTypes[rewardIndex],
					rewards.rewardIds[rewardIndex]
				);
				// 表示データ
				MissionDialogBonusCell.Data _data = new MissionDialogBonusCell.Data(
					rewards.rewardIds[rewardIndex],
					rewards.rewardCounts[rewardIndex],
					content,
					encounterSubMissionRewardValue
				);
				//　スクロールビューにデータ追加
				_scrollView.addData(_data, _listAlignmentOffset);
				rewardItemCount++;
			}
		}
		// データがない場合は表示しない
		if(rewardItemCount > 0)
		{
			// スクロールビュー再描画のタイミング
			EventDelegate waitAnimEnd = new EventDelegate(onEndFrameIn);
			// The view is revealed only after the start tweeners finish; with no rewards it stays
			// hidden, as preStartAnim left it.
			this.player.onStartTweenerFinished.Add(waitAnimEnd);
		}
	}

	//  枠開始演出が終了したら、スクロールビュー更新
	void onEndFrameIn()
	{
		// The view is activated first, then scrolled to the top and laid out again with the data
		// added during init.
		_scrollView.gameObject.SetActive(true);
		_scrollView.top(0);
		_scrollView.resetPosition();
		_scrollView.reposition();
		_scrollView.refresh();
	}
}
