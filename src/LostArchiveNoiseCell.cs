/*
 * Drives one cell of the lost archive grid: an icon texture loaded asynchronously through
 * ResourceManager, a set of noise sprites, a cursor sprite and a tween player for the noise
 * effects. setIcon starts a load and keeps its handle, resetIcon releases that handle, and
 * isEndLoading reports when the icon is ready.
 */
using UnityEngine;

/// Lost図鑑の表示をかぶせるプレハブのクラス.
public class LostArchiveNoiseCell : MonoBehaviour {
	// ----------------------------------------------
	// serialize variables.
	[SerializeField]
	private UIWidget					_parent				= null;

	[SerializeField]
	private UISprite					_spriteCursor		= null;

	[SerializeField]
	private UISprite[]					_spriteNoise		= null;

	[SerializeField]
	private UITexture					_textureIcon		= null;

	[SerializeField]
	private TweenersPlayer				_noiseAlphaTpl		= null;

	// ----------------------------------------------
	// private variables.
	private IHandle						_imageHdl			= null;
	/// <summary>
	/// Name of the most recent icon request; the load callback compares against it to drop results
	/// that arrive after a newer request.
	/// </summary>
	private string						_fileName			= string.Empty;


	// ===============================================
	// public methods.

	/// アイコンの選択.
	public void	setIcon(string fileName = null) {
		_textureIcon.mainTexture		= null;
		// A null name hides the icon and returns without touching _fileName or _imageHdl.
		if(fileName == null) {
			_textureIcon.gameObject.SetActive(false);
			return;
		}

		_fileName						= fileName;
		_textureIcon.gameObject.SetActive(true);
		_imageHdl						= SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>(PathDef.TYPE.PRIVATE, _fileName, (preloaded) => {
			// Unity's overloaded comparison makes this true once the cell has been destroyed
			// before the load finished.
			if(this == null) {
				return;
			}

			var imageTexture				= preloaded;
			if(imageTexture == null) {
				string errText			= "***** Nout found imageTexture \"" + fileName + "\"\n";
				Sys.lf(errText);
				return;
			}
			// Drops a stale load. For example, if setIcon("a") is followed by setIcon("b") before
			// a finishes, the texture named a no longer matches _fileName, which is now b.
			if(imageTexture.name != _fileName) {
				// メモリ確保前にフォルダを変えられたら、権限ががないので取れない.
				return;
			}

			_textureIcon.mainTexture	= imageTexture;
		});
	}

	/// アイコンの非選択.
	public void	resetIcon() {
		if(_imageHdl != null) {
			var resourceMng				= SingletonBaseWithGameObject<ResourceManager>.getInstance();
			// The handle is cleared only after an unload, so when no manager is found it stays set
			// for a later call.
			if(resourceMng != null) {
				resourceMng.unload(_imageHdl);
				_imageHdl				= null;
			}
		}
	}

	/// １個分のノイズの表示設定.
	public void	setNoiseActive(bool active) {
		foreach(var spriteNoise in _spriteNoise) {
			spriteNoise.gameObject.SetActive(active);
		}
	}

	/// 個別パーツの値設定.
	public void	setNoiseAlpha(float value) {
		// Sets the alpha of the whole parent widget, so everything under it fades together.
		_parent.alpha					= value;
	}

	/// 解放演出の最初.
	public void	releaseNoiseFirst() {
		_noiseAlphaTpl.playStartTweenerList();
	}
	/// 解放演出の最後.
	public void	releaseNoiseSecond() {
		_noiseAlphaTpl.playEndTweenerList();
	}

	/// ノイズ演出の再生.
	public void	playNoise() {
		_noiseAlphaTpl.playWaitTweenerList();
	}

	/// カーソルの表示切り.
	public void	setCursorActive(bool active) {
		_spriteCursor.gameObject.SetActive(active);
	}

	/// ローディングが終わったか.
	public bool	isEndLoading() {
		// A hidden icon, after setIcon(null), never gets a texture, so it counts as loaded.
		return !_textureIcon.gameObject.activeSelf || _textureIcon.mainTexture != null;
	}


	// ===============================================
	// MonoBehaviour methods.

	void Start() {
		Sys.assert(_parent != null, "parent is null.");
		Sys.assert(_spriteCursor != null, "sprite Cursol is null.");
		Sys.assert(_spriteNoise != null, "_sprite Noise is null.");
		Sys.assert(_textureIcon != null, "texture Icon is null.");
		Sys.assert(_noiseAlphaTpl != null, "noise Alpha Tpl is null.");
	}
}
