/*
 * Plays a cure cut-in. Each cured condition becomes a small icon that appears at the target's
 * position after a staggered delay, flies sideways and falls under constant downward acceleration.
 * The labels show the condition's name and turn change, or a shared title when several conditions
 * are cured. setCutInInfo must come first: it builds the icons and queues one IconFall task per
 * delta in _iconTasks. emit then moves the outer state machine into ICON_PROC. Update drives that
 * machine, which ticks the tasks each frame and, once none remain, enters END to play the end
 * tweens.
 */
using System.Collections.Generic;
using UnityEngine;

/*
	状態治療勝鬨
*/
public class CockpitConditionCureCutIn : AbstractConditionCutIn
{
	//========================================================================
	/*
		データメンバ
	*/

	private enum SEQ
	{
		START = 0,
		ICON_PROC,
		END,
	}

	// 表示秒間隔関係
	[SerializeField] private float						_iconsDelay				= 0f;											/** アイコン開始までの猶予 */
	[SerializeField] private float						_iconsInterval			= 0f;											/** 各アイコン表示間隔 */
	[SerializeField] private float						_iconsStartSpdY			= 0f;											/** StartのY速度 */
	[SerializeField] private float						_iconsStartSpdXMin		= 0f;											/** StartのXランダム速度(Min) */
	[SerializeField] private float						_iconsStartSpdXMax		= 0f;											/** StartのXランダム速度(Max) */
	[SerializeField] private float						_iconsFallSpd			= 0f;											/** 落下加速度 */
	[SerializeField] private float						_iconsFallTime			= 0f;											/** 落下時間 */

	// 制御系
	private FSMSystem									_fsm						= new FSMSystem();		/** ステートマシン */
	private TaskSystem									_iconTasks					= new TaskSystem();		/** アイコン表示タスクシステム */
	
	//========================================================================
	/*
		メンバ関数
	*/
	
	/// <summary>
	/// 登場状態をセットする
	/// </summary>
	/// <param name="delta">状態差分一覧</param>
	/// <param name="color">表示色</param>
	/// <param name="target">表示元ターゲット</param>
	public void setCutInInfo( AbstractUnit.ConditionDelta[] delta, Color color, GameObject target )
	{
		// These asserts guard the loop and the delta[0] read below, since an empty array would
		// reach the single-delta branch and index past its end.
		Sys.assert( ( delta != null ),	"condition cure cut in not seted delta." );
		Sys.assert( ( delta.Length > 0 ),	"condition cure cut in delta is zero or negative." );

		int length = delta.Length;
		
		ConditionDialogSmallCatIcon[] icons = createIcons( icon, length );
		
		// アイコン情報をセット
		float delay = _iconsDelay;
		Vector3 targetPos = target.transform.position;
		// dSpd is the width of the random X-speed range, and Start asserts min <= max so that it
		// is not negative.
		float dSpd = _iconsStartSpdXMax - _iconsStartSpdXMin;
		// Random.Range with int bounds excludes the upper bound, so it yields 0 or 1, which
		// doubling and subtracting one turns into -1 or 1.
		int iconMoveDir = (Random.Range( 0, 2 ) * 2) - 1;	// (1 or -1)
		for( int ii = 0; ii < length; ii++ )
		{
			AbstractUnit.ConditionDelta dn = delta[ii];
			ConditionDialogSmallCatIcon icon = icons[ii];
			// A cure must lower the turn count, so dTurn is negative, and its negation is the turn
			// count passed to the icon.
			Sys.assert( ( dn.dTurn < 0 ),	"condition cure cut in delta turn must be negative." );
			
			// The cast of -dn.dTurn to uint turns a dTurn of -3 into 3, and every icon built here
			// gets true as its first argument.
			ConditionDialogSmallCatIcon.IconData data =
				new ConditionDialogSmallCatIcon.IconData( true, dn.before, (uint)-dn.dTurn );
			icon.setData( data );
			
			float percent = Random.Range( 0f, 1f );
			// The X speed is min + percent * (max - min) times the current sign. For example, min
			// 1, max 3 and percent 0.5 give 2, and the next icon's sign flips, so icons alternate
			// sides.
			IconFall fallTask = new IconFall( targetPos, icon.gameObject, delay, (_iconsStartSpdXMin + (percent * dSpd)) * iconMoveDir, _iconsStartSpdY, _iconsFallSpd, _iconsFallTime );

			_iconTasks.add( fallTask );

			iconMoveDir *= -1;
			// Each icon starts _iconsInterval after the previous one; a delay of 0.2 and an
			// interval of 0.1 give starts at 0.2, 0.3 and 0.4 seconds.
			delay += _iconsInterval;
		}

		// 名称テキストを設定
		MasterLocaleDriver drv = DataManager.getInstance().masterLocale;
		// A single delta shows its name and its before/after turns, while several deltas share one
		// title and an empty second line.
		if( length <= 1 )
		{
			AbstractUnit.ConditionDelta dn = delta[0];
			labelTop.text = dn.before.name;

			// 解除前のターン数(無制限なら"無制限"を、持続時間なら数値をそのまま)
			string restTurnBefore = null;
			// A turnMax of 1000 or more shows the REST_TURN_TO_UNLIMITED locale text in place of
			// the number.
			if( dn.before.turnMax >= 1000u )
			{
				restTurnBefore = drv.get( LocaleDef.CONDITION.REST_TURN_TO_UNLIMITED ).msg;
			}
			else
			{
				restTurnBefore = dn.before.restTurn.ToString();
			}

			// 解除後のターン数(0未満にならないように)
			int restTurn = (int)dn.before.restTurn + dn.dTurn;
			// The remaining turns are clamped at zero; restTurn 3 with dTurn -5 gives -2, which is
			// shown as 0.
			if( restTurn < 0 )
			{
				restTurn = 0;
			}

			// 残りターンラベル文字列を作って設定
			labelUnder.text = string.Format( drv.get( LocaleDef.CONDITION.REST_TURN ).msg, restTurnBefore, restTurn.ToString() ); 
		}
		else
		{
			labelTop.text = drv.get( LocaleDef.DUNGEON.ANY_CURE_TITLE ).msg;
			labelUnder.text = string.Empty;
		}
		
		// 各色設定
		labelTop.color		= color;
		// The top label, the line and the under label all take the caller's color; these members
		// are inherited, not declared here.
		line.color			= color;
		labelUnder.color	= color;
	}

