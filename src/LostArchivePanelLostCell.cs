/*
 * Scroll-list cell for one lost series, showing owned and total counts, a completion bar and the
 * series title icon. updateView branches on whether the player has completed the series. Completed
 * series show the real icon, play the completion tweeners and keep the icon parent transparent
 * behind a loading indicator until Update sees the title icon finish loading. Uncompleted series
 * show a noise icon and the first lost entry's name minus its last character. A click passes the
 * series id to the predicate set in init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LostArchivePanelLostCell : AbstractScrollObject<LostArchivePanelLostCell.Data>
{
	[SerializeField]
	private UILabel _seriesName;

	[SerializeField]
	private UIButtonCustom _buttonDetail;

	[SerializeField]
	private UITexture _seriesIcon;

	[SerializeField]
	private UISprite _completeGage;

	[SerializeField]
	private UILabel _denominator;

	[SerializeField]
	private UILabel _numerator;

	[SerializeField]
	private GameObject _completeParent;

	[SerializeField]
	private LostArchivePanel _titleIcon;

	[SerializeField]
	private TweenersPlayer _completeTpl;

	[SerializeField]
	private CommonLoading _loadingIcon;

	[SerializeField]
	private UIWidget _iconParent;

	/// <summary>
	/// Set by init; with no predicate set the click condition is false.
	/// </summary>
	private Predicate<uint> _onClick;

	/// <summary>
	/// True from a completed updateView until the title icon reports that loading has ended; Update
	/// polls it each frame.
	/// </summary>
	private bool _isLoading;

	public LostArchivePanelLostCell()
	{
	}

	public void init(Predicate<uint> onClick)
	{
		this._onClick = onClick;
	}

	public void onClick()
	{
		UIInteractionUtils.clickIconButtonProc(() => (this._onClick == null ? false : this._onClick(base.data.series.seriesId)), null, null, SoundDef.SE_COMMON.SELECT_DECIDE, SoundDef.SE_COMMON.SELECT_ERR, SoundDef.SE_COMMON.SELECT_ERR);
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(this._seriesName != null, "series Name is null.");
		Sys.assert(this._buttonDetail != null, "button Detail is null.");
		Sys.assert(this._seriesIcon != null, "series Icon is null.");
		Sys.assert(this._completeGage != null, "complete Gage is null.");
		Sys.assert(this._denominator != null, "denominator is null.");
		Sys.assert(this._numerator != null, "numerator is null.");
		Sys.assert(this._completeParent != null, "complete Parent is null.");
		Sys.assert(this._titleIcon != null, "title Icon is null.");
		Sys.assert(this._loadingIcon != null, "loading Icon is null.");
		Sys.assert(this._iconParent != null, "icon Parent is null.");
	}

	private void Update()
	{
		// When loading ends, the indicator closes and the icon parent becomes fully visible.
		// Clearing the flag makes this run once per load.
		if (this._titleIcon != null && this._isLoading && this._titleIcon.isEndLoading())
		{
			this._loadingIcon.dispEnd();
			this._iconParent.alpha = 1f;
			this._isLoading = false;
		}
	}

	protected override void updateView()
	{
		MasterLostDriver masterLost = SingletonBase<DataManager>.getInstance().masterLost;
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		// Labels come from master data and the player's owned list, while the bar uses compRate
		// from Data, so the two can come from different sources.
		int count = masterLost.getLostWithSeries(base.data.series.seriesId).Count;
		this._denominator.text = count.ToString();
		int ownedCount = mine.getLosts(base.data.series.seriesId).Count;
		this._numerator.text = ownedCount.ToString();
		this._completeGage.transform.SetLocalScaleX(base.data.compRate);
		string name = base.data.series.name;
		if (mine.getLostSeries(base.data.series.seriesId).isCompleted)
		{
			this._titleIcon.resetIcon();
			this._titleIcon.setIcon(base.data.series.seriesId, false, null);
			this._completeTpl.gameObject.SetActive(true);
			this._completeTpl.playStartTweenerList();
			// The icon parent stays transparent until Update sees loading end.
			this._iconParent.alpha = 0f;
			this._loadingIcon.gameObject.SetActive(true);
			this._loadingIcon.disp(true);
			this._isLoading = true;
		}
		else
		{
			this._completeTpl.gameObject.SetActive(false);
			this._titleIcon.setNoiseForce();
			// As in the detail panel, this needs at least one lost entry with a non-empty name; a
			// name such as "ABCD" shows as "ABC".
			List<MasterSeriesLost> lostWithSeries = masterLost.getLostWithSeries(base.data.series.seriesId);
			name = lostWithSeries[0].name;
			name = name.Substring(0, name.Length - 1);
			this._loadingIcon.gameObject.SetActive(false);
		}
		this._titleIcon.setLineBoxActive(false);
		this._titleIcon.setCursolActive(false);
		this._titleIcon.playNoise();
		this._seriesName.text = name;
	}

	public class Data
	{
		private MasterSeries _series;

		private float _compRate;

		public MasterSeries series
		{
			get
			{
				return this._series;
			}
		}

		public float compRate
		{
			get
			{
				return this._compRate;
			}
		}

		/// <summary>
		/// Stores the series row and the completion rate that the cell displays.
		/// </summary>
		public Data(MasterSeries dungeon, float compRate)
		{
			this._series = dungeon;
			this._compRate = compRate;
		}
	}
}
