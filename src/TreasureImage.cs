/*
 * Shows a treasure either as a MasterCardObject or as a texture loaded from the item or lost image
 * folders. The public set switches on treasureType and calls the matching private overload. The
 * texture overloads unload the previous texture before loading, and the card overload relies on
 * the card object that instantiateCardObj creates.
 */
using UnityEngine;

// treasure画像
public class TreasureImage : AbstractTreasureImage {
	[SerializeField]
	MasterCardObject				_cardObjPrefab		= null;

	MasterCardObject				_masterCardObject	= null;

	//----------------------------------
	// public methods
	//----------------------------------
	public void	set(
					ITreasureContent 	treasure,
					IMAGE_SIZE			imageSize	= IMAGE_SIZE.SMALL
				) {
		// A null treasure passes false for both flags and stops.
		if(treasure == null) {
			setActive(false, false);
			return;
		}

		var type							= treasure.treasureType;
		var isCard							= (type == Treasure.TYPE.CARD);
		// The flags are opposites: (true, false) for every non-card type and (false, true) for
		// CARD.
		setActive(!isCard, isCard);

		switch(type) {
		case Treasure.TYPE.ITEM:			set(treasure as MasterItem, imageSize);									break;
		case Treasure.TYPE.CARD:			set(treasure as MasterCard);											break;
		case Treasure.TYPE.LOST_SERIES:
		// Both lost types share the lost-folder overload.
		case Treasure.TYPE.LOST_ENEMY:		set(treasure as IMasterLost, imageSize);								break;
		case Treasure.TYPE.MONEY:			set(treasure as Money, imageSize);										break;
		case Treasure.TYPE.STONE:			set(treasure as Stone, imageSize);										break;
		default:					Sys.assert(false, "Unknown type.");						break;
		}
	}

	protected override void	instantiateCardObj(Transform parent) {
		Sys.assert(_cardObjPrefab != null, "cardObjPrefab is null.");
		GameObject obj						= Instantiate(_cardObjPrefab.gameObject) as GameObject;
		obj.transform.SetParent(parent, false);

		_masterCardObject					= obj.GetComponent<MasterCardObject>();
		Sys.assert(_masterCardObject != null, "masterCardObject is null.");
	}

	//----------------------------------
	// private methods
	//----------------------------------
	void	set(MasterItem item, IMAGE_SIZE imageSize) {
		// Releases the previous texture before the new load starts.
		unloadTexture();

		loadImageFromItemDir(getImageName(item, imageSize));
	}

	void	set(IMasterLost lost, IMAGE_SIZE imageSize) {
		unloadTexture();

		loadImageFromLostDir(getImageName(lost, imageSize));
	}

	void	set(MasterCard card) {
		// _masterCardObject stays null until instantiateCardObj has run.
		_masterCardObject.updateCardInfo(card);
		setCardOutline(_masterCardObject.getFrameNameBase());
	}

	void	set(Money money, IMAGE_SIZE imageSize) {
		unloadTexture();

		loadImageFromItemDir(getImageName(money, imageSize));
	}

	void	set(Stone stone, IMAGE_SIZE imageSize) {
		unloadTexture();

		loadImageFromItemDir(getImageName(stone, imageSize));
	}

	protected override void	setCardObjEnabled(bool enabled) {
		_masterCardObject.gameObject.SetActive(enabled);
	}

	protected override void	setCardColor(Color color) {
		_masterCardObject.setCardColor(color);
	}
}
