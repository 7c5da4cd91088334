/*
 * Shows a treasure's image, name and description, plus a noise effect for lost contents. set
 * stores the treasure and updates the image. It then sets the visibility of the labels and passes
 * the treasure, by type, to a typed overload that fills the labels. Start checks the serialized
 * references and plays the opening tweens.
 */
using UnityEngine;

public class TreasureWindow : MonoBehaviour
{
	[SerializeField]
	private TweenersPlayer			_tweenersPlayer;
	[SerializeField]
	private UILabel					_name;
	[SerializeField]
	private UILabel					_desc;
	[SerializeField]
	private UIWidget				_noiseParent;
	[SerializeField]
	private TweenersPlayer[]		_noiseTpl;
	[SerializeField]
	private TreasureImage			_treasureImage;
	
	private ITreasureContent		_treasure;
	public ITreasureContent treasure
	{
		get{return _treasure;}
	}
	
	public void set(ITreasureContent treasure)
	{
		_treasure = treasure;
		_treasureImage.set(treasure, AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		
		// Null hides both labels and the noise, after the image has already been updated with
		// null.
		if(treasure == null)
		{
			setActive(false, false);
			return;
		}
		
		Treasure.TYPE type = treasure.treasureType;
		
		// Exactly one of the two flags is true for any non-null treasure. setActive ORs them, so
		// the labels show for every type.
		bool cardEnable = type == Treasure.TYPE.CARD;
		setActive(!cardEnable, cardEnable);
		
		switch(type)
		{
		case Treasure.TYPE.ITEM:
		{
			set(treasure as MasterItem);
			break;
		}
		case Treasure.TYPE.CARD:
		{
			set(treasure as MasterCard);
			break;
		}
		case Treasure.TYPE.LOST_SERIES:
		case Treasure.TYPE.LOST_ENEMY:
		{
			set(treasure as IMasterLost);
			break;
		}
		case Treasure.TYPE.MONEY:
		{
			set(treasure as Money);
			break;
		}
		case Treasure.TYPE.STONE:
		{
			set(treasure as Stone);
			break;
		}
		default:
		{
			// Unknown types leave the labels visible but unchanged.
			Sys.assert(false, "Unknown type: " + type.ToString());
			break;
		}
		}
	}
	
	private void Start()
	{
		Sys.assert(_tweenersPlayer != null,	"tweenersPlayer is null.");
		Sys.assert(_name != null,			"name is null.");
		Sys.assert(_desc != null,			"desc is null.");
		Sys.assert(_noiseParent != null,	"noiseParent is null.");
		Sys.assert(_noiseTpl != null,		"noiseTpl is null.");
		Sys.assert(_treasureImage != null,	"treasureImage is null.");
		
		_tweenersPlayer.playStartTweenerList();
	}
	
	/// <summary>
	/// SetActive is called only when the state differs. The noise is always turned off here, and
	/// only the lost overload turns it back on.
	/// </summary>
	private void setActive(bool textureEnable, bool cardEnable)
	{
		bool labelEnable = textureEnable || cardEnable;
		if(_name.gameObject.activeSelf != labelEnable)
		{
			_name.gameObject.SetActive(labelEnable);
		}
		if(_desc.gameObject.activeSelf != labelEnable)
		{
			_desc.gameObject.SetActive(labelEnable);
		}
		_noiseParent.gameObject.SetActive(false);
	}
	
	private void set(MasterItem masterItem)
	{
		Sys.assert(masterItem != null, "item is null.");
		setLabel(masterItem.name, masterItem.desc);
	}
	
	private void set(MasterCard masterCard)
	{
		Sys.assert(masterCard != null, "masterCard is null.");
		setLabel(masterCard.name, masterCard.getPreDesc());
	}
	
	private void set(IMasterLost masterLost)
	{
		Sys.assert(masterLost != null, "lost is null.");
		// The noise is shown and its waiting tweens start only for lost contents.
		_noiseParent.gameObject.SetActive(true);
		foreach(TweenersPlayer noisePlayer in _noiseTpl)
		{
			noisePlayer.playWaitTweenerList();
		}
		// Name is read through ITreasureContent via the cast.
		setLabel(((ITreasureContent)masterLost).name, masterLost.desc);
	}
	
	private void set(Money money)
	{
		Sys.assert(money != null, "money is null.");
		MasterLocaleDriver masterLocale = DataManager.getInstance().masterLocale;
		// Money labels come from fixed locale entries, not from the money object.
		setLabel(masterLocale.get(LocaleDef.COMMON.INFO_COMMON_55).msg, masterLocale.get(LocaleDef.COMMON.INFO_COMMON_56).msg);
	}
	
	private void set(Stone stone)
	{
		Sys.assert(stone != null, "stone is null.");
		MasterLocaleDriver masterLocale = DataManager.getInstance().masterLocale;
		// Stone labels likewise come from fixed locale entries.
		setLabel(masterLocale.get(LocaleDef.COMMON.INFO_COMMON_4).msg, masterLocale.get(LocaleDef.COMMON.INFO_COMMON_5).msg);
	}
	
	private void setLabel(string name, string desc)
	{
		_name.text	= name;
		_desc.text	= desc;
	}
}
