/*
 * Pops up a reaction notice over a followed object. It shows a localised sent-reaction message and
 * an increase value, then animates in, holds, and animates out. init fills the labels before Start
 * runs the animation chain.
 */
using System;
using UnityEngine;

public class CockpitIconReplyBack : AbstractCockpitIcon
{
	/*=========================================================================*/
	// Sprite&Text
	//=========================================================================
	[SerializeField]
	private UILabel _labelMessage = null;
	[SerializeField]
	private UILabel _labelUpValue = null;

	/// <summary>
	/// Picks the multiple-send or single-send template and substitutes the &lt;&lt;target&gt;&gt;
	/// and &lt;&lt;message&gt;&gt; placeholders; upValue is shown as plain digits.
	/// </summary>
	public void init( string target, string message, uint upValue, GameObject followObj, bool isMultiple, GameMainScene scene )
	{
		init( scene, followObj );

		Sys.assert( _labelMessage != null, "message label is null." );
		Sys.assert( _labelUpValue != null, "up value label is null." );
		MasterLocaleDriver ml = SingletonBase< DataManager >.getInstance().masterLocale;

		LocaleDef.DUNGEON locale;
		if ( isMultiple ) {
			locale = LocaleDef.DUNGEON.COCKPIT_ACT_MULTIPLE_SENT_REACTION;
		} else {
			locale = LocaleDef.DUNGEON.COCKPIT_ACT_SINGLE_SENT_REACTION;
		}

		string labelMsg = ml.get( locale ).msg;
		labelMsg = labelMsg.Replace( "<<target>>", target );
		labelMsg = labelMsg.Replace( "<<message>>", message );

		_labelMessage.text = labelMsg;
		_labelUpValue.text = upValue.ToString();
	}

	protected override void Start()
	{
		base.Start();

		// The handlers are added before the first start animation plays, so each finish leads to
		// the next phase: start, then wait, then end.
		player.onStartTweenerFinished.Add( new EventDelegate( () => {
			player.playWaitTweenerList();
		}));
		player.onWaitTweenerFinished.Add( new EventDelegate( () => {
			player.playEndTweenerList();
		}));

		player.playStartTweenerList();
	}
}
