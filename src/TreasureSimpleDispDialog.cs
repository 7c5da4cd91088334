/*
 * Simple display dialog that shows a treasure's image and name. It can be closed through
 * ITutorialDisp, which is how TutorialMessageWindow dismisses it.
 */
using System.Collections;
using UnityEngine;

public class TreasureSimpleDispDialog : AbstractSimpleDispDialog<TreasureSimpleDispDialogParam>, ITutorialDisp
{
	[SerializeField]
	private UILabel					_name;
	[SerializeField]
	private UIWidget				_noiseParent;
	[SerializeField]
	private TweenersPlayer[]		_noiseTpl;
	[SerializeField]
	private TreasureImage			_treasureImage;
	
	
	protected override IEnumerator initDialog()
	{
		Sys.assert(_name != null,			"name is null.");
		Sys.assert(_noiseParent != null,	"noiseParent is null.");
		Sys.assert(_noiseTpl != null,		"noiseTpl is null.");
		Sys.assert(_treasureImage != null,	"treasureImage is null.");
		
		updateTreasureImage();
		yield break;
	}
	
	private void updateTreasureImage()
	{
		if(param == null)
		{
			return;
		}
		
		set(param.treasure);
	}
	
	private void set(ITreasureContent treasure)
	{
		_treasureImage.set(treasure, AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		// A null treasure clears the name label; the image is still set with null first.
		_name.text = (treasure != null) ? treasure.name : string.Empty;
	}
	
    void ITutorialDisp.close()
    {
        close();
    }
}