	/** エントリー */
	public override void emit( System.Action onFinished = null )
	{
		// base.emit receives the finish callback first, and only then does the state jump to
		// ICON_PROC, so the icon tasks start being ticked from the next Update.
		base.emit( onFinished );
		
		// ステート遷移
		_fsm.setState<SEQ>( SEQ.ICON_PROC );
	}

	//========================================================================
	/*
		Unityイベント
	*/

	/** 初期化 */
	private void Awake()
	{
		// ステートマシーンを生成
		_fsm.init<SEQ>( new Dictionary<SEQ,FSMState>()
		{
			{ SEQ.START,		null },
			{ SEQ.ICON_PROC,	new FSMState( null, execIconProc, null ) },
			{ SEQ.END,			new FSMState( entryEnd, null, null ) },
		} );
	}

	/** 開始 */
	private void Start()
	{
		// アイコン速度の最小/最大チェック
		Sys.assert( (_iconsStartSpdXMin <= _iconsStartSpdXMax),	"condition cure cutin icons start spd X is reverse." );
	}

	/** 更新 */
	private void Update()
	{
		// ステートマシーンを実行
		_fsm.execute();
	}

	//========================================================================
	/*
		ステートマシン(プライベート)
	*/
	#region FSMイベント
	/** アイコン処理 */
	private FSMSystem.ACTION execIconProc( FSMSystem fsm )
	{
		_iconTasks.execute();
		
		// Once every task has left the task system, next advances to END, whose entry plays the
		// end tweens.
		if( _iconTasks.isEmpty )
		{
			fsm.next();
			return FSMSystem.ACTION.CONTINUE_STATE;
		}
		
		// Otherwise STAY_STATE keeps this state, so the tasks are ticked again on the next Update.
		return FSMSystem.ACTION.STAY_STATE;
	}
	
	/** 終了入力 */
	private void entryEnd( FSMSystem fsm )
	{
		this.player.playEndTweenerList();
	}
	#endregion

	//========================================================================
	/*
		生成制御独自クラス
	*/
	
	/** アイコン落下 */
	private class IconFall : ITask
	{
		//========================================================================
		/*
			データメンバ
		*/

		private enum SEQ
		{
			START = 0,
			DELAY,
			FALL,
			END,
		}
		
		private FSMSystem	_fsm		= new FSMSystem();			/** ステートマシン */

		private Vector3		_startPos	= Vector3.zero;				/** 開始位置 */
		private Vector3		_spd		= Vector3.zero;				/** 速度ベクトル */
		private Vector3		_acc		= Vector3.zero;				/** 加速度ベクトル */
		
