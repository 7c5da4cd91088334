/*
 * Runs a batch of callback-driven acts and reports once when all of them have signalled back. Each
 * act gets a done callback, and in the second form also a fail callback. The shared counters sit
 * in fields guarded by a lock, and progress is reported as a fraction. When the count reaches the
 * total, one final callback fires: the fail one if any act failed and a fail handler exists,
 * otherwise the finish one. A new execute call resets the fields.
 */
using System;
using System.Collections.Generic;

public class MultipleAction
{
    private Action _onFinished;
    private Action _onFailed;
    private Action<float> _setProgress;
    private int _finishedCount;
    private int _failedCount;
    private int _totalActCount;
    /// <summary>
    /// C# locks are reentrant, so onFailedOne can call onFinishedOne while already holding this
    /// lock.
    /// </summary>
    private readonly object _lock = new object();

    public MultipleAction()
    {
    }

    public void execute(
        List<Action<Action>> acts,
        Action onFinished,
        Action<float> setProgress = null
    )
    {
        if (acts == null)
        {
            return;
        }

        // An empty list completes at once with progress 1.0 and leaves the fields untouched.
        if (acts.Count <= 0)
        {
            if (setProgress != null)
            {
                setProgress(1.0f);
            }

            if (onFinished != null)
            {
                onFinished();
            }

            return;
        }

        _onFinished = onFinished;
        // This form hands out no fail callback, so _failedCount stays 0 and onFinished is the only
        // final callback.
        _onFailed = null;
        _setProgress = setProgress;
        _finishedCount = 0;
        _failedCount = 0;
        // The fields are set before any act runs because an act may call back synchronously inside
        // the loop below.
        _totalActCount = acts.Count;

        foreach (Action<Action> a in acts)
        {
            a(new Action(onFinishedOne));
        }
    }

    public void execute(
        List<Action<Action, Action>> acts,
        Action onFinished,
        Action onFailed,
        Action<float> setProgress = null
    )
    {
        if (acts == null)
        {
            return;
        }

        if (acts.Count <= 0)
        {
            if (setProgress != null)
            {
                setProgress(1.0f);
            }

            if (onFinished != null)
            {
                onFinished();
            }

            return;
        }

        _onFinished = onFinished;
        _onFailed = onFailed;
        _setProgress = setProgress;
        _finishedCount = 0;
        _failedCount = 0;
        _totalActCount = acts.Count;

        foreach (Action<Action, Action> a in acts)
        {
            a(new Action(onFinishedOne), new Action(onFailedOne));
        }
    }

    private void onFinishedOne()
    {
        lock (_lock)
        {
            _finishedCount++;

            if (_setProgress != null)
            {
                // Reports the share of acts done, failed ones included, e.g. 3 of 4 gives 0.75.
                _setProgress((float)_finishedCount / (float)_totalActCount);
            }

            // A failed act counts here too: its fail callback calls this after counting the
            // failure.
            if (_finishedCount >= _totalActCount)
            {
                // A failure with no fail handler still ends in onFinished, e.g. 1 of 3 failed with
                // onFailed null.
                if (_failedCount > 0 && _onFailed != null)
                {
                    _onFailed();
                    // The handler is cleared after the call, so extra callbacks past the total
                    // cannot fire it again.
                    _onFailed = null;
                }
                else if (_onFinished != null)
                {
                    _onFinished();
                    _onFinished = null;
                }
            }
        }
    }

    private void onFailedOne()
    {
        lock (_lock)
        {
            _failedCount++;
            // The failure is counted first so the final check in onFinishedOne sees it.
            onFinishedOne();
        }
    }
}
