/*
 * Builds and sorts the scrollable list of lost series cells. init sets up the scroll view with
 * LostArchivePanelLostCell cells wired to the click predicate. createSeriesScrollview fills the
 * list from series ids, keeping only series the player has started or the current one, then
 * applies the remembered sort. onClickSort queues a dialog listing every category and order pair,
 * and a choice calls sortSeries, which stores it, re-sorts, updates the sort label and
 * repositions. Update drains _taskQ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LostArchiveSeriesList : MonoBehaviour
{
	/// <summary>
	/// Number passed to the scroll view's init alongside the cell prefab.
	/// </summary>
	private const uint SCROLL_VIEW_OBJ = 6;

	[SerializeField]
	private SavingObjectScrollView _seriesList;

	[SerializeField]
	private GameObject _seriesCellPrefab;

	[SerializeField]
	private UIWidget _scrollArea;

	[SerializeField]
	private Vector2 _listAlignmentOffset = Vector2.zero;

	[SerializeField]
	private UILabel _sortLabel;

	/// <summary>
	/// Together with _order, this holds the current sort; both start at their enums' default values
	/// and are reapplied on each rebuild.
	/// </summary>
	private LostSeriesSortOrder.SORT_CATEGORY _category;

	private LostSeriesSortOrder.SORT_ORDER _order;

	private TaskQueue _taskQ = new TaskQueue();

	public LostArchiveSeriesList()
	{
	}

	public void init(Predicate<uint> onClick)
	{
		// Every cell the scroll view creates receives the same click predicate.
		this._seriesList.init<LostArchivePanelLostCell.Data, LostArchivePanelLostCell>(this._seriesCellPrefab, SCROLL_VIEW_OBJ, 1, UIScrollView.Movement.Vertical, (LostArchivePanelLostCell cell, int i) => cell.init(onClick), true);
	}

	public void createSeriesScrollview(uint[] seriesIds)
	{
		this._seriesList.clear();
		MasterLostDriver masterLost = SingletonBase<DataManager>.getInstance().masterLost;
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		// The current series is looked up for the first dungeon of the first id only, so seriesIds
		// must be non-empty and that series must have a dungeon.
		MasterDungeon[] dungeonsBySeriesId = masterLost.getDungeonsBySeriesId(seriesIds[0]);
		uint currentLostSeriesId = mine.getCurrentLostSeriesId(dungeonsBySeriesId[0].dungeonId);
		for (int i = 0; i < seriesIds.Length; i++)
		{
			uint seriesId = seriesIds[i];
			// Ids of 0 are skipped.
			if (seriesId != 0)
			{
				MasterSeries series = masterLost.getSeries(seriesId);
				int count = masterLost.getLostWithSeries(series.seriesId).Count;
				int ownedCount = mine.getLosts(series.seriesId).Count;
				// The rate is owned over total; 3 of 12 gives 0.25. It stays 0 when either count
				// is 0, which avoids dividing by zero.
				float rate = 0f;
				if (count != 0 && ownedCount != 0)
				{
					rate = (float)ownedCount / (float)count;
				}
				// A series with nothing owned is listed only if it is the player's current series.
				if (rate != 0f || seriesId == currentLostSeriesId)
				{
					LostArchivePanelLostCell.Data data = new LostArchivePanelLostCell.Data(series, rate);
					this._seriesList.addData<LostArchivePanelLostCell.Data>(data, this._listAlignmentOffset);
				}
			}
		}
		// Sorting happens before resizing and repositioning, so cells are laid out in sorted
		// order.
		this.sortSeries(this._category, this._order);
		this._seriesList.changeSize(new Vector2((float)this._scrollArea.width, (float)this._scrollArea.height));
		this._seriesList.resetPosition();
		this._seriesList.reposition();
	}

	public void refresh()
	{
		this._seriesList.refresh();
	}

	public void onClickSort()
	{
		UIInteractionUtils.clickIconButtonProc(() => this._taskQ.isEmpty, new UIInteractionUtils.Act(this.createSortDialog), null, SoundDef.SE_COMMON.SELECT_DECIDE, SoundDef.SE_COMMON.SELECT_ERR, SoundDef.SE_COMMON.SELECT_ERR);
	}

	private void Start()
	{
		Sys.assert(this._seriesList != null, "series List is null.");
		Sys.assert(this._seriesCellPrefab != null, "series Cell Prefab is null.");
		Sys.assert(this._scrollArea != null, "scroll Area is null.");
		Sys.assert(this._sortLabel != null, "sort Label is null.");
	}

	private void Update()
	{
		this._taskQ.execute();
	}

	private void createSortDialog()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		SortChoicesController<LostSeriesSortOrder.SORT_CATEGORY, LostSeriesSortOrder.SORT_ORDER> sortChoicesController = new SortChoicesController<LostSeriesSortOrder.SORT_CATEGORY, LostSeriesSortOrder.SORT_ORDER>(new Action<LostSeriesSortOrder.SORT_CATEGORY?, LostSeriesSortOrder.SORT_ORDER?>((LostSeriesSortOrder.SORT_CATEGORY? ec, LostSeriesSortOrder.SORT_ORDER? eo) => {
			// If either the category or the order is null, the sort is left unchanged.
			if (!ec.HasValue || !eo.HasValue)
			{
				return;
			}
			LostSeriesSortOrder.SORT_ORDER? nullable = eo;
			LostSeriesSortOrder.SORT_CATEGORY value = ec.Value;
			LostSeriesSortOrder.SORT_ORDER nullable1 = nullable.Value;
			this.sortSeries(value, nullable1);
		}), new LostSeriesSortOrder.SORT_CATEGORY?(this._category), new LostSeriesSortOrder.SORT_ORDER?(this._order));
		CommonDialogOrderSelectParam commonDialogOrderSelectParam = new CommonDialogOrderSelectParam(sortChoicesController);
		commonDialogOrderSelectParam.title = masterLocale.get(LocaleDef.COMMON.抽出順序).msg;
		// Adds one option for each category and order pair, so 3 categories and 2 orders would
		// give 6 entries. Each is labelled with locale ids from the LostSeriesSortOrder tables,
		// and the asserts check that those ids exist.
		foreach (LostSeriesSortOrder.SORT_CATEGORY value in EnumExtension.Values<LostSeriesSortOrder.SORT_CATEGORY>())
		{
			foreach (LostSeriesSortOrder.SORT_ORDER sORTORDER in EnumExtension.Values<LostSeriesSortOrder.SORT_ORDER>())
			{
				Sys.assert(LostSeriesSortOrder.SORT_CATEGPRY_NAME.ContainsKey(value), string.Concat("Not defined category name : ", value.ToString()));
				Sys.assert(LostSeriesSortOrder.SORT_ORDER_STRING.ContainsKey(value), string.Concat("Not defined category order name : ", value.ToString()));
				Hashtable item = (Hashtable)LostSeriesSortOrder.SORT_ORDER_STRING[value];
				Sys.assert(item.ContainsKey(sORTORDER), string.Concat("Not defined order name : ", sORTORDER.ToString()));
				commonDialogOrderSelectParam.addOrder(new LostSeriesSortOrder(value, sORTORDER, masterLocale.get((LocaleDef.COMMON)((int)LostSeriesSortOrder.SORT_CATEGPRY_NAME[value])).msg, masterLocale.get((LocaleDef.COMMON)((int)item[sORTORDER])).msg));
			}
		}
		ITask[] commonDialogSingleOrderSelectParam = new ITask[] { new GameMainWaitDialogTask(new CommonDialogSingleOrderSelectParam(commonDialogOrderSelectParam), null) };
		this._taskQ.add(commonDialogSingleOrderSelectParam);
	}

	private void setSortLabel()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		string empty = string.Empty;
		// The label is the category name followed by the order symbol. A missing table entry drops
		// that part, and with neither entry the label is empty.
		if (LostSeriesSortOrder.SORT_CATEGPRY_NAME.ContainsKey(this._category))
		{
			empty = masterLocale.get((LocaleDef.COMMON)((int)LostSeriesSortOrder.SORT_CATEGPRY_NAME[this._category])).msg;
		}
		if (LostSeriesSortOrder.SORT_ORDER_SYMBOL.ContainsKey(this._order))
		{
			empty = string.Concat(empty, masterLocale.get((LocaleDef.COMMON)((int)LostSeriesSortOrder.SORT_ORDER_SYMBOL[this._order])).msg);
		}
		this._sortLabel.text = empty;
	}

	private void sortSeries(LostSeriesSortOrder.SORT_CATEGORY category, LostSeriesSortOrder.SORT_ORDER order)
	{
		this._category = category;
		this._order = order;
		Sys.assert(LostSeriesSortOrder.SORT_FUNCS.ContainsKey(this._category), "unknown category");
		Hashtable funcs = (Hashtable)LostSeriesSortOrder.SORT_FUNCS[this._category];
		Sys.assert(funcs.ContainsKey(this._order), "unknown order");
		SavingObjectScrollView.IScrollViewController<LostArchivePanelLostCell.Data, LostArchivePanelLostCell> ctrl = this._seriesList.getCtrl<LostArchivePanelLostCell.Data, LostArchivePanelLostCell>();
		// The first pass orders cells with the RATE category's GREATER comparison; the comparison
		// for the chosen category and order is applied afterwards.
		ctrl.sort((LostArchivePanelLostCell.Data a, LostArchivePanelLostCell.Data b) => {
			Hashtable rateFuncs = (Hashtable)LostSeriesSortOrder.SORT_FUNCS[LostSeriesSortOrder.SORT_CATEGORY.RATE];
			return ((LostSeriesSortOrder.Comparison)rateFuncs[LostSeriesSortOrder.SORT_ORDER.GREATER]).Invoke(a, b);
		});
		ctrl.sort((LostArchivePanelLostCell.Data a, LostArchivePanelLostCell.Data b) => {
			// funcs is captured from the chosen category, and _order is read each time the
			// comparison runs.
			LostSeriesSortOrder.Comparison comparison = (LostSeriesSortOrder.Comparison)funcs[this._order];
			return comparison.Invoke(a, b);
		});
		this.setSortLabel();
		this._seriesList.reposition();
	}
}
