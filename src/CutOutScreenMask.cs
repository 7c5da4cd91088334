/*
 * Cuts a hole in a screen mask around a target BoxCollider by moving the anchors of its edge
 * pieces. Each frame, Update turns the collider into a screen-space rect and applies it only after
 * a change has stayed the same for one further frame, so anchors are not recomputed while the
 * target moves. Each non-CENTER piece gets anchors from a per-side formula, while
 * setCutOutRangeFull pushes pieces out by a full screen size.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutOutScreenMask : AbstractScreenMask
{
	public struct AnchorData
	{
		public int leftAnchor;
		public int rightAnchor;
		public int bottomAnchor;
		public int topAnchor;
	}

	private delegate AnchorData CalcAnchor(Rect basedata);

	/// <summary>
	/// Per-side formulas treating the rect's x and y as its center: a side piece's inner edge sits
	/// half the rect's width or height from that center, offset by 568 horizontally or half the
	/// manual height vertically. E.g. LEFT with x=0 and width=100 gives rightAnchor
	/// floor(568+0-50)=518.
	/// </summary>
	private static readonly Dictionary<ANCHOR_POS, CalcAnchor> CUTOUT_CALC =
		new Dictionary<ANCHOR_POS, CalcAnchor>
	{
		{ ANCHOR_POS.LEFT,   (Rect data) => {
			float h = data.height * 0.5f;
			float wHeight = (FixedUIRootScale.calcManualHeight() * 0.5f);
			AnchorData anchorData;
			anchorData.leftAnchor   = 0;
			anchorData.rightAnchor  = calcCutOutAnchor(data.x, 568.0f, -(data.width * 0.5f));
			anchorData.bottomAnchor = calcCutOutAnchor(data.y, wHeight, -h);
			anchorData.topAnchor    = calcCutOutAnchor(data.y, -wHeight, h);
			return anchorData;
		}},
		{ ANCHOR_POS.RIGHT,  (Rect data) => {
			float h = data.height * 0.5f;
			float wHeight = (FixedUIRootScale.calcManualHeight() * 0.5f);
			AnchorData anchorData;
			anchorData.leftAnchor   = calcCutOutAnchor(data.x, -568.0f, data.width * 0.5f);
			anchorData.rightAnchor  = 0;
			anchorData.bottomAnchor = calcCutOutAnchor(data.y, wHeight, -h);
			anchorData.topAnchor    = calcCutOutAnchor(data.y, -wHeight, h);
			return anchorData;
		}},
		{ ANCHOR_POS.BOTTOM, (Rect data) => {
			float wHeight = (FixedUIRootScale.calcManualHeight() * 0.5f);
			AnchorData anchorData;
			anchorData.leftAnchor   = 0;
			anchorData.rightAnchor  = 0;
			anchorData.bottomAnchor = 0;
			anchorData.topAnchor    = calcCutOutAnchor(data.y, wHeight, -(data.height * 0.5f));
			return anchorData;
		}},
		{ ANCHOR_POS.TOP,    (Rect data) => {
			float wHeight = (FixedUIRootScale.calcManualHeight() * 0.5f);
			AnchorData anchorData;
			anchorData.leftAnchor   = 0;
			anchorData.rightAnchor  = 0;
			anchorData.bottomAnchor = calcCutOutAnchor(data.y, -wHeight, data.height * 0.5f);
			anchorData.topAnchor    = 0;
			return anchorData;
		}},
	};

	/// <summary>
	/// Shifts each side piece by one screen width or height, with unset fields left at 0; the
	/// screen size is read once, when the class initializes.
	/// </summary>
	private static readonly Dictionary<ANCHOR_POS, AnchorData> CUTOUT_FULL =
		new Dictionary<ANCHOR_POS, AnchorData>
	{
		{ ANCHOR_POS.LEFT,   new AnchorData { rightAnchor  = Screen.width, } },
		{ ANCHOR_POS.RIGHT,  new AnchorData { leftAnchor   = -Screen.width, } },
		{ ANCHOR_POS.BOTTOM, new AnchorData { topAnchor    = Screen.height, } },
		{ ANCHOR_POS.TOP,    new AnchorData { bottomAnchor = -Screen.height, } },
	};

	[SerializeField] private ScreenMaskPiece[] _pieceList;
	private BoxCollider _targetCollider;

	/// <summary>
	/// Set when a rect change is seen, cleared once the rect stays unchanged for a frame.
	/// </summary>
	private bool _isRectMonitoring = false;
	private Rect _saveTargetRect = new Rect();

	public BoxCollider targetCollider { set { _targetCollider = value; } }

	public void setCutOutRangeFull()
	{
		foreach (ScreenMaskPiece piece in _pieceList)
		{
			if (piece.anchorPos == ANCHOR_POS.CENTER)
			{
				continue;
			}
			AnchorData anchorData = CUTOUT_FULL[piece.anchorPos];
			piece.setAnchor(anchorData);
		}
	}

	public override void setAlpha(ALPHA_TYPE alphaType, int layer)
	{
		base.setAlpha(alphaType, layer);

		float alpha = getAlpha(alphaType, layer);

		foreach (ScreenMaskPiece piece in _pieceList)
		{
			piece.setAlpha(alpha, _baseColor);
		}
	}

	protected override void Start()
	{
		Sys.assert(!(_pieceList == null), "piece List is null.");

		base.Start();
	}

	private void Update()
	{
		updateCutOutRange();
	}

	private void setCutOutRange(Rect range)
	{
		foreach (ScreenMaskPiece piece in _pieceList)
		{
			// CENTER has no entry in either table, so looking it up would throw.
			if (piece.anchorPos == ANCHOR_POS.CENTER)
			{
				continue;
			}
			AnchorData anchorData = CUTOUT_CALC[piece.anchorPos](range);
			piece.setAnchor(anchorData);
		}
	}

	/// <summary>
	/// Returns an empty rect for a null collider; otherwise the center comes from the transform's
	/// screen point and the size is the collider size times local scale only.
	/// </summary>
	public static Rect createScreenRect(BoxCollider targetCollider)
	{
		Rect range = new Rect();

		if (targetCollider == null)
		{
			return range;
		}

		Transform targetTransform = targetCollider.transform;

		Vector3 copyPos = FixedUIRootScale.calcScreenPointFromWorldPoint(targetTransform.position);
		Vector3 targetScale = targetTransform.localScale;

		range = new Rect(copyPos.x,
							   copyPos.y,
							   targetCollider.size.x * targetScale.x,
							   targetCollider.size.y * targetScale.y);

		return range;
	}

	/// <summary>
	/// Sums the three offsets and floors the result, e.g. 568 + 10.5 - 50 = 528.5 becomes 528.
	/// </summary>
	private static int calcCutOutAnchor(float cutOutPos, float offsetFromAnchor, float offsetFromCutoutPos)
	{
		float value = 0.0f;
		value = offsetFromAnchor + cutOutPos + offsetFromCutoutPos;
		return Mathf.FloorToInt(value);
	}

	private void updateCutOutRange()
	{
		if (_targetCollider == null)
		{
			return;
		}

		Rect range = createScreenRect(_targetCollider);

		// A first change only records the rect; nothing is applied until a later frame confirms
		// it.
		if (_isRectMonitoring == false)
		{
			if (_saveTargetRect.Equals(range) == false)
			{
				_isRectMonitoring = true;
				_saveTargetRect = range;
			}
			return;
		}

		// A rect unchanged across two frames is applied and monitoring stops; otherwise the latest
		// rect is kept and checking continues.
		if (_saveTargetRect.Equals(range))
		{
			setCutOutRange(range);
			_isRectMonitoring = false;
		}

		_saveTargetRect = range;
	}
}
