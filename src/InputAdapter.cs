/*
 * Wraps Unity's touch input behind a singleton with an on/off switch. While touches are disabled,
 * touchCount reports 0 and getTouch returns null, so every caller that goes through this class
 * sees no input. getTouch copies a device touch into its own Touch object. getTouchOnGO and
 * getTouchOnCol cast a ray from the touch's screen position through a camera and return that touch
 * only when the ray hits the given collider.
 */
using UnityEngine;

/// <summary>
/// 各タッチデバイスやゲームパッドからの入力を仲介するクラス.
/// 入力方法が増える場合はこのクラスを通すこと.
/// </summary>
public class InputAdapter : SingletonBaseWithGameObject<InputAdapter> {

    public class Touch {
        private TouchPhase _phase;
        private Vector2    _position;
        private Vector2    _deltaPosition;
        private float      _deltaTime;
        private int        _fingerId;
        private int        _tapCount;

        public Touch( Vector2 deltaPosition, float deltaTime, int fingerId, TouchPhase phase, Vector2 position, int tapCount ) {
            this._phase = phase;
            this._position = position;
            this._deltaPosition = deltaPosition;
            this._deltaTime = deltaTime;
            this._fingerId = fingerId;
            this._tapCount = tapCount;
        }

        public TouchPhase phase         { get { return _phase; } }
        public Vector2    position      { get { return _position; } }
        public Vector2    deltaPosition { get { return _deltaPosition; } }
        public float      deltaTime     { get { return _deltaTime; } }
        public int        fingerId      { get { return _fingerId; } }
        public int        tapCount      { get { return _tapCount; } }
    }

    private bool _touchEnable = true;


    /// <summary>
    /// Going through this instead of Input.touchCount means a disabled adapter yields loops that
    /// run zero times.
    /// </summary>
    public int touchCount { get {
        if( !_touchEnable ) return 0;
        return Input.touchCount;
    } }

    public bool touchEnable { get { return _touchEnable; } set { _touchEnable = value; } }

    /// <summary>
    /// タッチした回数分返します.
    /// </summary>
    /// <returns>The touch.</returns>
    /// <param name="index">Index.</param>
    public Touch getTouch( int index ) {
        if( !_touchEnable ) return null;
        // An index at or past the current count gives null, e.g. index 2 while two fingers are
        // down.
        if( touchCount <= index ) return null;
        var touch = Input.GetTouch( index );
        // The values are copied when this is called, so the returned object keeps that frame's
        // data.
        return new Touch( touch.deltaPosition, touch.deltaTime, touch.fingerId, touch.phase, touch.position, touch.tapCount );
    }

    public Touch getTouchOnGO( GameObject obj, Camera cam, int touchIndex ) {
        Sys.assert( obj != null, "GameObject is null." );
        Sys.assert( cam != null, "Camera is null." );
        var col = obj.GetComponent<Collider>();
        // An object without a Collider can never be touched and gives null rather than an
        // assertion.
        if( col == null ) return null;
        return getTouchOnCol( col, cam, touchIndex );
    }

    public Touch getTouchOnCol( Collider col, Camera cam, int touchIndex ) {
        Sys.assert( col != null, "Colider is null." );
        Sys.assert( cam != null, "Camera is null." );
        // getTouch handles the disabled and out-of-range cases, so a null here covers both.
        Touch touch = getTouch( touchIndex );
        if( touch == null ) return null;
        Ray ray = cam.ScreenPointToRay( touch.position );
        RaycastHit hit;
        // Collider.Raycast tests only this collider, so other objects in front of it do not block
        // the hit, and the distance has no limit.
        if( col.Raycast( ray, out hit, float.MaxValue ) ) {
            return touch;   // タッチした位置から伸びるRayがColliderに衝突していた場合.
        } else {
            return null;
        }
    }

}
