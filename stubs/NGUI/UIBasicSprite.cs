// Replaces NGUI's UIBasicSprite: the common base of sprites and textures, with the fill amount
// that gauges set.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;

	/// <summary>
	/// The filled part of the sprite, from 0 to 1.
	/// </summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
