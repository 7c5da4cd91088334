
/*
 * Picks and launches battle hit effects and sounds for one unit controller, choosing by the unit's
 * attack attribute or its status conditions. playSEFromAttr stores the attribute from selectAttr;
 * a following emitEffectFromAttr reuses that attribute, then clears it, and selects one itself if
 * none is stored. When any of the unit's effectConditions has a color table entry, the debuff
 * kicker replaces the attribute kicker. Launched effects are tinted by selectCondition's color.
 * Handles are kept until stopEffects. unit must be set before any play call.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// @brief 演出のエフェクトを補助するクラス.
/// @par [使用方法]
/// (1) ユニットコントローラのインスタンスが生成された際に、
///     setterで自身のユニットコントローラを登録する
/// -- (2) playSEFromAttr メソッドで SETABLE_SE 型の SE を再生
/// -- (3) emitEffectFromAttr メソッドで EFFECT 型のエフェクトを再生
/// (4) 使用終了後は stopEffects メソッドでエフェクトの終了が必要
/// ※ (2) と (3) は順番は逆でも問題ない
public class BattleEffectSupporter {
	/// <summary>状態異常による亀裂色</summary>
	/// 敵に付与した状態異常によってエフェクトの色を変える
	public static readonly Hashtable EFFECT_CONDITION_COLOR_TABLE = new Hashtable {
		{ AbstractUnit.CONDITION.POISON			, new Color(0.377f, 0.102f, 0.624f) },
		{ AbstractUnit.CONDITION.SEAL_ASSIST	, new Color(1.000f, 0.000f, 0.000f) },
		{ AbstractUnit.CONDITION.SEAL_EXIT		, new Color(1.000f, 0.000f, 0.000f) },
		{ AbstractUnit.CONDITION.SEAL_ITEM		, new Color(1.000f, 0.000f, 0.000f) },
		{ AbstractUnit.CONDITION.SEAL_RELOAD	, new Color(1.000f, 0.000f, 0.000f) },
		{ AbstractUnit.CONDITION.PARALYSIS		, new Color(1.000f, 0.894f, 0.302f) },
		{ AbstractUnit.CONDITION.CONFUSION		, new Color(0.941f, 0.392f, 1.000f) },
		{ AbstractUnit.CONDITION.FAINT			, new Color(1.000f, 0.243f, 0.243f) },
		{ AbstractUnit.CONDITION.WEAK			, new Color(0.529f, 0.902f, 1.000f) },
		{ AbstractUnit.CONDITION.DARKNESS		, new Color(0.502f, 0.078f, 0.502f) },
		{ AbstractUnit.CONDITION.CALAMITY		, new Color(1.000f, 0.843f, 0.000f) },
	};

	/// <summary>属性による亀裂色</summary>
	public static readonly Hashtable EFFECT_ATTR_COLOR_TABLE = new Hashtable {
		{ BattleAttr.ATTR.NONE    , new Color(0.157f, 0.314f, 1.000f) },
		{ BattleAttr.ATTR.FIRE	  , new Color(1.000f, 0.314f, 0.251f) },
		{ BattleAttr.ATTR.ICE	  , new Color(0.647f, 1.000f, 1.000f) },
		{ BattleAttr.ATTR.THUNDER , new Color(1.000f, 1.000f, 0.392f) },
		{ BattleAttr.ATTR.EARTH	  , new Color(0.471f, 0.314f, 0.157f) },
		{ BattleAttr.ATTR.WIND	  , new Color(0.251f, 1.000f, 0.000f) },
	};

	/// @briefエフェクトの色
	private Color _effectColor = Color.white;

	/// @brief エフェクトハンドル保持
	private List<IHandle> _effectHandles = new List<IHandle>();
	
	/// @brief 標的ユニットの取得（設定含む）
	public AbstractBattleUnitController unit{
		get{ return _unit; }
		set{ _unit = value; }
	}

	/// @brief 属性依存のSE再生
	public IHandle playSEFromAttr( Hashtable sePathes ) {
		// The attribute is stored so that the following emitEffectFromAttr uses the same one
		// rather than selecting again.
		_effectAttr = _unit.selectAttr();
		// sePathes must map the selected attribute to an SE_BATTLE_PLAYER value; a missing key
		// yields null, and the unboxing cast then throws.
		IHandle se = SoundManagerExtension.playSE(SingletonBaseWithGameObject<SoundManager>.getInstance(), (SoundDef.SE_BATTLE_PLAYER)sePathes[_effectAttr.Value]);
		return se;
	}
	/// @brief 属性依存のエフェクト再生
	public IHandle emitEffectFromAttr( Transform root, Hashtable kickerPathes, string debuffKickerPath ){
		
		// デバフ攻撃であれば、その属性を保持する
		if( _effectAttr == null ){
			// Selects only when playSEFromAttr has not already stored an attribute.
			_effectAttr = _unit.selectAttr();
		}
		
		var rs = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		
		// 状態異常は号令によって必ずエフェクトが発生するため、状態のみチェける
		AbstractEffectKicker kicker = null;
		// The loop only tests whether some condition has a color entry; the kicker path does not
		// depend on which condition it is.
		foreach( AbstractUnit.CONDITION cond in unit.effectConditions ){
			if(!EFFECT_CONDITION_COLOR_TABLE.ContainsKey(cond)){ continue; }
			// カラー変更状態異常エフェクト
			if(!rs.tryGetResource<AbstractEffectKicker>(PathDef.TYPE.EFFECT, debuffKickerPath, out kicker)){ continue; }
			break;
		}
		// Falls back to the attribute kicker when no debuff kicker was obtained.
		if( kicker == null ){
			// エフェクター未登録なので属性エフェクターを取得
			string path = kickerPathes[_effectAttr.Value] as string;
			// Returns null without launching when the attribute kicker is not found, and
			// _effectAttr stays set for the next call.
			if(!rs.tryGetResource<AbstractEffectKicker>(PathDef.TYPE.EFFECT, path, out kicker)){ return null; }
		}
		
		Sys.assert(kicker != null, "effect kicker \"" + debuffKickerPath + "\" is null.");
		
		// エフェクト発動
		IHandle effect = emitEffectAndSaveHandle(root, kicker);
		// Cleared so that the next hit selects its attribute anew.
		_effectAttr = null;				// (必要になるまで)使用しない
		return effect;
	}
	/// @brief 属性依存のエフェクト再生
	public IHandle emitEffectFromAttr( Transform root, Hashtable kickers, AbstractEffectKicker debuffKicker ){
		
		// デバフ攻撃であれば、その属性を保持する
		if( _effectAttr == null ){
			_effectAttr = _unit.selectAttr();
		}
		
		// 状態異常は号令によって必ずエフェクトが発生するため、状態のみチェける
		AbstractEffectKicker kicker = null;
		foreach( AbstractUnit.CONDITION cond in unit.effectConditions ){
			if(!EFFECT_CONDITION_COLOR_TABLE.ContainsKey(cond)){ continue; }
			// カラー変更状態異常エフェクト
			kicker = debuffKicker;
			break;
		}
		if( kicker == null ){
			// エフェクター未登録なので属性エフェクターを取得
			kicker = (AbstractEffectKicker)kickers[_effectAttr.Value];
		}
		// エフェクト発動
		IHandle effect = emitEffectAndSaveHandle(root, kicker);
		_effectAttr = null;				// (必要になるまで)使用しない
		return effect;
	}
	/// <summary>エフェクトの発動を保存ハンドルを返す</summary>
	public IHandle emitEffectAndSaveHandle(Transform root, AbstractEffectKicker kicker) {
		// The tint uses selectCondition, which is evaluated separately from the effectConditions
		// loop; an effect is tinted only when that condition is in the table.
		IHandle effect = kicker.kick(
				root 					// 位置設定親
				, (eff) => {			// カラー変更処理
					AbstractUnit.CONDITION effectCondition = unit.selectCondition();
					if (!EFFECT_CONDITION_COLOR_TABLE.ContainsKey(effectCondition)) {
						return;
					}

					eff.setColor((Color)EFFECT_CONDITION_COLOR_TABLE[effectCondition]);
				}
			)
		;
		
		saveHandle(effect);
		return effect;
	}

	public void setColorByAttr( BattleAttr.ATTR attr ){
		// An attribute missing from the table throws, because the null entry cannot unbox to
		// Color.
		_effectColor = (Color)EFFECT_ATTR_COLOR_TABLE[attr];
	}
	
	public void setColorByCondition( AbstractUnit.CONDITION condition ){
		_effectColor = (Color)EFFECT_CONDITION_COLOR_TABLE[condition];
	}
	
	/// <summary>エフェクト色の取得.</summary>
	public Color getEffectColor() {
		return _effectColor;
	}

	/// @brief 停止エフェクトの保持ハンドル保存処理
	private void saveHandle( IHandle h ){
		_effectHandles.Add( h );
	}
	
	/// @brief 演出パラメータの破棄
	public void stopEffects(){
		EffectManager rs = SingletonBaseWithGameObject<EffectManager>.getInstance();
		// If EffectManager is null, the handles are kept, so a later call can still stop them.
		if (rs != null) {
			foreach (IHandle h in _effectHandles) {
				rs.stop(h);
			}
			_effectHandles.Clear();
		}
	}

	// 標的ユニット
	private AbstractBattleUnitController _unit;

	/// @brief 攻撃による属性の保持
	private System.Nullable<BattleAttr.ATTR> _effectAttr;
}
