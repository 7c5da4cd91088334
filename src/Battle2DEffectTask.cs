/*
 * Shows floating battle numbers and markers over a target, such as damage, misses, heals, deaths
 * and status loss, one entry about every DAMAGE_SPAN_SEC. The constructor reorders the ViewInfo
 * queue so that entries which are not HP damage come first. init starts async loads of one prefab
 * per ValueInfo.TYPE, plus a shared prefab for sub values. update is driven by the task system:
 * each time the timer runs out it takes the head entry, fires its callback, emits its effect and
 * any SubValueInfo effects, and reports SUCCESS once the queue is empty. end unloads every handle,
 * and ValueInfo takes its display flags and colours from static tables keyed by TYPE and
 * SIGN_TYPE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Battle2DEffectTask : ITask
{
	/// <summary>
	/// Holds the queue of values shown for one target; update consumes it from index 0, so list
	/// order is display order.
	/// </summary>
	public class ViewInfo
	{
		/// <summary>
		/// Null until the setter runs; both sortValueInfos and update dereference it.
		/// </summary>
		private List<Battle2DEffectTask.ValueInfo> _valueInfos;

		public List<Battle2DEffectTask.ValueInfo> valueInfos
		{
			get
			{
				return this._valueInfos;
			}
			set
			{
				this._valueInfos = value;
			}
		}

		public ViewInfo()
		{
		}

		/// <summary>
		/// Puts entries that are not HP damage first, in reverse of their original order, then HP
		/// damage entries in their original order. Example: [D1, Miss, D2, Heal], where D1 and D2
		/// are HP damage, becomes [Heal, Miss, D1, D2]. The field is replaced by a new list, so any
		/// other reference to the old list keeps the old order.
		/// </summary>
		public void sortValueInfos()
		{
			List<Battle2DEffectTask.ValueInfo> list = new List<Battle2DEffectTask.ValueInfo>();
			using (List<Battle2DEffectTask.ValueInfo>.Enumerator enumerator = this._valueInfos.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Battle2DEffectTask.ValueInfo current = enumerator.Current;
					if (current.isHpDamage())
					{
						list.Add(current);
					}
					else
					{
						list.Insert(0, current);
					}
				}
			}
			this._valueInfos = list;
		}
	}

	/// <summary>
	/// One displayed value: its amount, its TYPE, a callback, and a DispSetting copied from
	/// SETTINGS at construction.
	/// </summary>
	public class ValueInfo
	{
		public enum TYPE
		{
			NORMAL_DAMAGE,
			GUARD_DAMAGE,
			CRITICAL_DAMAGE,
			MISS,
			DEBUFF,
			HP_HEAL,
			HP_HEAL_IN_DISEASE,
			DEATH,
			LUCK_DAMAGE,
			LUCK_CRITICAL_DAMAGE,
			RISK_DAMAGE
		}

		public enum SIGN_TYPE
		{
			NONE,
			PLUS,
			MINUS
		}

        /// <summary>
        /// isVisible decides whether an effect is emitted at all and isVisibleNumber whether labels
        /// get text. signType picks the sign character and colour, and isHpDamage the sorting
        /// group. The sprite name is applied only on the signed branch of update.
        /// </summary>
        private struct DispSetting
		{
			public bool isVisible;
			public bool isVisibleNumber;
			public Battle2DEffectTask.ValueInfo.SIGN_TYPE signType;
            public bool isHpDamage;
            public string statusSimbolSpriteName;

            public DispSetting(bool isVisible, bool isVisibleNumber, Battle2DEffectTask.ValueInfo.SIGN_TYPE signType, bool isHpDamage, string statusSimbolSpriteName)
			{
				this.isVisible = isVisible;
				this.isVisibleNumber = isVisibleNumber;
				this.signType = signType;
				this.isHpDamage = isHpDamage;
                this.statusSimbolSpriteName = statusSimbolSpriteName;
			}
		}

		/// <summary>
		/// A label with this GameObject name gets the sign character; every other label under the
		/// effect gets the number.
		/// </summary>
		public static readonly string SIGN_LABEL_NAME = "Label_plus";

		/// <summary>
		/// Read by getTextColor. The NONE colour is never applied, because the unsigned branch in
		/// update leaves label colours unchanged.
		/// </summary>
		private static readonly Hashtable TEXT_COLOR = new Hashtable()
		{
			{SIGN_TYPE.NONE, Color.clear},
			{SIGN_TYPE.PLUS, new Color(0.078f, 1f, 0f)},
			{SIGN_TYPE.MINUS, new Color(1f, 0.847f, 0f)}
		};

		/// <summary>
		/// Every TYPE needs an entry here, or the constructor's assert fires. RISK_DAMAGE has a row
		/// but no prefab handle is loaded for it in init, so update shows it with the normal damage
		/// prefab.
		/// </summary>
		private static readonly Hashtable SETTINGS = new Hashtable()
		{
			{TYPE.NORMAL_DAMAGE, new DispSetting(true, true, SIGN_TYPE.NONE, true, null)},
			{TYPE.GUARD_DAMAGE, new DispSetting(true, true, SIGN_TYPE.NONE, true, null)},
			{TYPE.CRITICAL_DAMAGE, new DispSetting(true, true, SIGN_TYPE.NONE, true, null)},
			{TYPE.MISS, new DispSetting(true, false, SIGN_TYPE.NONE, false, null)},
			{TYPE.DEBUFF, new DispSetting(false, false, SIGN_TYPE.NONE, false, null)},
			{TYPE.HP_HEAL, new DispSetting(true, true, SIGN_TYPE.NONE, false, null)},
			{TYPE.HP_HEAL_IN_DISEASE, new DispSetting(true, true, SIGN_TYPE.NONE, false, null)},
			{TYPE.DEATH, new DispSetting(true, false, SIGN_TYPE.NONE, false, null)},
			{TYPE.LUCK_DAMAGE, new DispSetting(true, true, SIGN_TYPE.MINUS, false, "omega_icon_st_luck")},
			{TYPE.LUCK_CRITICAL_DAMAGE, new DispSetting(true, true, SIGN_TYPE.MINUS, false, "omega_icon_st_luck")},
			{TYPE.RISK_DAMAGE, new DispSetting(true, true, SIGN_TYPE.NONE, true, null)}
		};

		/// <summary>
		/// Called by update with this object just before its effect is emitted.
		/// </summary>
		private Action<Battle2DEffectTask.ValueInfo> _emitCB;
		private Battle2DEffectTask.ValueInfo.TYPE _type;
		/// <summary>
		/// Unsigned, so the displayed sign comes only from SIGN_TYPE.
		/// </summary>
		private uint _value;
		private Battle2DEffectTask.ValueInfo.DispSetting _dispSetting;
	    /// <summary>
	    /// Emitted right after this value in update and then cleared, but only when visible is
	    /// true.
	    /// </summary>
	    private List<Battle2DEffectTask.SubValueInfo> _subValueInfos = new List<Battle2DEffectTask.SubValueInfo>();

	    public Action<Battle2DEffectTask.ValueInfo> emitCB
		{
			get
			{
				return this._emitCB;
			}
		}

		public Battle2DEffectTask.ValueInfo.TYPE type
		{
			get
			{
				return this._type;
			}
		}

		public uint value
		{
			get
			{
				return this._value;
			}
		}

		public bool visibleNumber
		{
			get
			{
				return this._dispSetting.isVisibleNumber;
			}
		}

		public Battle2DEffectTask.ValueInfo.SIGN_TYPE signType
		{
			get
			{
				return this._dispSetting.signType;
			}
		}

		public bool visible
		{
			get
			{
				return this._dispSetting.isVisible;
			}
		}

        public string statusSymbolSpriteName
        {
            get
            {
                return this._dispSetting.statusSimbolSpriteName;
            }
        }

	    public List<Battle2DEffectTask.SubValueInfo> subValueInfos
	    {
	        get
	        {
	            return this._subValueInfos;
	        }
	    }

		/// <summary>
		/// The DispSetting is unboxed from SETTINGS, so this object keeps its own copy. For a TYPE
		/// missing from the table, unboxing null throws after the assert.
		/// </summary>
		public ValueInfo(uint value, Battle2DEffectTask.ValueInfo.TYPE type, Action<Battle2DEffectTask.ValueInfo> emitCB = null)
		{
			this._value = value;
			this._type = type;
			this._emitCB = emitCB;
			Sys.assert(Battle2DEffectTask.ValueInfo.SETTINGS.ContainsKey(this._type), "unknown value info type... " + this._type);
			this._dispSetting = (Battle2DEffectTask.ValueInfo.DispSetting)Battle2DEffectTask.ValueInfo.SETTINGS[this._type];
		}
		public bool isHpDamage()
		{
 			return this._dispSetting.isHpDamage;
		}
	    
		/// <summary>
		/// Only HP_HEAL counts; HP_HEAL_IN_DISEASE returns false.
		/// </summary>
		public bool isHpHeal()
		{
		    return this._type == Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL;
		}

		/// <summary>
		/// Every SIGN_TYPE value has an entry, so the unboxing cast never meets null.
		/// </summary>
		public Color getTextColor()
		{
			return (Color)Battle2DEffectTask.ValueInfo.TEXT_COLOR[this.signType];
		}
	}

    /// <summary>
    /// A secondary value attached to a ValueInfo, drawn with the shared sub prefab below the main
    /// effect.
    /// </summary>
    public class SubValueInfo
    {
        public enum TYPE
        {
            CONVERT_MONEY,
            CONVERT_LUCK
        }

        public static readonly string VALUE_LABEL_NAME = "Label_culm";

        /// <summary>
        /// update casts this lookup to string; a TYPE missing here yields a null sprite name.
        /// </summary>
        public static readonly Hashtable SPRITE_NAME = new Hashtable()
        {
            {TYPE.CONVERT_MONEY, "omega_icon_st_money"},
            {TYPE.CONVERT_LUCK, "omega_icon_st_luck"}
        };

        /// <summary>
        /// Vertical step between stacked sub effects: the first sits at the main effect's position,
        /// the next 60 lower, then 120, and so on.
        /// </summary>
        public static readonly uint NEXT_POS_Y = 60;

        private Action<Battle2DEffectTask.SubValueInfo> _emitCB;
        private Battle2DEffectTask.SubValueInfo.TYPE _type;
        private uint _value;

        public Action<SubValueInfo> emitCB
        {
            get
            {
                return this._emitCB;
            }
        }

        public TYPE type
        {
            get
            {
                return this._type;
            }
        }

        public uint value
        {
            get
            {
                return this._value;
            }
        }

        /// <summary>
        /// emitCB may be null; update checks it and calls it after emitting the sub effect.
        /// </summary>
        public SubValueInfo(uint value, Battle2DEffectTask.SubValueInfo.TYPE type, Action<Battle2DEffectTask.SubValueInfo> emitCB)
        {
            this._value = value;
            this._type = type;
            this._emitCB = emitCB;
        }
    }

	/// <summary>
	/// Seconds between successive entries, and also the delay step between the sub effects of one
	/// entry.
	/// </summary>
	private static readonly float DAMAGE_SPAN_SEC = 0.05f;

	/// <summary>
	/// Random offset range per axis in viewport units, applied before scaling; 0.1 gives up to
	/// ±113.6 horizontally and ±64 vertically.
	/// </summary>
	private static readonly float EFFECT_DIFFUSION = 0.1f;

	/// <summary>
	/// Searched in this order under the target. The first match anchors the effect; if none
	/// matches, the root transform is used.
	/// </summary>
	private static readonly string[] POINT_OBJECT_NAMES = new string[]{
            "Spine",
            "spine",
            "Hip",
            "Hips",
            "hip",
            "hips",
            "Body",
            "body"
         };

	private Battle2DEffectTask.ViewInfo _viewInfo;

	private BattleScene _scene;

	private GameObject _obj;

	/// <summary>
	/// Countdown to the next emission. It starts at 0, so the first update call already emits.
	/// </summary>
	private float _time;

	/// <summary>
	/// Handle for the prefab shared by every SubValueInfo effect.
	/// </summary>
	private IHandle _subEffResHdl;

    /// <summary>
    /// One handle per type that has its own prefab; DEBUFF and RISK_DAMAGE get none.
    /// </summary>
    private Dictionary<Battle2DEffectTask.ValueInfo.TYPE, IHandle> _effResHdls = new Dictionary<Battle2DEffectTask.ValueInfo.TYPE, IHandle>();

	/// <summary>
	/// The caller's ViewInfo is reordered here and later drained by update. obj is the target the
	/// numbers appear over and may be null.
	/// </summary>
	public Battle2DEffectTask(Battle2DEffectTask.ViewInfo viewInfo, BattleScene scene, GameObject obj)
	{
		this._viewInfo = viewInfo;
		this._viewInfo.sortValueInfos();
		this._scene = scene;
		this._obj = obj;
	}

	/// <summary>
	/// update reads prefabs through these handles, so init must run first. Dictionary.Add throws on
	/// a duplicate key, so a second init without end throws.
	/// </summary>
	public void init()
	{
		ResourceManager instance = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		IHandle iHandle = null;
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleDamage", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.NORMAL_DAMAGE, iHandle);
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleBlock", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.GUARD_DAMAGE, iHandle);
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleCritical", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.CRITICAL_DAMAGE, iHandle);
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleMiss", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.MISS, iHandle);
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleHeal", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL, iHandle);
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleIll", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.HP_HEAL_IN_DISEASE, iHandle);
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleDeath", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.DEATH, iHandle);
		// LUCK_DAMAGE and LUCK_CRITICAL_DAMAGE load the same asset under separate handles, and end
		// unloads both.
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleStatusDamage", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.LUCK_DAMAGE, iHandle);
		iHandle = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleStatusDamage", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
		this._effResHdls.Add(Battle2DEffectTask.ValueInfo.TYPE.LUCK_CRITICAL_DAMAGE, iHandle);

        this._subEffResHdl = instance.loadAsync<GameObject>(PathDef.PACK_TYPE.BATTLE, "SymbolBattleInsteadTop", null, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
	}

    /// <summary>
    /// Emits at most one entry per call, and _time keeps any overshoot. With deltaTime 0.016, _time
    /// goes 0 → -0.016, emits and becomes 0.034, then emits again on the third frame after, at
    /// -0.014. With deltaTime 0.1 it becomes -0.1 → -0.05 → -0.15 → -0.1, emitting every frame, so
    /// long frames never skip entries.
    /// </summary>
    public TaskSystem.RESULT update()
    {
        this._time -= Time.deltaTime;
        if (this._time <= 0f)
        {
            // An empty queue throws here, so the task must not start with no values. The head is
            // removed only after its effects are emitted.
            Battle2DEffectTask.ValueInfo valueInfo = this._viewInfo.valueInfos.First<Battle2DEffectTask.ValueInfo>();
            valueInfo.emitCB(valueInfo);
            Action<AbstractEffect> emitFunc = null;
            // Captured by both closures below. The main callback stores its final local position
            // here, and each sub callback reads it and moves it down. Sub effects therefore stack
            // under the number only if the main callback runs before them.
            var parentLocalPosition = Vector3.zero;
            
            if (valueInfo.visibleNumber)
            {
                // Positions the effect over the target and writes the number. For unsigned types
                // every label gets the value. For signed types every label gets the sign colour;
                // the SIGN_LABEL_NAME label gets "+" or "-" and the rest get the value.
                emitFunc = new Action<AbstractEffect>((eff) => {
                    var effTrans = eff.transform.FindRecursively("Effect");
                    effTrans.localPosition = createEffectPosition(effTrans);
                    parentLocalPosition = effTrans.localPosition;

                    var labels = effTrans.gameObject.GetComponentsInChildren<UILabel>();
                    if (valueInfo.signType == ValueInfo.SIGN_TYPE.NONE)
                    {
                        foreach (var lbl in labels)
                        {
                            lbl.text = valueInfo.value.ToString();
                        }
                    }
                    else
                    {
                        var signStr = "+";
                        var col = valueInfo.getTextColor();
                        if (valueInfo.signType == ValueInfo.SIGN_TYPE.MINUS)
                        {
                            signStr = "-";
                        }

                        // Only signed types reach this; the first UISprite under Effect gets the
                        // status icon.
                        if (valueInfo.statusSymbolSpriteName != null) {
                            var statusSymbol = effTrans.gameObject.GetComponentInChildren<UISprite>();
                            statusSymbol.spriteName = valueInfo.statusSymbolSpriteName;
                        }

                        foreach (var lbl in labels)
                        {
                            lbl.color = col;
                            if (lbl.name == Battle2DEffectTask.ValueInfo.SIGN_LABEL_NAME)
                            {
                                lbl.text = signStr;
                            }
                            else
                            {
                                lbl.text = valueInfo.value.ToString();
                            }
                        }
                    }
                });
            }
            else
            {
                // Types whose number is hidden, such as MISS and DEATH, are only positioned.
                emitFunc = new Action<AbstractEffect>((eff) => {
                    var effTrans = eff.transform.FindRecursively("Effect");
                    effTrans.localPosition = createEffectPosition(effTrans);
                    parentLocalPosition = effTrans.localPosition;
                });
            }

            if (valueInfo.visible)
            {
                // A visible type without a loaded handle uses the normal damage prefab.
                IHandle effResHdl;
                if (!this._effResHdls.TryGetValue(valueInfo.type, out effResHdl))
                {
                    effResHdl = this._effResHdls[Battle2DEffectTask.ValueInfo.TYPE.NORMAL_DAMAGE];
                }
                var prefab = SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<GameObject>(effResHdl);
                Sys.assert(prefab != null, "batle eff prefab is null. type : " + valueInfo.type);
                var handle = SingletonBaseWithGameObject<EffectManager>.getInstance().emit(prefab,
                    this._scene.effectObjRoot.transform,
                    emitFunc,
                    null,
                    null,
                    0f);
                // Collected on the scene, so emitted effects stay reachable after this task ends.
                this._scene.simbolEffectHandles.Add(handle);
                
                // Passed as the last argument of each sub emit: 0 for the first, then
                // DAMAGE_SPAN_SEC more for each one after.
                var addTime = 0f;
                foreach (var subValueInfo in valueInfo.subValueInfos)
                {
                    Action<AbstractEffect> subEmitFunc = null;
                    subEmitFunc = new Action<AbstractEffect>((eff) => {
                        var effTrans = eff.transform.FindRecursively("Effect");
                        var panel = effTrans.GetComponentInParent<UIPanel>();
                        // Increments the depth of the nearest UIPanel above Effect, once per sub
                        // effect set up.
                        panel.depth++;

                        // Takes the shared position, then lowers it for the next sub effect; a
                        // main effect at y=200 gives sub effects at 200, 140 and 80.
                        effTrans.localPosition = parentLocalPosition;
                        parentLocalPosition.y -= Battle2DEffectTask.SubValueInfo.NEXT_POS_Y;

                        var statusSymbol = effTrans.gameObject.GetComponentInChildren<UISprite>();
                        statusSymbol.spriteName = (string)Battle2DEffectTask.SubValueInfo.SPRITE_NAME[subValueInfo.type];

                        var labels = effTrans.gameObject.GetComponentsInChildren<UILabel>();
                        foreach (var lbl in labels)
                        {
                            if(lbl.name == Battle2DEffectTask.SubValueInfo.VALUE_LABEL_NAME)
                            {
                                lbl.text = subValueInfo.value.ToString();
                            }
                        }
                    });

                    var subPrefab = SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<GameObject>(this._subEffResHdl);
                    Sys.assert(subPrefab != null, "batle sub eff prefab is null.");
                    var subHandle = SingletonBaseWithGameObject<EffectManager>.getInstance().emit(subPrefab,
                        this._scene.effectObjRoot.transform,
                        subEmitFunc,
                        null,
                        null,
                        addTime);
                    this._scene.simbolEffectHandles.Add(subHandle);
                    addTime += DAMAGE_SPAN_SEC;

                    if (subValueInfo.emitCB != null)
                    {
                        subValueInfo.emitCB(subValueInfo);
                    }
                }
                // Entries that are not visible skip this and keep their sub values, which are
                // never emitted.
                valueInfo.subValueInfos.Clear();
            }
            this._viewInfo.valueInfos.RemoveAt(0);
            // Adds rather than assigns, so the overshoot from a long frame carries into the next
            // countdown.
            this._time += DAMAGE_SPAN_SEC;
            // SUCCESS comes on the same call that emits the last entry.
            if (this._viewInfo.valueInfos.Count <= 0)
            {
                return TaskSystem.RESULT.SUCCESS;
            }
        }
        return TaskSystem.RESULT.DOING;
    }


	/// <summary>
	/// Releases every handle taken in init, and does nothing when the ResourceManager instance is
	/// gone. Effects already emitted stay registered on the scene.
	/// </summary>
	public void end()
	{
		ResourceManager instance = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (instance != null)
		{
			instance.unload(this._subEffResHdl);
			this._subEffResHdl = null;
			Dictionary<Battle2DEffectTask.ValueInfo.TYPE, IHandle>.Enumerator enumerator = this._effResHdls.GetEnumerator();
			while (enumerator.MoveNext())
			{
				KeyValuePair<Battle2DEffectTask.ValueInfo.TYPE, IHandle> current = enumerator.Current;
				IHandle value = current.Value;
				instance.unload(value);
			}
            this._effResHdls.Clear();
		}
	}

	/// <summary>
	/// Converts the anchor's world position to a far-camera viewport point (0..1) and shifts it so
	/// the centre is 0. It then adds the EFFECT_DIFFUSION jitter and scales by 1136×640. Example:
	/// an anchor at viewport (0.75, 0.5) with no jitter gives (284, 0). A null or inactive target
	/// gives the centre plus jitter, and viewport z is dropped.
	/// </summary>
	private Vector3 createEffectPosition(Transform effectTrans)
	{
		Vector3 vector = Vector3.zero;
		if (this._obj != null && this._obj.activeInHierarchy)
		{
			Transform transform = null;
			string[] array = Battle2DEffectTask.POINT_OBJECT_NAMES;
			for (int i = 0; i < array.Length; ++i)
			{
				string name = array[i];
				transform = this._obj.transform.FindRecursively(name);
				if (transform != null)
				{
					break;
				}
			}
			if (transform == null)
			{
				transform = this._obj.transform;
			}
			vector = this._scene.cameraCtrl.farCamera.WorldToViewportPoint(transform.position);
			vector.x -= 0.5f;
			vector.y -= 0.5f;
		}
		Vector2 vector2 = new Vector2(UnityEngine.Random.Range(-Battle2DEffectTask.EFFECT_DIFFUSION, Battle2DEffectTask.EFFECT_DIFFUSION), UnityEngine.Random.Range(-Battle2DEffectTask.EFFECT_DIFFUSION, Battle2DEffectTask.EFFECT_DIFFUSION));
		return new Vector3((vector.x + vector2.x) * 1136f, (vector.y + vector2.y) * 640f, 0f);
	}
}
