/*
 * Single-button dialog that announces an obtained treasure: initDialog shows the treasure's image
 * and plays a sound effect chosen by the treasure's type. set picks the sound key, using the
 * rarity table for cards, and for lost contents also shows the noise overlay and starts its
 * tweens. updateTreasureImage runs before playSE because it is what sets _soundKey.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureGetDialog : CommonDialogSingleButton
{
	[SerializeField]
	private UIWidget			_noiseParent;
	[SerializeField]
	private TweenersPlayer[]	_noiseTpl;
	[SerializeField]
	private TreasureImage		_treasureImage;
	
	/// <summary>
	/// Default sound, which stays in use when there is no treasure or a card's rarity is not in the
	/// table.
	/// </summary>
	private SoundDef.SE_COMMON	_soundKey	= SoundDef.SE_COMMON.SE_COMMON_27;
	
	/// <summary>
	/// Maps card rarity to a sound effect; rarities missing from the table leave the current key
	/// unchanged.
	/// </summary>
	private static readonly Hashtable RARITY_SOUNDS = new Hashtable
	{
		{CardRarity.TYPE.NORMAL,	SoundDef.SE_COMMON.SE_COMMON_27},
		{CardRarity.TYPE.RARE,		SoundDef.SE_COMMON.SE_COMMON_27},
		{CardRarity.TYPE.SRARE,		SoundDef.SE_COMMON.SE_COMMON_28},
		{CardRarity.TYPE.SSRARE,	SoundDef.SE_COMMON.SE_COMMON_28},
		{CardRarity.TYPE.URARE,		SoundDef.SE_COMMON.SE_COMMON_29},
	};
	
	protected override IEnumerator initDialog()
	{
		// Starts the base coroutine separately; this one continues without waiting for it to
		// finish.
		StartCoroutine(base.initDialog());
		
		Sys.assert(_noiseParent != null,	"noiseParent is null.");
		Sys.assert(_noiseTpl != null,		"noiseTpl is null.");
		Sys.assert(_treasureImage != null,	"treasureImage is null.");
		
		updateTreasureImage();
		SoundManagerExtension.playSE(SoundManager.getInstance(), _soundKey);
		yield break;
	}
	
	private void updateTreasureImage()
	{
		// The explicit cast throws if param is of another type; a null param passes through as
		// null.
		ITreasureGetDialogParam param = (ITreasureGetDialogParam)this.param;
		if(param == null)
		{
			return;
		}
		
		if(param.treasure == null)
		{
			return;
		}
		
		set(param.treasure.item);
	}
	
	private void set(ITreasureContent treasure)
	{
		// The image is set before the null check, so a null treasure still updates the image.
		_treasureImage.set(treasure, AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		if(treasure == null)
		{
			return;
		}
		
		switch(treasure.treasureType)
		{
		case Treasure.TYPE.ITEM:
		case Treasure.TYPE.MONEY:
		{
			_soundKey = SoundDef.SE_COMMON.SE_COMMON_27;
			break;
		}
		case Treasure.TYPE.CARD:
		{
			MasterCard masterCard = treasure as MasterCard;
			// Content that is not a MasterCard, or a rarity absent from the table, keeps the
			// previous key.
			if(masterCard != null && RARITY_SOUNDS.ContainsKey(masterCard.rarity.type))
			{
				_soundKey = (SoundDef.SE_COMMON)RARITY_SOUNDS[masterCard.rarity.type];
			}
			break;
		}
		case Treasure.TYPE.LOST_SERIES:
		case Treasure.TYPE.LOST_ENEMY:
		{
			// Lost contents show the noise overlay and start its waiting tweens.
			_noiseParent.gameObject.SetActive(true);
			foreach(TweenersPlayer noisePlayer in _noiseTpl)
			{
				noisePlayer.playWaitTweenerList();
			}
			
			_soundKey = SoundDef.SE_COMMON.SE_COMMON_29;
			break;
		}
		case Treasure.TYPE.STONE:
		{
			_soundKey = SoundDef.SE_COMMON.SE_COMMON_29;
			break;
		}
		default:
		{
			Sys.assert(false, "Treasure get dialog unknown treasure type " + treasure.treasureType);
			break;
		}
		}
	}
}
