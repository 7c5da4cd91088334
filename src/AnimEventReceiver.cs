/*
 * Turns string-keyed events into three kinds of action: registered callbacks, spawned effects, and
 * sound or voice playback. The private handlers each take one string, the form that Unity
 * animation events can call by name. Effects are spawned either under this object's transform or
 * under _worldRoot, can be tinted by the _getColor delegate, and every emitted handle is passed to
 * _onCallEmit when that is set. The "ToRemove" variants also store their handles in
 * _removeEffectMarks. Those effects stay alive until removeMarkingEffects, or the onRemoveEffects
 * event, stops them and clears the list. Five serialized floats are exposed for other code to read
 * and write.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// アニメメーションのイベントをレシーバーで受け取る.
/// </summary>
public class AnimEventReceiver : MonoBehaviour, IReceiver<string>
{
	// コールバック登録用デリゲート.
	private Receiver<string> _receiver = new Receiver<string>();
	
	// エフェクトカラーを取得するデリゲート.
	private Func<Color> _getColor = null;
	
	// エフェクト発生時に呼ばれるデリゲート.
	private Action<IHandle> _onCallEmit = null;
	
	// ワールドの親オブジェクト.
	[SerializeField] protected GameObject _worldRoot = null;
	
	// ワールドの親オブジェクト用GameObject.
	public GameObject worldRoot{ set{ _worldRoot = value; } }

	// 共有バリュー.
	[SerializeField] private float _shareValue0 = default( float );
	[SerializeField] private float _shareValue1 = default( float );
	[SerializeField] private float _shareValue2 = default( float );
	[SerializeField] private float _shareValue3 = default( float );
	[SerializeField] private float _shareValue4 = default( float );

	/// <summary>
	/// 共有バリュー.
	/// </summary>	
	public float shareValue0{ get{return _shareValue0;} set{ _shareValue0 = value; } }
	public float shareValue1{ get{return _shareValue1;} set{ _shareValue1 = value; } }
	public float shareValue2{ get{return _shareValue2;} set{ _shareValue2 = value; } }
	public float shareValue3{ get{return _shareValue3;} set{ _shareValue3 = value; } }
	public float shareValue4{ get{return _shareValue4;} set{ _shareValue4 = value; } }

	/// <summary>
	/// アニメー完了コールバック登録.
	/// </summary>
	public IHandle addCB( string key , Action callback )
	{
		// The parameterless callback is wrapped so both overloads share one registry. The event
		// argument is discarded, and a null callback is checked only when the event fires.
		return this.addCB( key, delegate( object arg ){
			if( callback != null ){ callback(); }
		});
	}

	/// <summary>
	/// アニメー完了コールバック登録.
	/// </summary>
	public IHandle addCB( string key , Action<object> callback )
	{
		// The returned handle is what rmCB needs in order to unregister this callback.
		return _receiver.addCB( key, callback );
	}

	/// <summary>
	/// 登録削除.
	/// </summary>
	public void rmCB( IHandle h )
	{
		// A null handle is ignored, so callers can pass one that was never set.
		if( h == null ){ return; }
		_receiver.rmCB( h );
	}

	/// <summary>
	/// エフェクトカラー取得デリゲート登録.
	/// </summary>
	public void setColorDelegate( Func<Color> getColor )
	{
		// This replaces any earlier delegate. Passing null makes both colour-change emitters
		// return null without spawning anything.
		_getColor = getColor;
	}

	/// <summary>
	/// エフェクト発生時に呼ばれるデリゲートの登録.
	/// </summary>
	public void setOnCallEmitDelegate( Action<IHandle> onCallEmit )
	{
		_onCallEmit = onCallEmit;
	}

	// 消したいエフェクトのマーキング用.
	private List<IHandle> _removeEffectMarks = new List<IHandle>();

	/// <summary>
	/// エフェクトのマーキングを解除.
	/// </summary>
	public void removeMarkingEffects()
	{
		// Null entries come from emitters that returned null because _worldRoot or _getColor was
		// unset, and they are skipped here.
		foreach( IHandle iH in _removeEffectMarks )
		{
			if( iH == null ){ continue; }
			EffectManager.getInstance().stop( iH );
		}
		// The list is cleared after stopping, so each marked effect is stopped only once, and
		// later marks start a new batch.
		_removeEffectMarks.Clear();
	}

	/// <summary>
	/// アニメーション終了時に呼ばれる
	/// </summary>
	/// <param name="arg"></param>
	private void onAnimEnd( int arg ){}

	/// <summary>
	/// 汎用イベントイベントが呼ばれたとき.
	/// </summary>
	/// <param name="key"></param>
	private void onEvent( string key )
	{
		// Callbacks registered under this key are invoked with a null argument.
		_receiver.callCB( key, null );
	}

	/// <summary>
	/// エフェクトを発生させる.
	/// </summary>
	/// <param name="kickerPath"></param>
	private void onOwnEffect( string kickerPath )
	{
		this.emitOwnEffect( kickerPath );
	}
	
	/// <summary>
	/// エフェクトを発生させる.(消し去りように印をつける。)
	/// </summary>
	/// <param name="kickerPath"></param>
	private void onOwnEffectToRemove( string kickerPath )
	{
		// The handle is kept so that a later removeMarkingEffects call can stop this effect.
		_removeEffectMarks.Add( this.emitOwnEffect( kickerPath ) );
	}
	
	/// <summary>
	/// エフェクトを発生させる.(発生時コールバックあり。)
	/// </summary>
	/// <param name="kickerPath"></param>
	private IHandle emitOwnEffect( string kickerPath )
	{
		// The effect is parented to this object's transform, so it follows the animated object.
		IHandle h = EffectManager.getInstance().emitByKicker( kickerPath, this.gameObject.transform );
		if( _onCallEmit != null ){ _onCallEmit( h ); }
		return h;
	}
	
	/// <summary>
	/// カラーを指定したエフェクトを発生させる.
	/// </summary>
	private void onOwnEffectColorChange( string kickerPath )
	{
		this.emitOwnEffectColorChange( kickerPath );
	}
	
	/// <summary>
	/// カラーを指定したエフェクトを発生させる.(消し去りように印をつける。)
	/// </summary>
	private void onOwnEffectColorChangeToRemove( string kickerPath )
	{
		_removeEffectMarks.Add( this.emitOwnEffectColorChange( kickerPath ) );
	}
	
	/// <summary>
	/// カラーを指定したエフェクトを発生させる.
	/// </summary>
	private IHandle emitOwnEffectColorChange( string kickerPath )
	{
		// With no colour delegate, nothing is emitted and null is returned. The ToRemove caller
		// then stores a null mark, which removeMarkingEffects skips.
		if( _getColor == null ){ return null; }
		// The tint callback checks _getColor again because the delegate can be replaced or cleared
		// between emission and the callback.
		IHandle h = EffectManager.getInstance().emitByKicker( kickerPath, this.gameObject.transform,
		                                                                  delegate( AbstractEffect effectObject )
		{
			// カラーリング開始.
			if( _getColor == null ){ return; }
			var effectColored = effectObject.GetComponent<AbstractEffect>();
			effectColored.setColor( _getColor() );
		});
		if( _onCallEmit != null ){ _onCallEmit( h ); }
		return h;
	}

	/// <summary>
	/// ルート直下にエフェクトを発生させる.
	/// </summary>
	/// <param name="kickerPath"></param>
	private void onRootEffect( string kickerPath )
	{
		this.emitRootEffect( kickerPath );
	}
	
	/// <summary>
	/// ルート直下にエフェクトを発生させる.(消し去りように印をつける。)
	/// </summary>
	/// <param name="kickerPath"></param>
	private void onRootEffectToRemove( string kickerPath )
	{
		_removeEffectMarks.Add( this.emitRootEffect( kickerPath ) );
	}
	
	/// <summary>
	/// ルート直下にエフェクトを発生させる.(発生時コールバックあり。)
	/// </summary>
	/// <param name="kickerPath"></param>
	private IHandle emitRootEffect( string kickerPath )
	{
		// With no world root assigned, no effect is spawned and null is returned.
		if( _worldRoot == null ){ return null; }
		// Parenting to _worldRoot rather than this transform keeps the effect from following this
		// object.
		IHandle h = EffectManager.getInstance().emitByKicker( kickerPath, _worldRoot.transform );
		if( _onCallEmit != null ){ _onCallEmit( h ); }
		return h;
	}
	
	/// <summary>
	/// ルート直下にカラーを指定したエフェクトを発生させる.
	/// </summary>
	private void onRootEffectColorChange( string kickerPath )
	{
		this.emitRootEffectColorChange( kickerPath );
	}
	
	/// <summary>
	/// ルート直下にカラーを指定したエフェクトを発生させる.(消し去りように印をつける。)
	/// </summary>
	private void onRootEffectColorChangeToRemove( string kickerPath )
	{
		_removeEffectMarks.Add( this.emitRootEffectColorChange( kickerPath ) );
	}
	
	/// <summary>
	/// ルート直下にカラーを指定したエフェクトを発生させる.
	/// </summary>
	private IHandle emitRootEffectColorChange( string kickerPath )
	{
		if( _worldRoot == null ){ return null; }
		// Both the root and the colour delegate are required, and either one missing yields null.
		if( _getColor == null ){ return null; }
		IHandle h = EffectManager.getInstance().emitByKicker(
			kickerPath,
			_worldRoot.transform,
		    delegate( AbstractEffect effectObject )
		{
			// カラーリング開始.
			if( _getColor == null ){ return; }
			var effectColored = effectObject.GetComponent<AbstractEffect>();
			effectColored.setColor( _getColor() );
		});
		if( _onCallEmit != null ){ _onCallEmit( h ); }
		return h;
	}

	/// <summary>
	/// マーキングしたエフェクトを解除.
	/// </summary>
	private void onRemoveEffects()
	{
		this.removeMarkingEffects();
	}

	/// <summary>
	/// サウンドを再生する
	/// </summary>
	/// <param name="seKey"></param>
	private void onSoundEffect( string seKey )
	{
		// The helper is called in static form with the SoundManager singleton, and looks up the
		// sound effect by key.
		SoundManagerExtension.playSEByKey( SoundManager.getInstance(), seKey );
	}

	/// <summary>
	/// ボイスを再生する
	/// </summary>
	/// <param name="voKey"></param>
	private void onVoice( string voKey )
	{
		SoundManagerExtension.playVoiceByKey( SoundManager.getInstance(), voKey );
	}
}
