/*
 * Resource type whose abstract kick takes an optional parent, modifier and delete callback, and
 * returns a handle.
 */
using System;

using UnityEngine;

/// <summary>
/// エフェクト生成クラス
/// </summary>

public abstract class AbstractEffectKicker : AbstractResourceContainer {
	public abstract IHandle kick(Transform root = null, Action<AbstractEffect> modifyFunc = null, Action deleteCallback = null);
}
