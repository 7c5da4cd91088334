/*
 * Collects a birth year and month from two labels and checks them. Invalid input queues a
 * one-button error dialog; valid input queues a confirmation dialog that runs the caller's
 * onDecide and then closes this dialog. Both dialogs go through a private task queue, which Update
 * advances each frame and onEnd ends. Closing with the close button runs onCancel instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopAgeInputDialog : AbstractDialog<ShopAgeInputDialogParam>
{
	[SerializeField]
	private UILabel _year = null;

	[SerializeField]
	private UILabel _month = null;

	/// <summary>
	/// Holds the error and confirmation dialogs; they only progress while Update runs.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();

	//------------------------------------------------
	//
	//------------------------------------------------
	private static readonly DateTime ALLOW_START_DATE = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	//------------------------------------------------
	//
	//------------------------------------------------
	public void onClickDecide()
	{
		UIInteractionUtils.clickDecideButtonProc(() =>
		{
			DateTime birth;
			// Rejects the input unless the year text has exactly four characters, the string
			// "year/month/01" parses, and the date lies between 1900-01-01 UTC in local time and
			// now; year "1985" with month "7" gives "1985/7/01".
			if (_year.text.Length != 4 || !SingletonBaseWithGameObject<TimeManager>.getInstance().tryParse(_year.text + "/" + _month.text + "/01", out birth) ||
				birth < SingletonBaseWithGameObject<TimeManager>.getInstance().convLocalTime(ALLOW_START_DATE) ||
				birth > SingletonBaseWithGameObject<TimeManager>.getInstance().now())
			{
				dispDisableDialog();
				return true;
			}

			// The range check above keeps the year at 1900 or later, so both casts to uint stay
			// non-negative.
			dispConfirmDialog((uint)birth.Year, (uint)birth.Month);
			return true;
		});
	}

	public override void onClickClose()
	{
		UIInteractionUtils.clickCloseButtonProc(() =>
		{
			return close(() =>
			{
				// onCancel is optional and runs only after the close has gone through.
				if (param.onCancel != null) param.onCancel();
			});
		});
	}

	//------------------------------------------------
	//
	//------------------------------------------------
	protected override IEnumerator initDialog()
	{
		Sys.assert(_year != null, "year is null.");
		Sys.assert(_month != null, "month is null.");
		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	protected override void onEnd()
	{
		base.onEnd();
		// Ends the queue once the dialog ends, so no queued dialog outlives it.
		_taskQ.end();
	}

	//------------------------------------------------
	//
	//------------------------------------------------
	private void dispDisableDialog()
	{
		var locale = SingletonBase<DataManager>.getInstance().masterLocale;

		var contentParam = new CommonDialogSingleButtonParam();
		contentParam.titleLabel = locale.get(LocaleDef.COMMON.ERROR).msg;
		contentParam.contentLabel = locale.get(LocaleDef.SHOP.BILL_AGE_AUTH_ERROR).msg;
		contentParam.button.label = locale.get(LocaleDef.COMMON.BUTTON_SELECT).msg;

		// 管理系の通信をさせたくない為、singletonのapiにさせない
		_taskQ.add(new GameMainWaitDialogTask(contentParam));
	}

	private void dispConfirmDialog(uint year, uint month)
	{
		_taskQ.add(new GameMainWaitDialogTask((createCB, hdls, onCreated) =>
		{
			var om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
			// The confirmation's decide callback runs this dialog's onDecide before closing it, so
			// the caller learns of the result first.
			var param = new ShopAgeConfirmDialogParam(year, month, createCB(null), null, () =>
			{
				if (this.param.onDecide != null) this.param.onDecide();
				close();
			});

			om.createShopAgeConfirmDialog(param, hdls, (d) => { onCreated(d); });
		}));
	}
}
