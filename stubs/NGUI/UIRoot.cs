// Replaces NGUI's UIRoot: the top of a UI tree. It scales itself so that activeHeight UI pixels
// span the screen's height (two world units, as a camera of orthographic size 1 shows).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		FixedSize,
	}

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>
	/// The UI height in pixels: manualHeight when fixed, else the screen's height kept within the
	/// minimum and maximum.
	/// </summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize) return manualHeight;
			return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
		}
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	protected virtual void Start()
	{
		updateScale();
	}

	protected virtual void Update()
	{
		updateScale();
	}

	void updateScale()
	{
		int h = activeHeight;
		if (h <= 0) return;
		float s = 2f / h;
		Vector3 ls = transform.localScale;
		if (ls.x != s || ls.y != s || ls.z != s) transform.localScale = new Vector3(s, s, s);
	}
}
