/*
 * Renders one dungeon point as an icon cell. Static tables turn the enums of an
 * IDungeonPointIconInfo into sprite names. set() applies those names along with the enabled tint,
 * the label, level-dependent objects and colours, and the buff, debuff and goal animations. init()
 * must run first, because set() reads the level through the stored CharacterDungeonPoint. Awake()
 * hides the buff and debuff players and hides them again after each wait animation. set() loops
 * the goal animation only once the start animation launched by playReleaseAnim() has ended.
 * isWaitAnimEnded() lets callers poll for finished animations, and Update() copies the label again
 * every frame.
 */
using System;
using System.Collections;

using UnityEngine;

public class CockpitIconDungeonPointCell : MonoBehaviour {
	/// <summary>
	/// Pairs the sprite names of a frame's body and outline, stored as one value in FRAME_NAMES so
	/// set() gets both with a single lookup and unboxing cast.
	/// </summary>
	private struct FrameImage {
		public string	mainFrame;
		public string	outline;

		public FrameImage( string mainFrame, string outline ) {
			this.mainFrame	= mainFrame;
			this.outline	= outline;
		}
	}

	/// <summary>
	/// Maps each ICON_TYPE to its centre sprite name. Keys are boxed enum values, so lookups must
	/// use the same enum type, and an absent key yields null instead of throwing.
	/// </summary>
	private static readonly Hashtable	ICON_NAMES;
	private static readonly Hashtable	LEFT_BOTTOM_ICON_NAMES;
	private static readonly Hashtable	RIGHT_TOP_ICON_NAMES;
	private static readonly Hashtable	CENTER_BOTTOM_ICON_NAMES;
	/// <summary>
	/// Maps FRAME_TYPE to a boxed FrameImage. For an unknown key the lookup returns null, and
	/// unboxing null into FrameImage in set() throws a NullReferenceException.
	/// </summary>
	private static readonly Hashtable	FRAME_NAMES;
	/// <summary>
	/// Icon types that set() treats as goals: it loops the goal animation for these and stops it
	/// for every other type.
	/// </summary>
	private static readonly EnumBit64< CockpitIconDungeonPoint.ICON_TYPE >	GOAL_ICONS;

	[SerializeField]			UISprite				_sprite;
	[SerializeField]			UISprite				_leftBottomIcon;
	[SerializeField]			UISprite				_rightTopIcon;
	[SerializeField]			UISprite				_centerBottonIcon;
	[SerializeField]			UISprite				_frame;
	[SerializeField]			UISprite				_frameOutline;
	[SerializeField]			TweenersPlayer			_labelTp;
	[SerializeField]			UILabel					_label;
	[SerializeField]			TweenersPlayer			_upIconMtp;
	[SerializeField]			TweenersPlayer			_reduceIconMtp;
	[SerializeField]			TweenersPlayer			_goalIconMtp;
	/// <summary>
	/// set() applies one of these two tints to the centre sprite only, chosen by the info's
	/// isEnabled flag.
	/// </summary>
	[SerializeField]			Color					_enabledColor	= Color.white;
	[SerializeField]			Color					_disabledColor	= Color.gray;
	/// <summary>
	/// Per-level objects and colours, driven by the point's level in set(). Entries may be null and
	/// are skipped, but Awake() asserts that the arrays themselves are non-null.
	/// </summary>
	[SerializeField]			LevelObjs[]				_levelObjs;
	[SerializeField]			LevelColors[]			_levelColors;

	[Serializable]
	private class LevelObjs {
		[SerializeField]		int			_level;
		[SerializeField]		GameObject	_obj;

		/// <summary>
		/// Shows the object only when its configured level equals the given one and hides it
		/// otherwise. With entries for levels 1, 2 and 3, a level of 2 leaves just the second
		/// visible, and every entry with a matching level is shown.
		/// </summary>
		public void setActive( uint level ) {
			_obj.SetActive( _level == level );
		}
	}

	[Serializable]
	private class LevelColors {
		[SerializeField]		int			_level;
		[SerializeField]		UISprite	_sprite;
		[SerializeField]		Color		_color	= Color.white;

		/// <summary>
		/// Changes the colour only on an exact level match and never resets it, so a colour set for
		/// an earlier level stays until another matching entry overwrites it. When several entries
		/// for the same level target one sprite, the last in the array wins.
		/// </summary>
		public void setColor( uint level ) {
			if( _level != level ) {
				return;
			}

			if( _sprite == null ) {
				return;
			}

			_sprite.color	= _color;
		}
	}
	
