/*
 * Cut-in that also runs as a task. emit starts the base effect plus each optional tween player in
 * _optionTps, which must therefore be assigned. update returns CONTINUE until the base effect's
 * finish callback has run, then SUCCESS. The two wait times are serialized and exposed read-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 冒険カットインエフェクトの基底
/// </summary>
public class AdventureCutIn : AbstractCutInEffect, ITask
{

    // オプションで出てくる演出たち
    [SerializeField]
    protected List<TweenersPlayer> _optionTps = null;

    // カットインが退場し始めるまでの、カットインが出現し終わってからのディレイ時間
    // @description 親スクリプトでこの値を任意で変更して良い
    [SerializeField]
    protected float _beforeWaitTime = 0.5f;
    public float beforeWaitTime { get { return _beforeWaitTime; } }

    // カットインが出現し終わったらの、退場し終わるまでの待機時間
    // @description 親スクリプトでこの値を任意で変更して良い
    [SerializeField]
    protected float _afterWaitTime = 1f;
    public float afterWaitTime { get { return _afterWaitTime; } }

    // カットアウトが終了した
    private bool _isEnd = false;

    //========================================================
    // 実装
    //========================================================
    public override void emit(Action onFinished = null)
    {
        // Reset so that a cut-in emitted again is not reported finished at once; the flag is set
        // only after the caller's onFinished has run.
        this._isEnd = false;
        base.emit(() =>
        {
            if(onFinished != null) { onFinished(); }
            this._isEnd = true;
        });

        // オプションで出てくる演出を再生する
        _optionTps.ForEach( (tp) => tp.playStartTweenerList() );
    }

    /// <summary>
    /// タスク初期化処理
    /// </summary>
    public virtual void init()
    {
    }

    /// <summary>
    /// タスク稼働
    /// </summary>
    /// <returns>結果</returns>
    public virtual TaskSystem.RESULT update()
    {
        return (_isEnd) ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.CONTINUE; 
    }

    /// <summary>
    /// タスク終了処理
    /// </summary>
    public virtual void end()
    {
    }
}
