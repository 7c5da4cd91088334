/*
 * A full-screen mask made of a single ScreenMaskPiece. The base class computes the alpha for a
 * given type and layer, and this class passes that alpha, together with _baseColor, on to the
 * piece.
 */
using UnityEngine;

/// <summary>
/// 画面全体マスク.
/// </summary>
public class ScreenMask : AbstractScreenMask
{
	// ピース.
	[SerializeField]
	private ScreenMaskPiece _piece = null;
	
	//=============================== end of fields.

	/// <summary>
	/// アルファ設定.
	/// </summary>
	public override void setAlpha( ALPHA_TYPE alphaType, int layer )
	{
		// The base is updated first, so getAlpha reads the values for this type and layer.
		base.setAlpha( alphaType, layer );
		float alpha = this.getAlpha( alphaType, layer );
		_piece.setAlpha( alpha, _baseColor );
	}
	
	/// <summary>
	/// 起動.
	/// </summary>
	protected override void Start()
	{
		////////////////////////////////////////////////////////
		// Assert.
		////////////////////////////////////////////////////////
		Sys.assert( _piece != null, "piece is null." );
		
		//////////////////////////////////////////////////////////
		base.Start();
	}
}