	//===============================================================
	private IDungeonPointIconInfo	_info;
	public IDungeonPointIconInfo info { get { return _info; } }

	/// <summary>
	/// Set by init() and read by set() to get the level; it must be non-null before set() runs.
	/// </summary>
	private CharacterDungeonPoint	_data;
	/// <summary>
	/// Optional click callback; when it is null, onClick() hands false to clickIconButtonProc.
	/// </summary>
	private Func< bool >			_onClick	= null;

	//===============================================================
	static CockpitIconDungeonPointCell() {
		// アイコン種別
		ICON_NAMES	= new Hashtable() {
			//敵エンカウント発生地点
			{ CockpitIconDungeonPoint.ICON_TYPE.ENEMY,						"omega_icon_fd_enemy" },
			//ボス
			{ CockpitIconDungeonPoint.ICON_TYPE.MEDIUM_BOSS,				"omega_icon_fd_Boss" },
			//ダンジョン踏破（クリア）
			{ CockpitIconDungeonPoint.ICON_TYPE.STEP_EXIT,					"omega_icon_fd_step_exit" },

			//HPトラップ
			{ CockpitIconDungeonPoint.ICON_TYPE.TRAP_HP,					"omega_icon_fd_trap_hp" },
			//LUCKトラップ
			{ CockpitIconDungeonPoint.ICON_TYPE.TRAP_LUCK,					"omega_icon_fd_trap_luck" },
			//属性トラップ
			{ CockpitIconDungeonPoint.ICON_TYPE.TRAP_ATTR,					"omega_icon_fd_trap_type" },
			//行動トラップ
			{ CockpitIconDungeonPoint.ICON_TYPE.TRAP_ACT,					"omega_icon_fd_trap_act" },
			//封印トラップ
			{ CockpitIconDungeonPoint.ICON_TYPE.TRAP_SEAL,					"omega_icon_fd_trap_seal" },
			//階段トラップ
			{ CockpitIconDungeonPoint.ICON_TYPE.TRAP_DOWN,					"omega_icon_fd_trap_down" },

			//体力回復
			{ CockpitIconDungeonPoint.ICON_TYPE.HEAL_HP,					"omega_icon_fd_heal_hp" },
			//状態異常回復
			{ CockpitIconDungeonPoint.ICON_TYPE.HEAL_STATUS,				"omega_icon_fd_heal_st" },
			//幸運値回復
			{ CockpitIconDungeonPoint.ICON_TYPE.HEAL_LUCK,					"omega_icon_fd_heal_luck" },
			//技リロード
			{ CockpitIconDungeonPoint.ICON_TYPE.HEAL_RELOAD,				"omega_icon_fd_heal_load" },

			//ギミック
			{ CockpitIconDungeonPoint.ICON_TYPE.GIMMICK,					string.Empty },
			//通常Event
			{ CockpitIconDungeonPoint.ICON_TYPE.EVENT,						string.Empty },
			//荘厳な岩
			{ CockpitIconDungeonPoint.ICON_TYPE.MONOLITH,					"omega_icon_fd_mono" },
			//探索
			{ CockpitIconDungeonPoint.ICON_TYPE.SEACH,						"omega_icon_fd_look" },
			//宝箱通常
			{ CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX,				"omega_icon_fd_box" },
			//宝箱レア
			{ CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_RARE,			"omega_icon_fd_box_rare" },
			//宝箱金
			{ CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_GOLD,			"omega_icon_fd_box_gold" },
			//宝箱白金
			{ CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_PLATINUM,		"omega_icon_fd_box_plat" },
			//宝箱Lost	
			{ CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_LOST,			"omega_icon_fd_box_lost" },
			//宝箱鍵
			{ CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY,			"omega_icon_fd_box_relic_n" },
			//宝箱鍵Lv2
			{ CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY_LV_2,		"omega_icon_fd_box_relic_r" }, 
			//宝箱鍵Lv3
			{ CockpitIconDungeonPoint.ICON_TYPE.TREASURE_BOX_KEY_LV_3,		"omega_icon_fd_box_relic_s" },
			//囮イベント
			{ CockpitIconDungeonPoint.ICON_TYPE.DECOY,						"omega_icon_fd_lure" },
			//施錠扉
			{ CockpitIconDungeonPoint.ICON_TYPE.LOCKED,						"omega_icon_fd_lock" },
			//開錠扉
			{ CockpitIconDungeonPoint.ICON_TYPE.UNLOCKED,					"omega_icon_fd_lock_lift" },
			//体力ロボイベント
			{ CockpitIconDungeonPoint.ICON_TYPE.HP_LOBO,					"omega_icon_fd_hp_lobo" },
			//墓アイコン
			{ CockpitIconDungeonPoint.ICON_TYPE.GRAVEPOST,					"omega_icon_fd_tomb" },
			//ランプアイコン
			{ CockpitIconDungeonPoint.ICON_TYPE.LAMP,						"omega_icon_fd_lamp" },
			//集いの宴
			{ CockpitIconDungeonPoint.ICON_TYPE.RALLY,						"omega_icon_fd_meet" },
			//状態異常回復Event
			{ CockpitIconDungeonPoint.ICON_TYPE.CARE_DEBUF,					"omega_icon_fd_debf_cure" },
			//祝福イベント
			{ CockpitIconDungeonPoint.ICON_TYPE.BUFF,						"omega_icon_fd_buff" },
			// 足止めモードのみで追加した脱出ゲートアイコン
			{ CockpitIconDungeonPoint.ICON_TYPE.ESCAPE_MODE_ONLY_EXIT,		"omega_icon_fd_exit_gate" },

			// HP増加
			{ CockpitIconDungeonPoint.ICON_TYPE.BUFF_HP,					"omega_icon_bu_hp" },
			// ボーナス
			{ CockpitIconDungeonPoint.ICON_TYPE.BUFF_BONUS,					"omega_icon_bu_bns" },
			// 獲得率
			{ CockpitIconDungeonPoint.ICON_TYPE.BUFF_RATE,					"omega_icon_bu_rate" },
			// 回避
			{ CockpitIconDungeonPoint.ICON_TYPE.BUFF_AVOID,					"omega_icon_bu_shun" },
			// 属性
			{ CockpitIconDungeonPoint.ICON_TYPE.BUFF_DEFENCE,				"omega_icon_bu_type" },

			//街への階段
			{ CockpitIconDungeonPoint.ICON_TYPE.STEP,						"omega_icon_fd_step" },
			//街へのアクセスが禁止されている階段
			{ CockpitIconDungeonPoint.ICON_TYPE.STEP_SEAL,					"omega_icon_fd_step_seal" },
			// 不使用アイコン
			{ CockpitIconDungeonPoint.ICON_TYPE.STEP_ESCAPE_MODE,			string.Empty },
			//ゴールor最下層 //ダンジョンアンカー
			{ CockpitIconDungeonPoint.ICON_TYPE.GOAL,						"omega_icon_fd_goal" },
			
			//ロック1
			{ CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_1,					"omega_icon_fd_lock_green" },
			//ロック2
			{ CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_2,					"omega_icon_fd_lock_yellow" },
			//ロック3
			{ CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_3,					"omega_icon_fd_lock_red" },
			//ロック4
			{ CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_4,					string.Empty },	// 不使用アイコン
			//ロック5
			{ CockpitIconDungeonPoint.ICON_TYPE.LOCK_LV_5,					string.Empty }	// 不使用アイコン
		};
		
		// 左下アイコン種別
		LEFT_BOTTOM_ICON_NAMES	= new Hashtable() {
			{ CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE,				string.Empty },
			{ CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.HOURGLASS,			"omega_icon_fd_cloc" },
			{ CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.LUCK,				"omega_icon_fd_clov" },
			{ CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.FIRST_ARRIVAL,		"omega_icon_fd_act" }
		};
		
		// 右上アイコン種別
		RIGHT_TOP_ICON_NAMES	= new Hashtable() {
			{ CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE,					string.Empty },
			{ CockpitIconDungeonPoint.RIGHT_TOP_ICON.RIBBON,				"omega_icon_fd_band" }
		};
		
		// 中下アイコン種別
		CENTER_BOTTOM_ICON_NAMES	= new Hashtable() {
			{ CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.NONE,				string.Empty },
			{ CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.LOCK,				"omega_icon_fd_step_lock" },
			{ CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.UNLOCK,			"omega_icon_fd_step_unlo" }
		};
		
		// フレーム種別
		FRAME_NAMES	= new Hashtable() {
			{ CockpitIconDungeonPoint.FRAME_TYPE.POSITIVE,					new FrameImage( "omega_iconFrame_posi",		"omega_iconFrame_outline" ) },
			{ CockpitIconDungeonPoint.FRAME_TYPE.NEGATIVE,					new FrameImage( "omega_iconFrame_nega",		"omega_iconFrame_outline" ) },
			{ CockpitIconDungeonPoint.FRAME_TYPE.UNLOCK,					new FrameImage( "omega_iconFrame_unlock",	"omega_iconFrame_outline" ) },
			{ CockpitIconDungeonPoint.FRAME_TYPE.OTHER,						new FrameImage( "omega_iconFrame_other",	"omega_iconFrame_outline" ) },
			{ CockpitIconDungeonPoint.FRAME_TYPE.STEP,						new FrameImage( "omega_iconFrame_stairs",	"omega_iconFrame_outline02" ) }
		};
		
		// ゴールアイコン
		GOAL_ICONS	= new EnumBit64< CockpitIconDungeonPoint.ICON_TYPE >(
			CockpitIconDungeonPoint.ICON_TYPE.STEP,
			CockpitIconDungeonPoint.ICON_TYPE.STEP_SEAL,
			CockpitIconDungeonPoint.ICON_TYPE.STEP_ESCAPE_MODE,
			CockpitIconDungeonPoint.ICON_TYPE.GOAL
		);
	}
	
