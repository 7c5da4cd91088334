/*
 * Combines the particle systems and animators listed in serialized fields into one effect that
 * callers drive as a unit. actEffects fans every public operation out to each ParticleParam and
 * then each AnimatorParam through IEffectParam. Each Update calls execute on all of them. A
 * particle param deactivates its system once it has neither emission nor particles. An animator
 * param runs a state machine that waits _delay, shows the animator for _lifeTime and then
 * deactivates it. When no param still has an active object, the effect fires its own finish
 * callback and destroys its GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultipleEffect : AbstractEffect
{
    /** 終了通知. */
    private Action _onFinished;

    /** パーティクルパラメータ. */
    [SerializeField]
    private List<ParticleParam> _particleParams;
    /** アニメーションパラメータ. */
    [SerializeField]
    private List<AnimatorParam> _animParams;

    /**
     * エフェクトパラメータのインターフェース.
     */
    private interface IEffectParam : IEffect
    {
        /**
         * 処理.
         */
        void execute();

        /** 再生中エフェクトが存在するか. */
        bool isAliveEffect { get; }
    }

    /**
     * パーティクル制御用パラメータ.
     */
    [Serializable]
    private class ParticleParam : IEffectParam
    {
        /** 終了通知. */
        private Action _onFinished;

        /** パーティクル */
        [SerializeField]
        private ParticleSystem _particle;

        /** 再生中エフェクトが存在するか. */
        public bool isAliveEffect
        {
            // Stays true until execute deactivates the particle object and drops the reference,
            // which is what MultipleEffect.Update waits for.
            get { return _particle != null && _particle.gameObject.activeInHierarchy; }
        }

        /** アルファ保存. */
        private float? _orgAlpha;

        /**
         * 初期化.
         * 
         * @param parent  ワールド関連
         * @param root    ローカル関連
         * @param param   指定パラメータ
         */
        public void init(Transform parent, Transform root, AbstractEffect.Param param = null)
        {
            if (_particle != null)
            {
                // Pauses and hides the system with emission off, so nothing shows until emit turns
                // all three back on.
                _particle.Pause();
                _particle.renderer.enabled = false;
                _particle.enableEmission = false;
            }
        }

        /**
         * エフェクト終了通知付き再生.
         * 
         * @param onFinished  エフェクト終了通知
         */
        public void emit(Action onFinished = null)
        {
            this._onFinished = onFinished;

            if (_particle != null)
            {
                _particle.enableEmission = true;
                _particle.renderer.enabled = true;
                _particle.Play();
            }
        }

        /**
         * エフェクト再生を停止(描画は終了するまで続く).
         */
        public void stopEmit()
        {
            if (_particle != null)
            {
                // Only new emission stops; existing particles live on, so isAlive stays true while
                // particleCount is above zero.
                _particle.enableEmission = false;
                _particle.Stop();
            }
        }

        /**
         * 停止.
         */
        public void stop()
        {
            if (_particle == null) { return; }

            _particle.enableEmission = false;
            _particle.Stop();
            // With emission off and the particles cleared, isAlive turns false, so the next
            // execute finishes the param.
            _particle.Clear();
        }

        /**
         * 色を指定.
         * 
         * @param color  指定する色
         */
        public void setColor(Color color)
        {
            if (_particle == null) { return; }

            _particle.startColor = color;
        }

        /**
         * α制御モード開始.
         */
        public void startAlphaMode()
        {
            // Restores any earlier alpha first, so the saved value is the original one and not an
            // already scaled one. With alpha 0.8 and rate 0.5, a second start would otherwise save
            // 0.4.
            endAlphaMode();    // 強制リセット

            if (_particle == null) { return; }

            _orgAlpha = _particle.startColor.a;
        }

        /**
         * αを指定.
         * 
         * @param rate  元の色に対するαの割合(0～1)
         */
        public void setAlphaRate(float rate)
        {
            // Does nothing outside alpha mode, which a non-null _orgAlpha marks.
            if (_particle == null || _orgAlpha == null) { return; }

            Color color = _particle.startColor;
            // Scales the saved alpha, not the current one, so rates do not compound: original 0.8
            // at rate 0.5 gives 0.4, then rate 1 gives 0.8 again.
            color.a = _orgAlpha.Value * rate;
            _particle.startColor = color;
        }

        /**
         * α制御モード終了.
         */
        public void endAlphaMode()
        {
            if (_particle == null) { return; }
            if (_orgAlpha == null) { return; }

            Color color = _particle.startColor;
            color.a = _orgAlpha.Value;
            _particle.startColor = color;

            _orgAlpha = null;
        }

        /**
         * 処理.
         */
        public void execute()
        {
            // On finishing, the callback fires, the system is deactivated and the reference is
            // dropped. Later calls then find no particle and an already cleared callback, so
            // nothing repeats.
            if (!isAlive())
            {
                onFinished();

                if (_particle != null)
                {
                    _particle.gameObject.SetActive(false);
                    _particle = null;
                }
            }
        }

        /**
         * 生存か.
         * 
         * @return 生きているか
         */
        private bool isAlive()
        {
            ParticleSystem particle = _particle;
            if (particle == null) { return false; }
            // Being alive needs Unity's IsAlive plus either emission still on or particles left.
            // After stopEmit, only the remaining particles keep it alive.
            if (!particle.IsAlive()) { return false; }

            if (particle.enableEmission 
             || 0 < particle.particleCount)
            {
                return true;
            }

            return false;
        }

        /**
         * 再生終了.
         */
        private void onFinished()
        {
            if (_onFinished != null)
            {
                _onFinished();
                // Cleared after the call so the callback fires at most once per emit.
                _onFinished = null;
            }
        }
    }

    /**
     * アニメーション制御用パラメータ.
     */
    [Serializable]
    private class AnimatorParam : IEffectParam
    {
        /** 終了通知. */
        private Action _onFinished;

        /** アニメータ */
        [SerializeField]
        private Animator _anim;

        /** 再生用タイマー. */
        private float _timer;

        /** エフェクトのレンダラー. */
        private Renderer[] _renderers;

        /** エフェクトのメッシュカラー. */
        private MeshController[] _colors;

        /** エフェクトのアルファ保存用. */
        private float[] _orgAlphas;

        /** FSMシステム.  */
        private FSMSystem _fsm = new FSMSystem();
        /** 処理シーケンス.  */
        private enum SEQ
        {
            /** 初期状態. */ INIT,
            /** 開始待機. */ WAIT,
            /** 再生中. */   PLAYING,
            /** 終了. */     END
        }

        /** 開始前待機時間. */
        [SerializeField]
        private float _delay;
        /** ループ無限の場合の再生時間. */
        private const float LOOP_LIFE_TIME = -1.0f;
        /** 再生時間. */
        [SerializeField]
        private float _lifeTime;

        /** 再生中エフェクトが存在するか. */
        public bool isAliveEffect
        {
            get { return _anim != null && _anim.gameObject.activeInHierarchy; }
        }

        /**
         * コンストラクタ.
         */
        public AnimatorParam()
        {
            // Maps each SEQ state to its entry and per-frame handlers. INIT is given no FSMState,
            // and END has no exec handler.
            _fsm.init<SEQ>(new Dictionary<SEQ, FSMState>
            {
                { SEQ.INIT,    null },
                { SEQ.WAIT,    new FSMState(entryWait,    execWait,    null) },
                { SEQ.PLAYING, new FSMState(entryPlaying, execPlaying, null) },
                { SEQ.END,     new FSMState(entryEnd,     null,        null) },
            });
        }

        /**
         * 初期化.
         * 
         * @param parent  ワールド関連
         * @param root    ローカル関連
         * @param param   指定パラメータ
         */
        public void init(Transform parent, Transform root, AbstractEffect.Param param = null)
        {
            // Resets to INIT so that a later emit can start the sequence.
            _fsm.setState(SEQ.INIT);

            if (_anim != null)
            {
                // Passing true includes inactive children, so renderers under disabled objects are
                // also switched by setEnableAnimAndRenderer.
                _renderers = _anim.GetComponentsInChildren<Renderer>(true);

                // まずメッシュカラー制御コンポーネントを初期化しておく
                MeshFilter[] meshFilters = _anim.GetComponentsInChildren<MeshFilter>(true);
                List<MeshController> colorList = new List<MeshController>();
                foreach (MeshFilter mesh in meshFilters)
                {
                    MeshController mc = mesh.gameObject.GetComponent<MeshController>();
                    // A MeshController already on the object is reused as it is; only a newly
                    // added one is initialised here.
                    if (mc == null)
                    {
                        mc = mesh.gameObject.AddComponent<MeshController>();
                        mc.init(mesh, false);
                    }

                    colorList.Add(mc);
                }

                _colors = colorList.ToArray();
            }

            // Hides the animator and its renderers until the PLAYING entry turns them on.
            setEnableAnimAndRenderer(false);
        }

        /**
         * エフェクト終了通知付き再生.
         * 
         * @param onFinished  エフェクト終了通知
         */
        public void emit(Action onFinished = null)
        {
            _onFinished = onFinished;

            // Only an idle param starts; emit during WAIT, PLAYING or END just replaces the
            // callback. The immediate execute runs the first wait step in the same frame.
            if (_fsm.getCurState<SEQ>() == SEQ.INIT)
            {
                _fsm.setState(SEQ.WAIT);
                execute();
            }
        }

        /**
         * エフェクト再生を停止(描画は終了するまで続く).
         */
        public void stopEmit()
        {
            // Unlike particles there is no fade-out, so stopEmit ends the animation at once.
            stop();
        }

        /**
         * 停止.
         */
        public void stop()
        {
            SEQ seq = _fsm.getCurState<SEQ>();
            // From INIT or END there is nothing to stop. Otherwise the END entry fires the
            // callback and hides the animator.
            if (seq != SEQ.WAIT && seq != SEQ.PLAYING)
            {
                return;
            }

            _fsm.setState(SEQ.END);
        }

        /**
         * 色を指定.
         * 
         * @param color  指定する色
         */
        public void setColor(Color color)
        {
            if (_colors == null) { return; }

            foreach (MeshController mc in _colors)
            {
                mc.setColor(color);
            }
        }

        /**
         * α制御モード開始.
         */
        public void startAlphaMode()
        {
            // Same reset as the particle version, so every saved alpha is an original value.
            endAlphaMode();    // 強制リセット

            if (_colors == null) { return; }

            // Holds one saved alpha per MeshController, matched by index with _colors.
            _orgAlphas = new float[_colors.Length];
            for (int i = 0; i < _colors.Length; i++)
            {
                _orgAlphas[i] = _colors[i].alpha;
            }
        }

        /**
         * αを指定.
         * 
         * @param rate  元の色に対するαの割合(0～1)
         */
        public void setAlphaRate(float rate)
        {
            if (_colors == null) { return; }
            if (_orgAlphas == null) { return; }

            // Each mesh's alpha becomes its own saved alpha times rate, so meshes with different
            // originals keep their ratio: 1.0 and 0.5 at rate 0.5 give 0.5 and 0.25.
            for (int i = 0; i < _colors.Length; i++)
            {
                MeshController mc = _colors[i];
                float orgAlpha = _orgAlphas[i];

                Color color = mc.color;
                color.a = orgAlpha * rate;
                mc.setColor(color);
            }
        }

        /**
         * α制御モード終了.
         */
        public void endAlphaMode()
        {
            if (_colors == null) { return; }
            if (_orgAlphas == null) { return; }

            for (int i = 0; i < _colors.Length; i++)
            {
                MeshController mc = _colors[i];
                float orgAlpha = _orgAlphas[i];

                Color color = mc.color;
                color.a = orgAlpha;
                mc.setColor(color);
            }

            _orgAlphas = null;
        }

        /**
         * 処理.
         */
        public void execute()
        {
            _fsm.execute();
        }

        /**
         * 再生終了.
         */
        private void onFinished()
        {
            if (_onFinished != null)
            {
                _onFinished();
                _onFinished = null;
            }
        }

        /**
         * 開始まで待機開始.
         * 
         * @param fsm  FSM
         */
        private void entryWait(FSMSystem fsm)
        {
            // The delay is reloaded each time WAIT is entered.
            _timer = _delay;
        }

        /**
         * 開始まで待機.
         * 
         * @param fsm  FSM
         * 
         * @return 継続するか
         */
        private FSMSystem.ACTION execWait(FSMSystem fsm)
        {
            // Counts the delay down by frame time, and the FSM advances once the timer goes below
            // zero. With _delay 0.5 at 0.2 s per frame, the third frame leaves -0.1 and moves on.
            _timer -= Time.deltaTime;
            if (_timer < 0.0f)
            {
                fsm.next();
                return FSMSystem.ACTION.CONTINUE;
            }

            return FSMSystem.ACTION.END;
        }

        /**
         * 再生開始.
         * 
         * @param fsm  FSM
         */
        private void entryPlaying(FSMSystem fsm)
        {
            // The animator and its renderers become visible only here, after the delay.
            setEnableAnimAndRenderer(true);

            _timer = 0.0f;
        }

        /**
         * 再生中.
         * 
         * @param fsm  FSM
         * 
         * @return 継続するか
         */
        private FSMSystem.ACTION execPlaying(FSMSystem fsm)
        {
            // A _lifeTime of -1 or less means an endless loop. PLAYING never advances, and only
            // stop ends it.
            if (_lifeTime <= LOOP_LIFE_TIME)
            {
                return FSMSystem.ACTION.END;
            }

            _timer += Time.deltaTime;
            // Counts up from zero. With _lifeTime 2, the FSM advances on the first frame at which
            // at least 2 s have passed.
            if (_lifeTime <= _timer)
            {
                fsm.next();
                return FSMSystem.ACTION.CONTINUE;
            }

            return FSMSystem.ACTION.END;
        }

        /**
         * 再生終了開始.
         * 
         * @param fsm  FSM
         */
        private void entryEnd(FSMSystem fsm)
        {
            // The callback fires before _anim is cleared. Deactivating the object is what makes
            // isAliveEffect false for MultipleEffect.Update.
            onFinished();   // ここで先に呼んでおく

            // 終了
            if (_anim != null)
            {
                _anim.gameObject.SetActive(false);
                _anim = null;
            }
        }

        /**
         * アニメータとエフェクトレンダラーの表示設定.
         * 
         * @param enabled  表示設定
         */
        private void setEnableAnimAndRenderer(bool enabled)
        {
            // Without an animator, the renderers are left as they are too.
            if (_anim == null) { return; }

            _anim.enabled = enabled;

            if (_renderers != null)
            {
                foreach (Renderer renderer in _renderers)
                {
                    if (renderer == null) { continue; }

                    renderer.enabled = enabled;
                }
            }
        }
    }

    protected virtual void Update()
    {
        // Stays true only if no param still has an active object after its execute, so empty lists
        // end the effect on the first Update.
        bool isEnd = true;

        actEffects(delegate(IEffectParam e) {
            e.execute();

            if (e.isAliveEffect)
            {
                isEnd = false;
            }
        });

        if (isEnd)
        {
            if (_onFinished != null)
            {
                // This is the only finish callback callers get, since the children are emitted
                // with null callbacks.
                _onFinished();
            }

            GameObject.Destroy(gameObject);
        }
    }

    private void actEffects(Action<IEffectParam> act)
    {
        // If either list is null, neither list is acted on, so Update sees nothing alive and the
        // effect ends at once.
        if (_particleParams == null) { return; }
        if (_animParams == null) { return; }
        if (act == null) { return; }

        // Particles are always handled before animators, so the order within each call is fixed.
        foreach (ParticleParam e in _particleParams)
        {
            act(e);
        }

        foreach (AnimatorParam e in _animParams)
        {
            act(e);
        }
    }

    public override void init(Transform parent, Transform root, Param param)
    {
        actEffects(delegate(IEffectParam e) {
            // Children get null transforms and params; only the base class receives the caller's
            // values.
            e.init(null, null, null);
        });

        base.init(parent, root, param);
    }
    public override void emit(Action onFinished = null)
    {
        _onFinished = onFinished;

        actEffects(delegate(IEffectParam e) {
            // Children get no callback; the finish is detected in Update instead.
            e.emit(null);
        });
    }
    public override void stopEmit()
    {
        actEffects(delegate(IEffectParam e) {
            e.stopEmit();
        });
    }
    public override void stop()
    {
        actEffects(delegate(IEffectParam e) {
            e.stop();
        });
    }
    public override void setColor(Color color)
    {
        actEffects(delegate(IEffectParam e) {
            e.setColor(color);
        });
    }

    public override void startAlphaMode()
    {
        actEffects(delegate(IEffectParam e) {
            e.startAlphaMode();
        });
    }
    public override void setAlphaRate(float rate)
    {
        actEffects(delegate(IEffectParam e) {
            e.setAlphaRate(rate);
        });
    }
    public override void endAlphaMode()
    {
        actEffects(delegate(IEffectParam e) {
            e.endAlphaMode();
        });
    }
}
