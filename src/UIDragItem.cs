using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets a pressed item be dragged up or down (as movement allows). When a drag starts the
/// onTrigger delegates run (the card's onTrigger), and the item follows the finger until it is
/// released or forceEnd is called.
/// </summary>
public class UIDragItem : MonoBehaviour {
	//=========================================================================
	// define
	//=========================================================================
	// 移動できる方向(NONEはどちらにも)
	public enum MOVEMENT {
		NONE,
		UP,
		DOWN,
	}

	//=========================================================================
	// inspector
	//=========================================================================
	[SerializeField]
	private List<EventDelegate> _onTrigger = new List<EventDelegate>();

	//=========================================================================
	// var
	//=========================================================================
	private EnumBit32<MOVEMENT> _movement = new EnumBit32<MOVEMENT>();
	private bool _isPressed = false;
	private bool _isDrag = false;

	//=========================================================================
	// property
	//=========================================================================
	public EnumBit32<MOVEMENT> movement { get { return _movement; } }
	public bool isDrag { get { return _isDrag; } }

	//=========================================================================
	// function
	//=========================================================================
	// ドラッグを強制終了
	public void forceEnd() {
		_isPressed = false;
		_isDrag = false;
	}

	private void OnPress(bool isPressed) {
		if (!enabled) return;
		if (isPressed) {
			_isPressed = true;
			_isDrag = false;
		} else {
			forceEnd();
		}
	}

	private void OnDrag(Vector2 delta) {
		if (!enabled || !_isPressed) return;
		if (!_isDrag) {
			_isDrag = true;
			EventDelegate.Execute(_onTrigger);
		}
		// NONE holds no direction back: the item follows the finger up and down
		if (_movement.isUp(MOVEMENT.NONE) || (delta.y > 0.0f && _movement.isUp(MOVEMENT.UP)) || (delta.y < 0.0f && _movement.isUp(MOVEMENT.DOWN))) {
			transform.localPosition += new Vector3(0.0f, delta.y, 0.0f);
		}
	}
}
