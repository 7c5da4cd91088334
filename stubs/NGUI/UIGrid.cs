// Replaces NGUI's UIGrid: lays its children out in cells, row by row (or column by column),
// maxPerLine to a line (0: one line).
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	/// <summary>
	/// Set to lay the children out again on the next frame.
	/// </summary>
	public bool repositionNow = false;

	public OnReposition onReposition;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>
	/// Puts each child (inactive ones skipped when hideInactive) in the next cell, in child order:
	/// cells go right (horizontal) or down (vertical) from the grid's origin.
	/// </summary>
	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform child in transform)
		{
			if (hideInactive && !child.gameObject.activeSelf) continue;
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition();
	}
}
