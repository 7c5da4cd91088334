/*
 * A single mask piece. It pairs an image widget, whose anchors can be set from a cut-out region,
 * with a button whose colours follow the mask alpha.
 */
using UnityEngine;

/// <summary>
/// 画面全体マスク.
/// </summary>
public class ScreenMaskPiece : MonoBehaviour
{
	// 画像.
	[SerializeField] private UIWidget _image = null;
	// ボタン.
	[SerializeField] private UIButtonCustom _button = null;
	// アンカーの座標位置.
	[SerializeField] private AbstractScreenMask.ANCHOR_POS _anchorPos = AbstractScreenMask.ANCHOR_POS.CENTER;
	
	//=============================== end of fields.
	
	/// <summary>
    /// アンカー位置.
    /// </summary>
    public AbstractScreenMask.ANCHOR_POS anchorPos
    {
    	get{ return _anchorPos; }
    }
	
	//=============================== end of propaties.
	
	/// <summary>
	/// ピースにマスクを切り抜いたステージを設定。
	/// </summary>
	public void setAnchor( CutOutScreenMask.AnchorData point )
	{
		// The four anchors come from the cut-out data in left, right, bottom, top order.
		_image.setAncher( point.leftAnchor, point.rightAnchor, point.bottomAnchor, point.topAnchor );
	}

	/// <summary>
	/// アルファ設定.
	/// </summary>
	public void setAlpha( float alpha, Color baseColor  )
	{
		// Color is a struct, so setting alpha changes only this local copy and leaves the caller's
		// colour unchanged.
		baseColor.a = alpha;
		_image.alpha = alpha;
		UIButtonUtils.setAllColor( _button, baseColor );
		TweenColor tc = _button.gameObject.GetComponent<TweenColor>();
		// Setting from and to to the same value means any colour tween on the button keeps this
		// colour instead of overriding it.
		if( tc != null ){ tc.from = tc.to = baseColor; }
	}
	
	/// <summary>
	/// 起動.
	/// </summary>
	private void Start()
	{
		////////////////////////////////////////////////////////
		// Assert.
		////////////////////////////////////////////////////////
		Sys.assert( _image != null, "image is null." );
		// Both references are used without null checks in setAnchor and setAlpha.
		Sys.assert( _button != null, "button is null" );
	}
}
