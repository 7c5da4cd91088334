using UnityEngine;

/// <summary>
/// 入力レシーバー.
/// </summary>
public class InputReceiver : SingletonBaseWithGameObject<InputReceiver>, IReceiver<InputReceiver.TYPE>
{
	/// <summary>
	///入力のタイプ.
	/// </summary>
	public enum TYPE
	{
	    /// <summary>
	    /// Each value indexes the per-frame called flags, so the enum must stay zero-based and
	    /// contiguous.
	    /// </summary>
	    PRESS,       // 押す/離す.
	    SINGLE_DRAG, // 片指ドラッグ.
	    SINGLE_TAP,  // 片指タップ.
	    DOUBLE_TAP,  // 指ダブルタップ.
	    PINCH,        // 両ドラッグ.
	}
	
	/// <summary>
	/// 指の押し込み状態変化の引数データ.
	/// </summary>
	public class PressArg
	{
		// 押し込みフラグ.
		private bool _press;
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public PressArg( bool isPress )
		{
			_press = isPress;
		}
	
	    /// <summary>
	    /// 指の押し込み状態を返す.
	    /// </summary>
	    public bool press{ get{ return _press; } }
	}
	
	/// <summary>
	/// 指のタップの引数データ.
	/// </summary>
	public class TouchArg
	{
		// 指のタップ回数.
		private int _count;
		// タップ情報.
		private UICamera.MouseOrTouch _touch;
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public TouchArg( int tapCount, UICamera.MouseOrTouch touch )
		{
			_count = tapCount;
			_touch = touch;
		}
		
	    /// <summary>
	    /// 指のタップ回数を返す.
	    /// </summary>
	    public int count{ get{ return _count; } }
	    
	    /// <summary>
	    /// タッチ情報を返す.
	    /// </summary>
	    public UICamera.MouseOrTouch touch{ get{ return _touch; } }
	}
	
	/// <summary>
	/// 指のドラッグの引数データ.
	/// </summary>
	public class DragArg
	{
		// ドラッグの指の本数.
		private int _count;
		// ドラッグの中心(スクリーン係).
		private Vector2 _center = Vector2.zero;
		// ドラッグの移動量(スクリーン係).
		private Vector2 _delta = Vector2.zero;
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public DragArg( int fingerCount, Vector2 screenCenter, Vector2 screenDelta )
	    {
	    	_count = fingerCount;
			_center = screenCenter;
			_delta = screenDelta;
	    }
	    
	    /// <summary>
	    /// ドラッグの指の本数を返す.
	    /// </summary>
	    public int count{ get{ return _count; } }
	    
	    /// <summary>
	    /// ドラッグの中心を返す(スクリーン係).
	    /// </summary>
	    public Vector2 center{ get{ return _center; } }
	    
		/// <summary>
		/// ドラッグの移動量を返す(スクリーン係).
		/// </summary>
		public Vector2 delta{ get{ return _delta; } }
	}

	/// <summary>
	/// 指の長さ変化引数データ.
	/// </summary>
	public class LengthArg
	{
		// 指の本数.
		private int _count;
		// 長さ.
		private float _length;
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public LengthArg( int fingerCount, float length )
		{
			_count = fingerCount;
			_length = length;
		}
		
		/// <summary>
		/// 指の本数を返す.
		/// </summary>
		public int count{ get{ return _count; } }
		
		/// <summary>
		/// 指の長さ.
		/// </summary>
		public float length{ get{ return _length; } }
	}
	
	/// <summary>
	/// ピンチの引数データ.
	/// </summary>
	public class PinchArg : DragArg
	{
		// 長さの割合.
		float _deltaLenRate;
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public PinchArg( float deltaLenghtRate, Vector2 screenCenter, Vector2 screenDeltaMove ):
	    base( 2, screenCenter, screenDeltaMove )
	    {
	    	_deltaLenRate = deltaLenghtRate;
	    }
	    
	    /// <summary>
	    /// 長さの変化割合.
	    /// </summary>
	    public float deltaLenRate{ get{ return _deltaLenRate; } }
	}

	// 同時にタッチできる指の数.
	private const int PINCH_FINGER_CNT = 2;
	
	// コールバック登録用デリゲート.
	private Receiver<TYPE> _receiver = new Receiver<TYPE>();
	
	// 今のフレームでコール済みかどうか切り替え用.
	private bool[] _isCalled; 
	
	//==============================================
	// public static methods.
	//==============================================
	
	/// <summary>
	/// タッチがヒットするか.
	/// </summary>
	public static bool isHit( UICamera.MouseOrTouch touch , Collider col, Camera cam )
	{
		// All three arguments are required; the ray is cast from the touch's screen position
		// through the given camera.
		Sys.assert( touch != null, "MouseOrTouch is null." );
		Sys.assert( col != null, "Colider is null." );
		Sys.assert( cam != null, "Camera is null." );
		
		var ray = cam.ScreenPointToRay( touch.pos );
		RaycastHit hit;
		return col.Raycast( ray, out hit, float.MaxValue );
	}

