/*
 * Shows a dungeon event point as particle effects, with subclasses supplying the effect names,
 * tint and child names to hide. onCreate emits a start or loop effect and keeps its handle in
 * _eff. onDisable, onSetDisp and onDelete then act on that handle, so onCreate must run first;
 * only onDelete tolerates a missing _eff. The onExecute effect and the end effect in onDelete are
 * emitted without keeping their handles, and every emission goes through onEmitEffect except the
 * disable effect.
 */
using UnityEngine;
using System;

public abstract class AbstractGameMainDungeonEventEffect : AbstractGameMainDungeonEvent
{
	/// <summary>
	/// Wraps the handle returned by EffectManager.emitByName so that a null _eff means no effect
	/// has been created.
	/// </summary>
	protected class Effect
	{
		private IHandle _effHdl;

		public Effect ( IHandle effHdl )
		{
			_effHdl = effHdl;
		}

		public IHandle effHdl { get { return _effHdl; } }
	}

	protected Effect _eff;

	protected abstract string startEffName { get; }
	protected abstract string loopEffName { get; }
	protected abstract string executeEffName { get; }
	protected abstract string disableEffName { get; }
	protected abstract string[] disableObjNames { get; }

	protected abstract Color effColor { get; }

	public AbstractGameMainDungeonEventEffect ( AbstractDungeonEvent eventData ) : base( eventData )
	{
	}

	/// <summary>
	/// Defaults the end effect to the execute effect, so a subclass that doesn't override it shows
	/// the same effect when the point is removed with playEndAnim.
	/// </summary>
	protected virtual string endEffName { get { return executeEffName; } }

	protected virtual Color disableColor { get { return Color.white; } }

	protected override void onCreate ( DungeonPoint point, bool playStartAnim, Transform parent )
	{
		Sys.assert( _eff == null, "obj is already created." );
		EffectManager effMgr = SingletonBaseWithGameObject< EffectManager >.getInstance();
		// playStartAnim chooses startEffName, otherwise loopEffName; either way only this one
		// handle is kept.
		string effName = playStartAnim ? startEffName : loopEffName;
		IHandle hdl = effMgr.emitByName( PathDef.PACK_TYPE.OUTGAME, effName, parent, onEmitEffect );
		_eff = new Effect( hdl );
	}

	protected override void onDelete ( bool playEndAnim, Transform parent )
	{
		if ( _eff == null ) {
			return;
		}

		Sys.assert( _eff != null, "obj is already deleted." );

		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		if ( resMgr == null ) {
			// login処理後のクエスト終了の場合起こる。
			return;
		}

		if ( effMgr == null ) {
			// login処理後のクエスト終了の場合起こる。
			return;
		}

		// The kept effect is stopped and _eff cleared before the optional end effect, so a later
		// onCreate passes its assertion.
		effMgr.stop( _eff.effHdl );
		_eff = null;

		if ( !playEndAnim || string.IsNullOrEmpty( endEffName ) ) {
			return;
		}

		Sys.assert( parent != null, "event end effect parent is null." );

		// The end effect is placed at parent's world position and its handle is discarded, so
		// nothing here stops it later.
		effMgr.emitByName( PathDef.PACK_TYPE.OUTGAME, endEffName, parent, onEmitEffect, null,
			new AbstractEffect.Param( parent.position, Vector3.zero, Vector3.one, string.Empty, true, true, true, false, false ) );
	}

	protected override void onExecute ( Transform parent )
	{
		if ( string.IsNullOrEmpty( executeEffName ) ) {
			return;
		}

		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		effMgr.emitByName( PathDef.PACK_TYPE.OUTGAME, executeEffName, parent, onEmitEffect );
	}

	protected override void onDisable ( Transform parent )
	{
		Sys.assert( _eff != null, "obj is not created." );
		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();

		if ( !string.IsNullOrEmpty( disableEffName ) ) {
			effMgr.stop( _eff.effHdl );							// ループアニメ停止のため
			_eff = null;

			// The replacement effect is handed to disableEffect instead of onEmitEffect, so it
			// gets disableColor and hidden children rather than effColor.
			IHandle hdl = effMgr.emitByName( PathDef.PACK_TYPE.OUTGAME, disableEffName, parent, disableEffect );
			_eff = new Effect( hdl );
		}
		else {
			AbstractEffect eff = effMgr.getEffect( _eff.effHdl );
			disableEffect( eff );
		}
	}

	protected override void onSetDisp ( bool disp )
	{
		Sys.assert( _eff != null, "obj is not created." );

		if ( _eff.effHdl == null ) {
			return;
		}


		EffectManager effMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		AbstractEffect effect = effMgr.getEffect( _eff.effHdl );
		if ( effect == null ) {
			return;
		}

		if ( disp ) {
			effect.disp();
		}
		else {
			effect.nodisp();
		}

	}

	private void onEmitEffect ( AbstractEffect eff )
	{
		eff.setColor( effColor );
	}

	private void disableEffect ( AbstractEffect eff )
	{
		if ( eff == null ) {
			return;
		}

		if ( disableObjNames != null ) {
			// Enumerating a Transform visits only direct children; for each child the inner loop
			// stops at the first matching name, whether or not that child has a Renderer.
			foreach ( Transform child in eff.transform ) {
				foreach ( string dObjName in disableObjNames ) {
					if ( child.name.Equals( dObjName ) ) {
						Renderer r = child.GetComponent<Renderer>();
						if ( r == null ) {
							break;
						}

						r.enabled = false;
						break;
					}
				}
			}
		}

		eff.setColor( disableColor );
	}
}
