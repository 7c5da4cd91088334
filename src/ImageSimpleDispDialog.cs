/*
 * Shows a tutorial image inside a frame whose size depends on the chosen display size set, and
 * adds marker icons at matching anchor objects. initDialog first sizes and activates the frame
 * set, then starts an asynchronous texture load and places the markers. The load handle is kept so
 * that onEnd can unload the texture when the dialog ends. The same close path serves the tutorial
 * system through ITutorialDisp.
 */
using UnityEngine;

using System.Collections;

//-----------------------------------------
//　汎用の画像表示用ダイアログ
//-----------------------------------------
public class ImageSimpleDispDialog :
	AbstractSimpleDispDialog<ImageSimpleDispDialogParam>,
	ITutorialDisp
{
	[SerializeField]
	UITexture _image = null;
	[SerializeField]
	UISprite _frame = null;
	/// <summary>
	/// Display size sets set up in the editor, chosen by the param's dispSizeId.
	/// </summary>
	[SerializeField]
	FrameImageSet[] _sets = null;
	/// <summary>
	/// Anchor objects for markers; the number after the last underscore in each name is matched
	/// against the image name.
	/// </summary>
	[SerializeField]
	GameObject[] _nullPoints = null;
	[SerializeField]
	CommonSelectionTargetIcon _iconPrefab = null;

	/// <summary>
	/// Handle of the pending or loaded texture, freed in onEnd; it stays null when no load was
	/// started.
	/// </summary>
	IHandle _imageHdl = null;

	protected override void onEnd()
	{
		base.onEnd();
		unloadImage();
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_image != null, "image is null.");
		Sys.assert(_frame != null, "frame is null.");
		Sys.assert(_iconPrefab != null, "iconPrefab is null.");

		// 動的に変更する必要があるので、edit上でではなく
		// こちらでサイズを設定しているので注意
		setFrameImage();

		string imageName = param.imageName;
		loadImage(imageName);
		setArrowIcon(imageName);
		yield break;
	}

	void loadImage(string imageName)
	{
		// The texture is applied in the callback, so the image can appear after the dialog has
		// begun showing.
		_imageHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>(PathDef.TYPE.DOWNLOADING_TUTORIAL, imageName,
																										(Texture texture) =>
		{
			_image.mainTexture = texture;
		});
	}

	void unloadImage()
	{
		// Covers a dialog that ends before initDialog has started the load.
		if(_imageHdl == null)
		{
			return;
		}

		SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(_imageHdl);
	}

	void setFrameImage()
	{
		if(_sets == null)
		{
			return;
		}

		uint dispSizeId = param.dispSizeId;
		// An index outside the array leaves the frame as set up in the editor.
		if(dispSizeId >= _sets.Length ||
			dispSizeId < 0)
		{
			return;
		}

		FrameImageSet set = _sets[param.dispSizeId];

		// モード切替のために、すべて非アクティブにしておく
		foreach(FrameImageSet tmp in _sets)
		{
			// Every parent is switched off first, so only the chosen set is active afterwards.
			tmp.parent.SetActive(false);
		}

		
		setSize(_image, set.imageSize);
		setSize(_frame, set.frameSize);
		
		// スタート演出があるので、アクティブにしてから
		set.parent.SetActive(true);
		// 適切な親を設定
		_image.transform.SetParentKeepingLocalWithoutLayer(set.parent.transform);
	}

	void setSize(UIWidget widget, Vector2 size)
	{
		// The float sizes are cut to whole numbers, so a width of 320.7 becomes 320.
		widget.width = (int)size.x;
		widget.height = (int)size.y;
	}

	void setArrowIcon(string imageName)
	{
		if(_nullPoints == null)
		{
			return;
		}

		// Uses the text after the last underscore; for "tut_3" that is "3". A name with no
		// underscore is parsed whole.
		string[] splitStr = imageName.Split('_');
		if(splitStr.Length == 0)
		{
			return;
		}

		string lastNumStr = splitStr[splitStr.Length - 1];

		int lastNum = 0;

		if(!int.TryParse(lastNumStr, out lastNum))
		{
			return;
		}

		if(lastNum < 0)
		{
			return;
		}

		// Every anchor with the same number gets its own marker, so two anchors named with _3 give
		// two markers for "tut_3".
		foreach(GameObject point in _nullPoints)
		{
			if(point == null)
			{
				continue;
			}

			string[] strs = point.name.Split('_');
			int num = 0;

			// Anchors whose names end in no number are skipped.
			if(!int.TryParse(strs[strs.Length - 1], out num))
			{
				continue;
			}

			if(lastNum != num)
			{
				continue;
			}

			// The copy is not parented here; init gets the anchor's transform to attach or follow.
			GameObject item = MonoBehaviour.Instantiate(_iconPrefab.gameObject) as GameObject;
			CommonSelectionTargetIcon icon = item.GetComponent<CommonSelectionTargetIcon>();
			icon.init(point.transform);
		}
	}

	//------------------------------------------------
	// ITutorialDisp
	//------------------------------------------------
	void ITutorialDisp.close()
	{
		// Lets the tutorial system close this dialog the same way as the dialog's own close.
		close();
	}

	//-----------------------------------------------
	// edit上 で設定を行う部分が少なくなったので
	// 隠しメニューの方に設定し
	// こちらは値のみの受け渡しとする
	// 画像によってサイズが変わるので
	// サイズ設定を動的に行うようになった。
	// そのため、edit上でも調整がしやすいように、
	// 配列の値としておいて、それも調整できるように
	// しておく。詳しくは代入部分を参照
	//-----------------------------------------------
	[System.Serializable]
	class FrameImageSet
	{
		[SerializeField]
		GameObject _parent = null;
		[SerializeField]
		Vector2 _imageSize = Vector2.zero;
		[SerializeField]
		Vector2 _frameSize = Vector2.zero;

		public Vector2 imageSize
		{
			get { return _imageSize; }
		}

		public GameObject parent
		{
			get { return _parent; }
		}

		public Vector2 frameSize
		{
			get { return _frameSize; }
		}
	}
}