	/// <summary>
	/// イベント登録.
	/// </summary>
	public IHandle addCB( TYPE type , System.Action<object> callback )
	{
		return _receiver.addCB( type, callback );
	}
	
	/// <summary>
	/// イベント解除.
	/// </summary>
	public void rmCB( IHandle h )
	{
		_receiver.rmCB( h );
	}

	/// <summary>
	/// 開始時コールバック.
	/// </summary>
	private void Awake()
	{
		// フォールスルー指定.
		UICamera.fallThrough = this.gameObject;
		// フラグ登録.
		_isCalled = new bool[ EnumExtension.Length<TYPE>() ];
		// フラグクリア.
		this.clearCalledFlg();
	}
	
	/// <summary>
	/// 一フレームの終わりのコールバック.
	/// </summary>
	private void LateUpdate()
	{
		// Flags reset after all input callbacks of the frame, allowing each type to fire again
		// next frame.
		this.clearCalledFlg();	
	}
	
	/// <summary>
	/// 押し込みコールバック.
	/// </summary>
	private void OnPress( bool pressed )
	{
		var arg = new PressArg( pressed );
		this.callCB( TYPE.PRESS, arg );
	}

	/// <summary>
	/// 片指タップコールバック.
	/// </summary>
	private void OnClick()
	{
        // 何もタッチされていない.
        int tap_cnt = UICamera.touchCount;
        // With no active touches there is no current touch to report, so the tap is ignored.
        if( tap_cnt<=0 ){ return; }
        // 引数生成.
        var arg = new TouchArg( 1, UICamera.currentTouch );
        // コールバック.
        this.callCB( TYPE.SINGLE_TAP, arg );
	}

	/// <summary>
	/// 片指ダブルタップコールバック.
	/// </summary>
	private void OnDoubleClick()
	{
        int tap_cnt = UICamera.touchCount;
        if( tap_cnt<=0 ){ return; }
        var arg = new TouchArg( 2, UICamera.currentTouch );
        this.callCB( TYPE.DOUBLE_TAP, arg );
	}

	/// <summary>
	/// ドラッグコールバック.
	/// </summary>
	/// <param name="delta"></param>
	private void OnDrag( Vector2 delta )
	{
        // 何もタッチされていない.
        int tap_cnt = UICamera.touchCount;
        if( tap_cnt<=0 ){ return; }
	
	    // ダブルドラッグ.
	    if( tap_cnt==PINCH_FINGER_CNT )
	    {
	        var t0 = UICamera.GetTouch( 0 );
	        var t1 = UICamera.GetTouch( 1 );
	
			// The previous separation is rebuilt from this frame's deltas, so no state is kept
			// across frames.
			var curLenVec = t0.pos - t1.pos;
			var prevLenVec = curLenVec - t0.delta + t1.delta;

			// Each axis is divided by screen size so the pinch rate does not depend on resolution;
			// e.g. 540 px on a 1080-wide screen gives 0.5.
			var curLen = new Vector2( curLenVec.x / Screen.width, curLenVec.y / Screen.height ) ;
			var prevLen = new Vector2( prevLenVec.x / Screen.width, prevLenVec.y / Screen.height ) ;
		
			float sqrCur = curLen.sqrMagnitude;
			float sqrPrev = prevLen.sqrMagnitude;
	
	        // 長さの差分.
	        float deltaLength = Mathf.Sqrt(sqrCur) - Mathf.Sqrt(sqrPrev);
	
	        // データ.
	        var screenPos = (t0.pos+t1.pos)*0.5f;
	        // This is the previous midpoint, so the move passed on is current midpoint minus
	        // previous midpoint.
	        var screenDelta = (t0.pos-t0.delta+t1.pos-t1.delta)*0.5f;
	        var arg = new PinchArg( deltaLength, screenPos, (screenPos - screenDelta) );
	        this.callCB( TYPE.PINCH, arg );
	    }
	    else if( tap_cnt==1 )
	    {
	        // 片指ドラッグ.
	        var touch = UICamera.currentTouch;
	        var arg = new DragArg( 1, touch.pos, delta );
	        this.callCB( TYPE.SINGLE_DRAG, arg );
	    }
	}

	//==============================================
	// private methods.
	//==============================================

	/// <summary>
	/// イベント呼び出し.
	/// </summary>
	private void callCB( TYPE type , object arg )
	{
		// 処理を切り替える.
		int idx = (int)type;
		
		// 今のフレームで呼ばれてるなら再度呼ばない.
		if( _isCalled[idx] == true ){ return; }
		
		// コールバック.
		_receiver.callCB( type , arg );
		
		// フラグオン.
		_isCalled[idx] = true;
	}
	
	/// <summary>
	/// 呼び出しフラグクリア.
	/// </summary>
	private void clearCalledFlg()
	{
		// クリア.
		for( int i = 0; i < _isCalled.Length; i++ )
		{
			_isCalled[i] = false;
		}
	}
}
