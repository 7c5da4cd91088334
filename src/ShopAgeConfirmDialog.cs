/*
 * Age confirmation for the shop. It shows the year and month from its parameters. Decide sends
 * them to the server as a network task in the queue; on success, it runs onDecide and then closes.
 * Cancel closes at once and then runs onCancel. Update ticks the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopAgeConfirmDialog : AbstractDialog<ShopAgeConfirmDialogParam>
{
	[SerializeField] private UILabel _yearLabel = null;
	[SerializeField] private UILabel _monthLabel = null;

    private TaskQueue _taskQ = new TaskQueue();

    public void onClickCancel()
    {
        UIInteractionUtils.clickCloseButtonProc(
        () =>
        {
            return close(null);
        },
        () =>
        {
            if(param.onCancel != null)
            {
                param.onCancel();
            }
        });
    }

    public void onClickDecide()
    {
        UIInteractionUtils.clickDecideButtonProc(
        () =>
        {
            // Ignores taps that arrive after the dialog has closed.
            if(closed){return false;}

            if(registerBirth() == false){return false;}

            return true;
        });
    }

    protected override IEnumerator initDialog()
    {
        _yearLabel.text = param.year.ToString();
        _monthLabel.text = param.month.ToString();

        yield break;
    }

    private void Update()
    {
        _taskQ.execute();
    }

    private bool registerBirth()
    {
        // Refuses while a registration request is still queued, so repeated taps send one request,
        // and the extra taps play the failure sound.
        if(_taskQ.isEmpty == false){return false;}

        var api = new NetworkApiShopRegisterBirth();

        api.birthYear = param.year;
        api.birthMonth = param.month;
        api.successConnectCallback = (request, response) =>
        {
            if(param.onDecide != null)
            {
                param.onDecide();
            }

            // Closing happens only from this success callback, so decide alone does not close the
            // dialog.
            close(null);
        };

        _taskQ.add(new NetworkApiTask(api));

        return true;
    }
}

public class ShopAgeConfirmDialogParam : AbstractDialogParam
{
    private uint _year;
    private uint _month;
    private Action _onCancel;
    private Action _onDecide;

    /// <summary>
    /// Year and month are fixed at construction; the cancel and decide callbacks can still be
    /// replaced through their setters.
    /// </summary>
    public ShopAgeConfirmDialogParam(uint year, uint month, Action onEnd, Action onCancel, Action onDecide)
    {
        _year = year;
        _month = month;
        _onEnd = onEnd;
        _onCancel = onCancel;
        _onDecide = onDecide;
    }

    public uint year{get{return _year;}}
    public uint month{get{return _month;}}

	public Action onCancel
	{
		get
		{
			return _onCancel;
		}
		set
		{
			_onCancel = value;
		}
	}

	public Action onDecide
	{
		get
		{
			return _onDecide;
		}
		set
		{
			_onDecide = value;
		}
	}
}
