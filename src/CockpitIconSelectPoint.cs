/*
 * A tappable icon for choosing the next destination. It follows a target, moves into its wait
 * tween once the opening tween finishes, and destroys its own GameObject after the closing tween
 * ends.
 */
using System;
using UnityEngine;

/// <summary>
/// 次行き先を選ぶアイコン.
/// </summary>
public class CockpitIconSelectPoint : AbstractCockpitIcon
{

	[SerializeField]
	private UIButtonTag _buttonTag;
	private Action _onClick;

	public void init( GameMainScene scene, GameObject followObj, Action onClick, string tag = "" ) {
		
		this.init( scene, followObj );


		if( player != null ) {

			player.onStartTweenerFinished.Add( new EventDelegate( ( ) => {
				player.playWaitTweenerList( );
			} ) );
			player.onEndTweenerFinished.Add( new EventDelegate( ( ) => {
				// endTweener終了後に削除
				Destroy( gameObject );
			} ) );
			
			player.playStartTweenerList( );
		}

		_onClick					= onClick;

		// The extra tag value is added only when both the button tag and a non-empty tag are
		// present.
		if( _buttonTag != null &&
		    !string.IsNullOrEmpty( tag ) ) {

			_buttonTag.addExtendValue(tag);
		}
	}

	public void onClick( ) {

		UIInteractionUtils.clickIconButtonProc(
			( ) => {
				// The click is accepted only when a callback was given; the tutorial manager is
				// told its wait button was pressed before the callback runs.
				return ( _onClick != null );
			},
			()=> {
				SingletonBaseWithGameObject <NewTutorialManager>.getInstance().setEndWaitButton( );
				_onClick( );
			},
			null,
			SoundDef.SE_COMMON.SE_2057,
			SoundDef.SE_COMMON.SE_SELECT_CLOSE,
			SoundDef.SE_COMMON.SE_SELECT_CLOSE
		);
	}

}