	//===============================================================
	public void init( CharacterDungeonPoint data, Func< bool > onClick = null ) {
		// Only stores the data and the callback; nothing is drawn until set() is called.
		_data		= data;
		_onClick	= onClick;
	}

	//===============================================================
	public void set( IDungeonPointIconInfo iconInfo ) {
		// Keeps the info so that Update() can go on refreshing the label and callers can read it
		// back through the info property.
		_info	= iconInfo;

		CockpitIconDungeonPoint.ICON_TYPE			iconType		= _info.iconType;
		CockpitIconDungeonPoint.LEFT_BOTTOM_ICON	leftBottomIcon	= _info.leftBottomIcon;
		CockpitIconDungeonPoint.RIGHT_TOP_ICON		rightTopIcon	= _info.rightTopIcon;
		CockpitIconDungeonPoint.CENTER_BOTTOM_ICON	centerBottomIcon	= _info.centerBottomIcon;
		CockpitIconDungeonPoint.FRAME_TYPE			frameType		= _info.frameType;
		bool										isEnabled		= _info.isEnabled;
		uint										level			= _data.data.level;

		// The asserts check every enum value against its table before any lookup. For a missing
		// key, the string lookups below would quietly give null, while the frame lookup would
		// throw when unboxed.
		Sys.assert( ICON_NAMES.ContainsKey( iconType ),						"unknown icon type " + iconType );
		Sys.assert( LEFT_BOTTOM_ICON_NAMES.ContainsKey( leftBottomIcon ),	"unknown left bottom icon type " + leftBottomIcon );
		Sys.assert( RIGHT_TOP_ICON_NAMES.ContainsKey( rightTopIcon ),		"unknown right top icon type " + rightTopIcon );
		Sys.assert( CENTER_BOTTOM_ICON_NAMES.ContainsKey( centerBottomIcon ), "unknown center bottom icon type " + centerBottomIcon );
		Sys.assert( FRAME_NAMES.ContainsKey( frameType ),					"unknown icon frame " + frameType );

		FrameImage	frameNames	= (FrameImage)FRAME_NAMES[ frameType ];

		_sprite.spriteName	= ICON_NAMES[ iconType ] as string;
		_sprite.color		= isEnabled ? _enabledColor : _disabledColor;
		_frame.spriteName	= frameNames.mainFrame;
		_frameOutline.spriteName	= frameNames.outline;
		_label.text			= _info.label;

		// Each badge is shown only when its enum is not NONE. The null checks let a badge be left
		// unassigned here, although Awake() asserts all three.
		if( _leftBottomIcon != null ) {
			_leftBottomIcon.gameObject.SetActive( leftBottomIcon != CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE );
			_leftBottomIcon.spriteName	= LEFT_BOTTOM_ICON_NAMES[ leftBottomIcon ] as string;
		}

		if( _rightTopIcon != null ) {
			_rightTopIcon.gameObject.SetActive( rightTopIcon != CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE );
			_rightTopIcon.spriteName	= RIGHT_TOP_ICON_NAMES[ rightTopIcon ] as string;
		}

		if( _centerBottonIcon != null ) {
			_centerBottonIcon.gameObject.SetActive( centerBottomIcon != CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.NONE );
			_centerBottonIcon.spriteName	= CENTER_BOTTOM_ICON_NAMES[ centerBottomIcon ] as string;
		}
		// Level objects are switched on or off afresh on every set(); level colours change only on
		// a match, as LevelColors shows.
		foreach( LevelObjs levelObjs in _levelObjs ) {
			if( levelObjs == null ) {
				continue;
			}

			levelObjs.setActive( level );
		}
		
		foreach( LevelColors levelColors in _levelColors ) {
			if( levelColors == null ) {
				continue;
			}
			
			levelColors.setColor( level );
		}

		_labelTp.playWaitTweenerList();

		// The buff and debuff players are activated and started only when flagged, and hidden at
		// once otherwise. The handler added in Awake() hides them again when their wait animation
		// ends.
		if (_info.buff) {
			_upIconMtp.gameObject.SetActive (true);
			_upIconMtp.playWaitTweenerList ();
		} else {
			_upIconMtp.gameObject.SetActive (false);
		}

		if (_info.debuff) {
			_reduceIconMtp.gameObject.SetActive (true);
			_reduceIconMtp.playWaitTweenerList ();
		} else {
			_reduceIconMtp.gameObject.SetActive (false);
		}

		// For goal types, the loop starts only once isStartTweenerListEnded() is true. Until then
		// set() returns without starting it, so a later set() call is needed to start it. Non-goal
		// types stop any running goal loop.
		if( GOAL_ICONS.isUp( iconType ) ) {
			if( ! _goalIconMtp.isStartTweenerListEnded() ) {
				return;
			}

			_goalIconMtp.playWaitTweenerList();
		} else {
			_goalIconMtp.stopWaitTweenerList();
		}
	}

