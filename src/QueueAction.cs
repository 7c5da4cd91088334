/*
 * Runs asynchronous steps one after another: each step receives actNext as its done callback, and
 * onFinished fires once after the last step calls it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class QueueAction
{
	Action _onFinished = null;
	IEnumerator<Action<Action>> _itr = null;


	public void execute( List<Action<Action>> acts, Action onFinished )
	{
		// A null list returns without calling onFinished.
		if ( acts == null ) return;

		_onFinished = onFinished;
		_itr = acts.GetEnumerator();

		actNext();
	}


	void actNext()
	{
		if ( _itr.MoveNext() )
		{
			Action<Action> a = _itr.Current;
			a( actNext );
		}
		else
		{
			_itr = null;
			if ( _onFinished != null )
			{
				_onFinished();
				_onFinished = null;
			}
		}
	}
}
