/*
 * One text row in a scroll list. Assigning a button param shows its label, and a click runs that
 * param's callback when both the param and the callback exist.
 */
using UnityEngine;

public class CommonScrollString : MonoBehaviour {
	[SerializeField]
	UILabel _string;
	CommonButtonParam _buttonParam = null;

	public string str {
		get { return _string.text; }
		set { _string.text = value; }
	}

	public CommonButtonParam buttonParam {
		get { return _buttonParam; }
		set {
			_buttonParam = value;
			// The label is read right away, so the assigned value must not be null.
			_string.text = _buttonParam.label;
		}
	}

	public void onClick() {
		if (_buttonParam == null || _buttonParam.callback == null) {
			return;
		}
		_buttonParam.callback();
	}

	// Use this for initialization
	void Start () {
		Sys.assert(_string != null, "str is null.");
	}
}
