/*
 * A parts choice cell that shows its data either as an atlas sprite or as a texture loaded
 * asynchronously, with a loading icon shown until the texture arrives, and shows a check mark
 * while selected. updateView switches on the image type and then shows a name label only for
 * personality data.
 */
using UnityEngine;


public class CharaMakePartsChoicesCell : OrderChoicesCell
{
	[SerializeField]
	private GameObject	_checkMark		= null;

	/** テクスチャ用のオブジェクト. */
	[SerializeField]
	private UITexture	_iconTexture	= null;


	/** ローディング用のアイコン. */
	[SerializeField]
	private CommonLoading	_loadingIcon		= null;


	/**
	 @brief  選択状態.
	 */
	public override bool selected
	{
		set {
			base.selected = value;
			// The check mark follows the selection state after the base cell records it.
			_checkMark.SetActive( value );
		}
	}


	/**
	 @brief  開始.
	 */
	protected override void Start()
	{
		base.Start();

		Sys.assert( _checkMark != null, "checkMark is null." );
		Sys.assert( _iconTexture != null, "iconTexture is null." );
	}


#region private

	protected override void updateView()
	{
		base.updateView();

		CharaMakeUICenterObject.ICharaImageCell imgCell = base.data as CharaMakeUICenterObject.ICharaImageCell;
		Sys.assert( imgCell != null, "ICharaImageCell is null." );

		switch( imgCell.imageType )
		{
		case CharaMakeUICenterObject.IMAGE_TYPE.SPRITE :
			_sprite.gameObject.SetActive( true );
			_sprite.spriteName = imgCell.imageName;
			_iconTexture.gameObject.SetActive( false );
			// The loading icon is optional for sprite images, but the texture case uses it without
			// a check, so texture cells need one assigned.
			if( _loadingIcon != null ) {
				_loadingIcon.gameObject.SetActive( false );
			}
			break;


		case CharaMakeUICenterObject.IMAGE_TYPE.TEXTURE :
			// Clearing the texture first keeps the previous image from showing while the new one
			// loads, and makes the next disp call receive true.
			_iconTexture.mainTexture = null;
			_loadingIcon.gameObject.SetActive( true );
			_loadingIcon.disp( _iconTexture.mainTexture == null );
			_sprite.gameObject.SetActive( false );

			// The requested name is captured so that the callback can drop a result that arrives
			// after the cell has been reused for a different image.
			string imageName = imgCell.imageName;
			SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>(
				imgCell.pathType,
				imageName,
				(Texture tex) =>
				{
					// The cell may be destroyed or emptied before loading finishes, and Unity's
					// overloaded == makes this == null true for a destroyed object.
					if( this == null ) { return; }
					if( data == null ) { return; }

					CharaMakeUICenterObject.ICharaImageCell currentCell = base.data as CharaMakeUICenterObject.ICharaImageCell;
					if( currentCell.imageName != imageName ) {
						return;
					}

					_iconTexture.gameObject.SetActive( true );
					_iconTexture.mainTexture = tex;
					_loadingIcon.dispEnd();
				},
				ResourceManager.IMPORTANCE.HIGH
			);
			break;
		}

		// Only personality orders show the label; any other data leaves it empty and hidden.
		IItemChoicesOrder<MasterPersonality> itemOrder = this.data as IItemChoicesOrder<MasterPersonality>;
		if( itemOrder != null ) {
			_label.text = itemOrder.item.name;
			_label.gameObject.SetActive( true );
		} else {
			_label.text = string.Empty;
			_label.gameObject.SetActive( false );
		}
	}
#endregion // private
}
