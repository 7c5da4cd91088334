/*
 * Shows a tweened marker icon on a UI target, either parented under a widget or following a box
 * collider's world position each frame. The widget path chains init(UIButtonCustom) to
 * init(UIWidget), which sets the inner icon's height from the pivot, then to init(Transform),
 * which reparents and plays the start tweens. The collider path stores the collider and offset
 * data, places the icon at once, and Update moves it again whenever the collider moves. Closing
 * plays the end tweens, and the finish callback added in Start destroys the whole object.
 */
using System;
using UnityEngine;

public class CommonSelectionTargetIcon :
MonoBehaviour,
ITutorialDisp
{
    /// <summary>
    /// Offsets applied on top of the followed collider's position: pos is added in local space, rot
    /// is Euler degrees, and scale replaces the local scale outright.
    /// </summary>
    public struct transformData
    {
        public Vector3 pos;
        public Vector3 rot;
        public Vector3 scale;
    }

    //----------------------------------------------------------

    [SerializeField]
    private TweenersPlayer _player;

    [SerializeField]
    private GameObject _iconParent;

    private BoxCollider _targetCollider;

    /// <summary>
    /// Last collider position the icon was moved to; updatePos compares against it so setPos runs
    /// only on frames where the collider moved.
    /// </summary>
    private Vector3 _saveTargetPos = new Vector3();

    private transformData _transformData = new transformData();

    //----------------------------------------------------------

    public void init(UIButtonCustom button)
    {
        init(button.widget);
    }

    public void init(UIWidget widget)
    {
        // The icon's local Y depends on the pivot row: middle-row pivots use half the height (80
        // becomes 40), top pivots use 0, and bottom pivots keep the full 80.
        var height = widget.height;

        var pivot = widget.pivot;

        if (pivot == UIWidget.Pivot.Left ||
            pivot == UIWidget.Pivot.Right ||
            pivot == UIWidget.Pivot.Center)
        {
            height = (int)(height * 0.5f);
        }

        else
        if (pivot == UIWidget.Pivot.Top ||
            pivot == UIWidget.Pivot.TopLeft ||
            pivot == UIWidget.Pivot.TopRight)
        {
            height = 0;
        }

        _iconParent.transform.SetLocalPosY(height);
        init(widget.transform);
    }

    public void init(Transform parent)
    {
        transform.SetParentKeepingLocalWithoutLayer(parent);
        _player.playStartTweenerList();

    }

    /// <summary>
    /// 座標取得対象のボタンコライダーを設定して初期化
    /// </summary>
    /// <param name="targetCollider"></param>
    /// <param name="transformData"></param>
    public void init(BoxCollider targetCollider , transformData transformData)
    {
        _targetCollider = targetCollider;
        _transformData = transformData;

        // Placed immediately rather than waiting for Update, since _saveTargetPos starts at zero
        // and a collider sitting at the origin would never trigger a move there.
        setPos(_targetCollider.transform.position , transformData);
        start();
    }

    //----------------------------------------------------------

    public void setTransform(Vector3 pos, Vector3 rot, Vector3 scale)
    {
        _iconParent.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
        _iconParent.transform.localRotation = Quaternion.Euler(rot);
        _iconParent.transform.localScale = scale;
    }

    //----------------------------------------------------------

    public void start()
    {
        _player.playStartTweenerList();
    }

    public void close()
    {
        _player.playEndTweenerList();
    }

    // 終わったら処理する
    public void close(Action onEnd)
    {
        // The callback is queued on the end-tween finished list before the end tweens start, so it
        // runs when they complete.
        if (onEnd != null)
        {
            _player.onEndTweenerFinished.Add(new EventDelegate(() =>
            {
                onEnd();
            }));
        }
        close();
    }

    //----------------------------------------------------------

    private void Start()
    {
        Sys.assert(_player != null, "player is null.");
        Sys.assert(_iconParent != null, "iconParent is null.");

        // 終わったら自殺
        _player.onEndTweenerFinished.Add(new EventDelegate(() =>
        {
            Destroy(this.gameObject);
        }));
    }

    private void Update()
    {

        updatePos();

    }

    //----------------------------------------------------------

    private void updatePos()
    {
        if (_targetCollider == null)
        {
            return;
        }

        var targetPos = _targetCollider.transform.position;

        // Vector3.Equals compares components exactly, so any movement, however small, triggers a
        // reposition.
        if (_saveTargetPos.Equals(targetPos))
        {
            return;
        }

        setPos(targetPos , _transformData);

        _saveTargetPos = targetPos;

    }

    private void setPos(Vector3 targetPos , transformData transformData)
    {

        // World position is set first, then the offset is added to the resulting local position,
        // so pos is measured in the parent's space; rotation and scale are overwritten, not
        // combined.
        transform.position = targetPos;

        transform.localPosition += transformData.pos;
        transform.localRotation = Quaternion.Euler(transformData.rot);
        transform.localScale = transformData.scale;

    }

}