	//===============================================================
	public bool isWaitAnimEnded() {
		// Returns false as soon as an active player's wait animation is unfinished. Inactive
		// players, such as buff and debuff players hidden by set(), count as finished, so with all
		// four inactive the result is true.
		if( _labelTp.gameObject.activeSelf && ! _labelTp.isWaitTweenerListEnded() ) {
			return false;
		}

		if( _upIconMtp.gameObject.activeSelf && ! _upIconMtp.isWaitTweenerListEnded() ) {
			return false;
		}

		if( _reduceIconMtp.gameObject.activeSelf && ! _reduceIconMtp.isWaitTweenerListEnded() ) {
			return false;
		}

		if( _goalIconMtp.gameObject.activeSelf && ! _goalIconMtp.isWaitTweenerListEnded() ) {
			return false;
		}

		return true;
	}
	
	//===============================================================
	public void playReleaseAnim() {
		// Starts the goal player's start animation, which set() waits on before looping.
		_goalIconMtp.playStartTweenerList();
	}
	
	//===============================================================
	public void onClick() {
		// The result passed to clickIconButtonProc comes from the stored callback, or is false
		// when init() was given none.
		UIInteractionUtils.clickIconButtonProc(
			() => {
				if( _onClick == null ) {
					return false;
				}

				return _onClick();
			},
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.INVALID_BTN2 );
	}