		// その他
		private GameObject			_obj		= null;				/** 処理対象アイコンオブジェクト */
		private TweenersPlayer		_player		= null;				/** アイコンのプレイヤー */
		private float				_delay		= 0f;				/** 開始までの秒 */
		private float				_time		= 0f;				/** 経過秒間 */
		private float				_startSpdX	= 0f;				/** X開始速度 */
		private float				_startSpdY	= 0f;				/** Y開始速度 */
		private float				_fallSpd	= 0f;				/** 加速度方向速度 */
		private float				_fallTime	= 0f;				/** 加速終了時間 */


		//========================================================================
		/*
			メンバ関数
		*/
		
		/** [CTOR] */
		public IconFall( Vector3 startPos, GameObject obj, float delay, float startSpdX, float startSpdY, float fallSpd, float fallTime )
		{
			Sys.assert( (obj != null),	"condition cutin fall icon obj is null." );

			// ステートマシンを生成
			_fsm.init<SEQ>( new Dictionary<SEQ,FSMState>()
			{
				{ SEQ.START,	null },
				{ SEQ.DELAY,	new FSMState( entryDelay,	execDelay, null ) },
				{ SEQ.FALL,		new FSMState( entryFall,	execFall, null ) },
				{ SEQ.END,		null },
			} );
			
			// データメンバを初期化
			this._startPos		= startPos;
			this._obj			= obj;
			this._delay			= delay;
			this._player		= obj.GetComponent<TweenersPlayer>();
			this._startSpdX		= startSpdX;
			this._startSpdY		= startSpdY;
			this._fallSpd		= fallSpd;
			this._fallTime		= fallTime;

			Sys.assert( ( this._player != null ),	"condition cutin fall icon TweenersPlayer is null." );
			
			// Each icon is hidden on construction and shown only when its FALL state begins, so it
			// stays invisible through its delay.
			this._obj.SetActive( false );
		}

		/** 初期化 */
		public void init()
		{
			// Entering DELAY copies _delay into _time, which execDelay then counts down.
			this._fsm.setState<SEQ>( SEQ.DELAY );
		}

		/** 更新 */
		public TaskSystem.RESULT update()
		{
			this._fsm.execute();
			
			SEQ seq = this._fsm.getCurState<SEQ>();
			// The task reports FINISHED only after execFall has advanced the machine to END.
			if( seq == SEQ.END )
			{
				return TaskSystem.RESULT.FINISHED;
			}
			return TaskSystem.RESULT.CONTINUE;
		}

		/** 終了 */
		public void end()
		{
		}

		#region FSMイベント
		/** 待機秒入力 */
		private void entryDelay( FSMSystem fsm )
		{
			this._time = this._delay;
		}
		
		/** 待機秒 */
		private FSMSystem.ACTION execDelay( FSMSystem fsm )
		{
			this._time -= Time.deltaTime;
			// With a delay of 0, the first tick already drops _time to 0 or below and moves
			// straight on to FALL.
			if( this._time > 0f )
			{
				return FSMSystem.ACTION.STAY_STATE;
			}
			
			// 次へ
			fsm.next();
			return FSMSystem.ACTION.CONTINUE_STATE;
		}
		
		/** 落下入力 */
		private void entryFall( FSMSystem fsm )
		{
			// 初速ベクトル
			this._spd.x = this._startSpdX;
			this._spd.y = this._startSpdY;
			this._spd.z = 0f;
			
			// 加速ベクトル
			this._acc.x = 0f;
			// Acceleration acts only on Y, as -fallSpd, so each icon keeps its random X speed for
			// the whole fall.
			this._acc.y = -this._fallSpd;
			this._acc.z = 0f;
			
			// 時間を初期化
			this._time = this._fallTime;
			
			// パラメータをセット
			this._obj.transform.position	= this._startPos;
			// The icon is placed at the target's world position before being activated, so it
			// appears there when shown.
			this._obj.SetActive( true );
			
			// オープン開始
			this._player.playStartTweenerList();
		}
		
		/** 落下 */
		private FSMSystem.ACTION execFall( FSMSystem fsm )
		{
			this._time -= Time.deltaTime;
			// The fall lasts _fallTime seconds, whatever the icon's position.
			if( this._time < 0f )
			{
				// 次へ
				fsm.next();
				return FSMSystem.ACTION.STAY_STATE;
			}
			
			// 加速と移動
			this._spd += this._acc * Time.deltaTime;
			// Velocity is updated before position; fallSpd 10, a Y start speed of 5 and dt 0.1
			// give a speed of 4 and a Y move of 0.4.
			this._obj.transform.localPosition += this._spd * Time.deltaTime;

			return FSMSystem.ACTION.STAY_STATE;
		}
		#endregion
	}
}
