/*
 * Escape-start cut-in whose lower label shows the number of turns left to escape. Its emit also
 * plays the start tweens of any extra tween players listed in _optionTps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EscapeStartCutIn : AbstractCutInEffect
{
	[SerializeField]
	private UILabel _labelUnder;

	[SerializeField]
	private List<TweenersPlayer> _optionTps;

	public void setEscapeTurn(uint escapeTurn)
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		// The turn number replaces every "<<turn>>" token, so an escapeTurn of 3 gives a message
		// with "3" in place of the token.
		_labelUnder.text = masterLocale.get(LocaleDef.DUNGEON.M0414_STR_ESCAPE_NUMBER).msg.Replace("<<turn>>", escapeTurn.ToString());
	}

	public override void emit(Action onFinished = null)
	{
		// Runs the base cut-in first and then starts the optional tweens; an empty list adds
		// nothing.
		base.emit(onFinished);
		_optionTps.ForEach(delegate(TweenersPlayer tp)
		{
			tp.playStartTweenerList();
		});
	}

	private void Start()
	{
		Sys.assert(_labelUnder != null, "label under is null.");
	}
}