	//===============================================================
	private void Awake() {
		// Checks the serialized references when the component wakes, before any set() call can use
		// them.
		Sys.assert( _sprite != null,			"sprite is null." );
		Sys.assert( _leftBottomIcon != null,	"leftBottomIcon is null." );
		Sys.assert( _rightTopIcon != null,		"rightBottomIcon is null." );
		Sys.assert( _centerBottonIcon != null,	"centerBottomIcon is null." );
		Sys.assert( _frame != null,				"frame is null." );
		Sys.assert( _labelTp != null,			"labelTp is null." );
		Sys.assert( _label != null,				"label is null." );
		Sys.assert( _upIconMtp != null,			"upIconMtp is null." );
		Sys.assert( _reduceIconMtp != null,		"reduceIconMtp is null." );
		Sys.assert( _goalIconMtp != null,		"goalIconMtp is null." );
		Sys.assert( _levelObjs != null,			"levelObjs is null." );
		Sys.assert( _levelColors != null,		"levelColors is null." );

		// Hides the buff and debuff players and hooks their wait-finished event, so each hides
		// itself again after playing.
		initTweenersPlayer( _reduceIconMtp );
		initTweenersPlayer( _upIconMtp );
	}

	//===============================================================
	private void Update() {
		// Reads the label again every frame, so a label that changes inside the info object shows
		// without another set(). Before any set() it stays empty.
		_label.text = ( _info != null ) ? _info.label : string.Empty;
	}

	//===============================================================
	private void initTweenersPlayer( TweenersPlayer player ) {
		// A null player is ignored. The closure captures the player, so each registered handler
		// hides only its own object.
		if( player != null ) {
			player.gameObject.SetActive( false );
			player.onWaitTweenerFinished.Add( new EventDelegate( () => {
				player.gameObject.SetActive( false );
			} ) );
		}
	}
}
