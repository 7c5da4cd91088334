/*
 * Fills a detail panel for one lost series and handles its buttons. init looks up the series in
 * master data and hands it to setData, which writes the name, area, owned and total counts,
 * description, three series icons and the reward. While the player has not completed the series,
 * it shows the first lost entry's text and noise icons instead. Awake must create the reward icon
 * before setData runs, since setData writes into it. Button handlers queue dialog tasks on _taskQ,
 * which Update runs every frame, and setData returns early while tasks are pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LostArchiveDetail : MonoBehaviour
{
	[SerializeField]
	private UILabel _labelLostName;

	[SerializeField]
	private UILabel _rewardName;

	[SerializeField]
	private UILabel _rewardCount;

	[SerializeField]
	private UILabel _labelLostName2;

	[SerializeField]
	private UILabel _labelDistArea;

	[SerializeField]
	private UILabel _denominator;

	[SerializeField]
	private UILabel _numerator;

	[SerializeField]
	private UILabel _labelDesc;

	[SerializeField]
	private TweenersPlayer _rewardGetTpl;

	[SerializeField]
	private TweenersPlayer _lostCompTpl;

	[SerializeField]
	private Transform _treasureIconParent;

	[SerializeField]
	private TreasureIcon _treasureIconPrefab;

	[SerializeField]
	private UIButtonCustom _rewardDetail;

	[SerializeField]
	private LostArchivePanel _titleIcon;

	[SerializeField]
	private LostArchivePanel _lostIconRight;

	[SerializeField]
	private LostArchivePanel _lostIconMain;

	private TaskQueue _taskQ = new TaskQueue();

	private TreasureIcon _treasureIcon;

	/// <summary>
	/// Set by init; the zoom popup and playRewardGetTpl both read it.
	/// </summary>
	private uint _seriesId;

	/// <summary>
	/// Reward converted to a Treasure by setData; onClickRewardButton reads its item to choose a
	/// dialog, so it is unset until setData has run.
	/// </summary>
	private Treasure _rewardData;

	protected bool _isDispDetail;

	public LostArchiveDetail()
	{
	}

	public void init(uint seriesId)
	{
		this._seriesId = seriesId;
		MasterLostDriver masterLost = SingletonBase<DataManager>.getInstance().masterLost;
		MasterSeries series = masterLost.getSeries(seriesId);
		this.setData(series);
	}

	public void onClickRewardButton()
	{
		// The first delegate gives clickIconButtonProc the queue's emptiness as its condition, and
		// the second queues the dialog task.
		UIInteractionUtils.clickIconButtonProc(() => this._taskQ.isEmpty, () => {
			// Card rewards open the card info dialog with the item cast to MasterCard; every other
			// treasure type opens the generic treasure dialog.
			if (this._rewardData.item.treasureType != Treasure.TYPE.CARD)
			{
				TreasureInfoDialogParam treasureInfoDialogParam = new TreasureInfoDialogParam(this._rewardData.item, null);
				ITask[] array = new ITask[] { new GameMainWaitDialogTask(treasureInfoDialogParam) };
				this._taskQ.add(array);
			}
			else
			{
				MasterCardInfoDialogParam cardParam = new MasterCardInfoDialogParam(this._rewardData.item as MasterCard, null);
				ITask[] taskArray = new ITask[] { new GameMainWaitDialogTask(cardParam) };
				this._taskQ.add(taskArray);
			}
		}, null, SoundDef.SE_COMMON.SELECT_DECIDE, SoundDef.SE_COMMON.SELECT_ERR, SoundDef.SE_COMMON.SELECT_ERR);
	}

	public void onClickZoomButton()
	{
		UIInteractionUtils.clickIconButtonProc(() => this._taskQ.isEmpty, () => {
			// The popup is built from _seriesId alone, so init must have been called first.
			LostArchiveDialogPopupParam lostArchiveDialogPopupParam = new LostArchiveDialogPopupParam(this._seriesId);
			ITask[] tasks = new ITask[] { new GameMainWaitDialogTask(lostArchiveDialogPopupParam) };
			this._taskQ.add(tasks);
		}, null, SoundDef.SE_COMMON.SELECT_DECIDE, SoundDef.SE_COMMON.SELECT_ERR, SoundDef.SE_COMMON.SELECT_ERR);
	}

	public void playLostCompTpl(bool isFrameIn)
	{
		if (!isFrameIn)
		{
			this._lostCompTpl.playWaitTweenerList();
		}
		else
		{
			this._lostCompTpl.playStartTweenerList();
		}
	}

	public void playRewardGetTpl()
	{
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		// Does nothing for an uncompleted series; setData hides this object in that case, and this
		// is the only place here that activates it again.
		if (!mine.getLostSeries(this._seriesId).isCompleted)
		{
			return;
		}
		this._rewardGetTpl.gameObject.SetActive(true);
		this._rewardGetTpl.playStartTweenerList();
	}

	private void Awake()
	{
		Sys.assert(this._treasureIconParent != null, "treasureIconParent is null.");
		Sys.assert(this._treasureIconPrefab != null, "_treasureIconPrefab is null.");
		// One TreasureIcon is cloned from the prefab under _treasureIconParent; passing false to
		// SetParent keeps the clone's local transform values.
		GameObject gameObject = UnityEngine.Object.Instantiate(this._treasureIconPrefab.gameObject) as GameObject;
		gameObject.transform.SetParent(this._treasureIconParent, false);
		this._treasureIcon = gameObject.GetComponent<TreasureIcon>();
		Sys.assert(this._treasureIcon != null, "icon is null.");
	}

	private void Start()
	{
		Sys.assert(this._labelLostName != null, "label LostName is null.");
		Sys.assert(this._rewardName != null, "reward Name is null.");
		Sys.assert(this._rewardCount != null, "reward Count is null.");
		Sys.assert(this._labelLostName2 != null, "label Lost Name2 Icon is null.");
		Sys.assert(this._labelDistArea != null, "_labelDistArea is null.");
		Sys.assert(this._denominator != null, "denominator Icon is null.");
		Sys.assert(this._numerator != null, "numerator Icon is null.");
		Sys.assert(this._labelDesc != null, "label Desc Icon is null.");
		Sys.assert(this._rewardGetTpl != null, "reward Get Tpl is null.");
		Sys.assert(this._rewardDetail != null, "reward Detail is null.");
		Sys.assert(this._titleIcon != null, "title Icon is null.");
		Sys.assert(this._lostIconRight != null, "lost Icon Right is null.");
		Sys.assert(this._lostIconMain != null, "lost Icon Main is null.");
		Sys.assert(this._lostCompTpl != null, "lost Comp Tpl is null.");
	}

	private void Update()
	{
		this._taskQ.execute();
	}

	private void setData(MasterSeries series)
	{
		// While a dialog task is pending the call is skipped, so an init made then leaves the
		// previous contents on screen.
		if (!this._taskQ.isEmpty)
		{
			return;
		}
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		MasterLostDriver masterLost = SingletonBase<DataManager>.getInstance().masterLost;
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		bool isCompleted = mine.getLostSeries(series.seriesId).isCompleted;
		string name = series.name;
		string desc = series.desc;
		// Until completion, the first lost entry of the series supplies the name and description,
		// and the last character of the name is cut off (a five-character name shows its first
		// four). This needs at least one entry with a non-empty name.
		if (!isCompleted)
		{
			List<MasterSeriesLost> lostWithSeries = masterLost.getLostWithSeries(series.seriesId);
			name = lostWithSeries[0].name;
			name = name.Substring(0, name.Length - 1);
			desc = lostWithSeries[0].desc;
		}
		this._labelLostName.text = name;
		this._labelLostName2.text = name;
		MasterDungeon[] dungeonsBySeriesId = SingletonBase<DataManager>.getInstance().masterLost.getDungeonsBySeriesId(series.seriesId);
		// With no dungeons the area label keeps its previous text. With one it shows that
		// dungeon's name, and with two or more it shows the first name followed by the
		// LOST_ARCHIVE.等 message.
		if (dungeonsBySeriesId.Length > 0)
		{
			string areaName = dungeonsBySeriesId[0].name;
			if (dungeonsBySeriesId.Length > 1)
			{
				areaName = string.Concat(areaName, masterLocale.get(LocaleDef.LOST_ARCHIVE.等).msg);
			}
			this._labelDistArea.text = areaName;
		}
		// Denominator is the number of lost entries in the series and numerator the number the
		// player owns; for example, 3 owned of 8 shows 3 over 8.
		int count = masterLost.getLostWithSeries(series.seriesId).Count;
		this._denominator.text = count.ToString();
		int ownedCount = mine.getLosts(series.seriesId).Count;
		this._numerator.text = ownedCount.ToString();
		this._labelDesc.text = desc;
		this._lostIconMain.resetIcon();
		this._lostIconMain.setIcon(series.seriesId, false, null);
		// The main icon always shows the series. The title and right icons show it only once the
		// series is completed and are otherwise forced to noise.
		if (isCompleted)
		{
			this._titleIcon.resetIcon();
			this._titleIcon.setIcon(series.seriesId, false, null);
			this._lostIconRight.resetIcon();
			this._lostIconRight.setIcon(series.seriesId, false, null);
		}
		else
		{
			this._titleIcon.setNoiseForce();
			this._lostIconRight.setNoiseForce();
		}
		this._titleIcon.setLineBoxActive(false);
		this._titleIcon.setCursolActive(false);
		this._lostIconRight.setLineBoxActive(false);
		this._lostIconRight.setCursolActive(false);
		this._titleIcon.playNoise();
		this._lostIconRight.playNoise();
		this._lostIconMain.playNoise();
		this._rewardData = new Treasure();
		// The series row's reward type, id and count become a Treasure whose item drives the name
		// label, the small icon and the reward dialog.
		this._rewardData = Gift.exchangeGiftToTreasure(series.rewardType, series.rewardId, series.rewardNum);
		this._rewardName.text = this._rewardData.item.name;
		this._rewardCount.text = string.Concat("×", series.rewardNum.ToString());
		// Only hidden here, never shown; playRewardGetTpl activates it for a completed series.
		if (!isCompleted)
		{
			this._rewardGetTpl.gameObject.SetActive(false);
		}
		this._treasureIcon.set(this._rewardData.item, AbstractTreasureImage.IMAGE_SIZE.SMALL);
	}
}
