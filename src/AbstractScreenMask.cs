/*
 * Base for a translucent screen mask driven by a TweenersPlayer: frameIn and frameOut play its
 * start and end tween lists, and finishing the end list destroys the mask's GameObject. getAlpha
 * derives a per-layer alpha from the base color, and onClick forwards touches to an assignable
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractScreenMask : MonoBehaviour
{
	/// <summary>
	/// Operations applied once per layer in getAlpha; DIV treats a zero rate as 1, leaving the
	/// value unchanged instead of dividing by zero.
	/// </summary>
	protected static readonly Dictionary<CALC_TYPE, System.Func<float, float, float>> CALC =
		new Dictionary<CALC_TYPE, System.Func<float, float, float>>
	{
		{ CALC_TYPE.ADD, (float tmp, float attenuationRate) => tmp + attenuationRate },
		{ CALC_TYPE.SUB, (float tmp, float attenuationRate) => tmp - attenuationRate },
		{ CALC_TYPE.MUL, (float tmp, float attenuationRate) => tmp * attenuationRate },
		{ CALC_TYPE.DIV, (float tmp, float attenuationRate) => tmp / ((attenuationRate == 0.0f) ? 1.0f : attenuationRate) },
	};

	[SerializeField] private UIPanel _uiPanel;
	[SerializeField] private TweenersPlayer _tPlayer;
	[SerializeField] protected Color _baseColor = new Color(0.0f, 0.0f, 0.0f, 0.6f);

	[SerializeField] private CALC_TYPE _calcType = CALC_TYPE.MUL;
	[SerializeField] private float _attenuationRate = 0.5f;

	protected System.Action _touchedCallback;

	public enum ALPHA_TYPE
	{
		ZERO,
		DEFAULT,
		PALE,
	}
	public enum ANCHOR_POS
	{
		LEFT,
		RIGHT,
		BOTTOM,
		TOP,
		CENTER,
	}
	protected enum CALC_TYPE
	{
		ADD,
		SUB,
		MUL,
		DIV,
	}

	public UIPanel uiPanel { get { return _uiPanel; } }
	public System.Action touchedCallback
	{
		set { _touchedCallback = value; }
		get { return _touchedCallback; }
	}

	public virtual void setAlpha(ALPHA_TYPE alphaType, int layer)
	{
		if ((!_tPlayer.isStartTweenerListEnded()) || (!_tPlayer.isEndTweenerListEnded()))
		{
			return;
		}
	}

	public void frameIn()
	{
		_tPlayer.playStartTweenerList();
	}

	public void frameOut()
	{
		_tPlayer.playEndTweenerList();
	}

	public void onClick()
	{
		if (_touchedCallback != null) _touchedCallback();
	}

	protected virtual void Start()
	{
		Sys.assert(_uiPanel != null, "UIPanel is null.");
		Sys.assert(_tPlayer != null, "TweenersPlayer is null.");

		// Ties destruction to the end tween list, so calling frameOut eventually removes this
		// mask.
		_tPlayer.onEndTweenerFinished.Add(new EventDelegate(onEnd));

		if (rigidbody != null)
		{
			rigidbody.constraints = RigidbodyConstraints.FreezePosition
								  | RigidbodyConstraints.FreezeRotation;
		}
	}

	protected virtual void onEnd()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// PALE gives 0.01 and ZERO gives 0; DEFAULT starts from the base alpha and applies the
	/// operation layer times, e.g. 0.6 with MUL 0.5 and layer 2 gives 0.15, then clamps to 0..1.
	/// </summary>
	protected float getAlpha(ALPHA_TYPE alphaType, int layer)
	{
		float alpha = (alphaType == ALPHA_TYPE.PALE) ? 0.01f : 0.00f;

		if (alphaType == ALPHA_TYPE.DEFAULT)
		{
			alpha = _baseColor.a;
			for (int i = 0; i < layer; ++i)
			{
				alpha = CALC[_calcType](alpha, _attenuationRate);
			}
		}
		alpha = Mathf.Clamp01(alpha);

		return alpha;
	}
}
