/*
 * Drives a sprite's fill amount toward a goal ratio in [0, 1], optionally after a delay, so that
 * the fill reaches the goal in about _duration seconds.
 */
using UnityEngine;

public class GaugeSprite : MonoBehaviour
{
	public enum Direction
	{
		HORIZONTAL,
		VERTICAL
	}

	[SerializeField]
	private Direction _direction;

	[SerializeField]
	private UISprite _sprite;

	[SerializeField]
	private float _delay;

	/// <summary>
	/// Serialized starting fill; Awake copies it into the goal so the gauge begins at rest.
	/// </summary>
	[SerializeField]
	private float _displayedValue = 1f;

	[SerializeField]
	private float _duration = 0.1f;

	private float _changingSpeed;

	private float _goalValue = 1f;

	public Direction direction => _direction;

	public float displayedValue => _displayedValue;

	public float goalValue => _goalValue;

	/// <summary>
	/// Example: displayed 1, goal 0.4 and duration 0.1 give a speed of -6 per second, reaching 0.4
	/// after 0.1 s. With a duration of 0 or less the speed is ±1 per second, so 0.2 to 0.8 takes
	/// 0.6 s.
	/// </summary>
	public void setGoalValue(float goalValue, bool force = false)
	{
		goalValue = Mathf.Clamp01(goalValue);
		// A forced value is drawn immediately and leaves the speed unchanged, which has no effect
		// because the displayed value already equals the goal.
		if (force)
		{
			_goalValue = goalValue;
			updateWidth(goalValue);
			return;
		}
		_goalValue = goalValue;
		if (_duration > 0f)
		{
			_changingSpeed = (_goalValue - _displayedValue) / _duration;
		}
		else
		{
			_changingSpeed = ((_goalValue < _displayedValue) ? (-1f) : 1f);
		}
	}

	/// <summary>
	/// Non-positive delays are ignored, so this cannot cancel a running delay.
	/// </summary>
	public void wait(float delay)
	{
		if (delay > 0f)
		{
			_delay = delay;
		}
	}

	private void Awake()
	{
		_goalValue = _displayedValue;
		updateWidth(_displayedValue);
	}

	private void Update()
	{
		// Redraws the current value every frame, even while delayed.
		updateWidth(_displayedValue);
		if (_delay > 0f)
		{
			_delay -= Time.deltaTime;
			if (_delay > 0f)
			{
				return;
			}
		}
		if (_displayedValue != _goalValue)
		{
			float num = _displayedValue + _changingSpeed * Time.deltaTime;
			// The step is clamped to the goal in the direction of travel so that a large frame
			// time cannot overshoot.
			if (_changingSpeed >= 0f)
			{
				if (num >= _goalValue)
				{
					num = _goalValue;
				}
			}
			else if (num <= _goalValue)
			{
				num = _goalValue;
			}
			updateWidth(num);
		}
	}

	/// <summary>
	/// Clamps again and keeps _displayedValue in step with the sprite's fill.
	/// </summary>
	private void updateWidth(float ratio)
	{
		ratio = Mathf.Clamp01(ratio);
		_displayedValue = ratio;
		_sprite.fillAmount = _displayedValue;
	}
}
