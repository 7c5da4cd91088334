/*
 * Cockpit icon for the local player's current character that plays short luck, HP and avoid
 * effects. init starts the icon tween and a coroutine. The coroutine reads the character and
 * records its starting luck and HP. It then loads the five effect prefabs one after another and
 * builds a pool of three hidden copies of each before calling onEnd. Each Update compares current
 * luck and HP with the previous values and plays a free pooled effect in the direction of the
 * change. OnDestroy releases the five resource handles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー表示用のアイコン
/// </summary>
public class CockpitIconPlayer : AbstractCockpitIcon
{
	//===========================================================================
	// 定数
	//===========================================================================
	static readonly uint EFFECT_MAX_NUM = 3;
	static readonly string EFFECT_LUCK_UP = "EffectLuckUp";
	static readonly string EFFECT_LUCK_DOWN = "EffectLuckDown";
	static readonly string EFFECT_HP_UP = "EffectHpUp";
	static readonly string EFFECT_HP_DOWN = "EffectHpDown";
	static readonly string EFFECT_AVOID = "EffectAvoid";

	//===========================================================================
	// フィールド
	//===========================================================================
	//=======================================
	// [Unity]Inspectorフィールド
	//=======================================
	[SerializeField] private GameObject _effectParent = null;

	//=======================================
	// フィールド
	//=======================================
	private PlayerCharacter _character = null;
	/// <summary>
	/// Last observed values; a change is acted on once, and then these take the new value.
	/// </summary>
	private uint _prevLuck = 0;
	private uint _prevHp = 0;

	//=======================================
	// ハンドル
	//=======================================
	private IHandle _luckUpHdl = null;
	private IHandle _luckDownHdl = null;
	private IHandle _hpUpHdl = null;
	private IHandle _hpDownHdl = null;
	private IHandle _avoidHdl = null;

	//=======================================
	// HPエフェクト制御
	//=======================================
	private bool _stopHpEffect = false;
	/// <summary>
	/// While true, HP changes are ignored and _prevHp is not updated, so re-enabling compares
	/// against the HP from before the pause.
	/// </summary>
	public bool stopHpEffect { get { return _stopHpEffect; } set { _stopHpEffect = value; } }

	//=======================================
	// エフェクト
	//=======================================
	private TweenersPlayer[] _effectLuckUp = new TweenersPlayer[EFFECT_MAX_NUM];
	private TweenersPlayer[] _effectLuckDown = new TweenersPlayer[EFFECT_MAX_NUM];
	private TweenersPlayer[] _effectHpUp = new TweenersPlayer[EFFECT_MAX_NUM];
	private TweenersPlayer[] _effectHpDown = new TweenersPlayer[EFFECT_MAX_NUM];
	private TweenersPlayer[] _effectAvoid = new TweenersPlayer[EFFECT_MAX_NUM];
	
	//===========================================================================
	// 関数
	//===========================================================================
	/**
	 * 初期化.
	 *  @param	followObj	アイコンオブジェクト
	 *  @param	scene		シーンオブジェクト
	 *  @param	onEnd		終了時処理
	 */
	public void init(
		  GameObject	followObj,
		  GameMainScene		scene,
		  System.Action		onEnd
	)
	{
		init(scene, followObj);
		player.playStartTweenerList();
		// Unity runs the coroutine up to its first yield inside StartCoroutine, so _character and
		// the previous values are set before init returns and Update can read them.
		StartCoroutine(initRoutine(onEnd));
	}

	//--------------------------------------------------------------------
	/**
	 * 回避エフェクトの再生
	 */
	//--------------------------------------------------------------------
	public void playEffectAvoid()
	{
		// Plays the first pooled avoid effect whose start tween is not running; if all are busy,
		// the call does nothing.
		foreach(TweenersPlayer tp in _effectAvoid)
		{
			if(tp.isStartTweenerListEnded())
			{
				tp.gameObject.SetActive(true);
				tp.playStartTweenerList();
				break;
			}
		}
	}

	//--------------------------------------------------------------------
	/**
	 * Update.
	 */
	//--------------------------------------------------------------------
	protected override void Update()
	{
		// 運エフェクト.
		surveillanceLuck();
		// HPエフェクト.
		surveillanceHpDown();
		// 親Update.
		base.Update();
	}

	//--------------------------------------------------------------------
	/**
	 * 破棄時処理.
	 */
	//--------------------------------------------------------------------
	protected void OnDestroy()
	{
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if(resMgr != null)
		{
			// Each handle is released and cleared; nothing is released when the manager lookup
			// returns null.
			resMgr.unload(_luckUpHdl);
			_luckUpHdl = null;
			resMgr.unload(_luckDownHdl);
			_luckDownHdl = null;
			resMgr.unload(_hpUpHdl);
			_hpUpHdl = null;
			resMgr.unload(_hpDownHdl);
			_hpDownHdl = null;
			resMgr.unload(_avoidHdl);
			_avoidHdl = null;
		}
	}

	//--------------------------------------------------------------------
	/**
	 * 初期化用Coroutine.
	 */
	//--------------------------------------------------------------------
	private IEnumerator initRoutine(System.Action onEnd)
	{
		// プレイヤー取得
		_character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		_prevLuck = _character.luck;
		_prevHp = _character.hp;
		// リソースマネージャ
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		bool isLoading = false;
		// One completion callback and one flag are shared by all five loads, which is why they run
		// strictly one at a time: each load sets the flag, waits frames until the callback clears
		// it, then builds its pool.
		var end = new System.Action<GameObject>((go) =>{ isLoading = false; });

		// リソースロード＆エフェクト生成
		isLoading = true;
		_luckUpHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.COCKPIT, EFFECT_LUCK_UP, end);
		while(isLoading) yield return null;
		// If no prefab comes back, createEffects leaves this pool's entries null, and the
		// surveillance methods skip null entries.
		createEffects(resMgr.getResource<GameObject>(_luckUpHdl), _effectLuckUp);

		isLoading = true;
		_luckDownHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.COCKPIT, EFFECT_LUCK_DOWN, end);
		while(isLoading) yield return null;
		createEffects(resMgr.getResource<GameObject>(_luckDownHdl), _effectLuckDown);

		isLoading = true;
		_hpUpHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.COCKPIT, EFFECT_HP_UP, end);
		while(isLoading) yield return null;
		createEffects(resMgr.getResource<GameObject>(_hpUpHdl), _effectHpUp);

		isLoading = true;
		_hpDownHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.COCKPIT, EFFECT_HP_DOWN, end);
		while(isLoading) yield return null;
		createEffects(resMgr.getResource<GameObject>(_hpDownHdl), _effectHpDown);

		isLoading = true;
		_avoidHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.COCKPIT, EFFECT_AVOID, end);
		while(isLoading) yield return null;
		createEffects(resMgr.getResource<GameObject>(_avoidHdl), _effectAvoid);

		// 終了処理
		if(onEnd != null) onEnd();
	}
	
	//--------------------------------------------------------------------
	/**
	 * エフェクト生成.
	 */
	//--------------------------------------------------------------------
	private void createEffects(GameObject prefab,  TweenersPlayer[] effects)
	{
		// Returning here leaves every entry of the given pool null.
		if(prefab == null) return;

		for(int i = 0; i < EFFECT_MAX_NUM; i++)
		{
			// エフェクト
			GameObject obj = Object.Instantiate(prefab) as GameObject;
			Sys.assert(obj != null, "Cant create the GameObject.");
			effects[i] = obj.GetComponent<TweenersPlayer>();
			Sys.assert(effects[i] != null, "Please add TweenersPlayer Component.");
			// Parented under the effect root with scale reset to one, so the copies sit on the
			// icon at prefab size; they stay inactive until a surveillance or avoid call plays
			// them.
			effects[i].transform.parent = _effectParent.transform;
			effects[i].transform.localScale = Vector3.one;
			effects[i].gameObject.SetActive(false);
		}
	}

	//--------------------------------------------------------------------
	/**
	 * 運エフェクト.
	 */
	//--------------------------------------------------------------------
	private void surveillanceLuck()
	{
		// Luck example: previous 5 and current 7 pick the luck-up pool with no sound; previous 7
		// and current 4 pick luck-down and play the LUCK_DOWN sound.
		if(_prevLuck == _character.luck) return;

		bool isUp = _prevLuck < _character.luck;
		TweenersPlayer[] effects = isUp ? _effectLuckUp : _effectLuckDown;
		SoundManager soundManager = SingletonBaseWithGameObject<SoundManager>.getInstance();

		foreach(TweenersPlayer tp in effects)
		{
			// Entries are null while the pool is still loading or when its prefab was missing, so
			// changes in that window update _prevLuck without playing an effect.
			if(tp != null && tp.isStartTweenerListEnded())
			{
				 // 下降の場合
				if (!isUp)
				 soundManager.playSE(SoundDef.SE_COMMON.LUCK_DOWN);

				tp.gameObject.SetActive(true);
				tp.playStartTweenerList();
				break;
			}
		}
		// Updated even when no pooled effect was free, so a missed change is not replayed on later
		// frames.
		_prevLuck = _character.luck;
	}

	//--------------------------------------------------------------------
	/**
	 * HPエフェクト.
	 */
	//--------------------------------------------------------------------
	private void surveillanceHpDown()
	{
		// Returns before _prevHp is updated; e.g. with HP 100 when paused and 60 when resumed, one
		// HP-down effect plays on the next frame.
		if(_stopHpEffect) return;

		if(_prevHp == _character.hp) return;

		bool isUp = _prevHp < _character.hp;
		TweenersPlayer[] effects = isUp ? _effectHpUp : _effectHpDown;
		// Unlike luck, HP plays a sound in both directions, chosen together with the pool.
		SoundDef.SE_COMMON se = isUp ? SoundDef.SE_COMMON.HP_RECOVERED : SoundDef.SE_COMMON.HP_DECREASED;
		SoundManager soundManager = SingletonBaseWithGameObject<SoundManager>.getInstance();

		foreach(TweenersPlayer tp in effects)
		{
			if(tp != null && tp.isStartTweenerListEnded())
			{
				// SE再生
				soundManager.playSE(se);

				tp.gameObject.SetActive(true);
				tp.playStartTweenerList();
				break;
			}
		}
		// Same rule as for luck: the new value is recorded whether or not an effect played.
		_prevHp = _character.hp;
	}
}
