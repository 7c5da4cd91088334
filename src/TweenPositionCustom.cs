using UnityEngine;

/// <summary>
/// TweenPosition that can start from where the object stands now instead of its preset from.
/// </summary>
public class TweenPositionCustom : TweenPosition, ITweenCustom {
	private bool _isCurrentValueStart = false;
	private Vector3 _presetFrom = Vector3.zero;

	public void setCurrentValueStart(bool currentValueStart) {
		if (currentValueStart) {
			if (!_isCurrentValueStart) {
				_presetFrom = from;
			}
			from = transform.localPosition;
		} else if (_isCurrentValueStart) {
			from = _presetFrom;
		}
		_isCurrentValueStart = currentValueStart;
	}
}
