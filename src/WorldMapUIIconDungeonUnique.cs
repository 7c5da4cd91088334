/*
 * Shows a dungeon's unique icon image and caches its textures by name. setIcon chooses between the
 * enabled and the disabled image name. setImage applies a cached texture directly, or otherwise
 * starts an asynchronous load whose result is cached and shown. Start plays the intro tween and
 * registers destruction of the object for when the end tween finishes; destroy unloads the image
 * and then plays that end tween.
 */
using System;
using System.Collections;

public class WorldMapUIIconDungeonUnique : UnityEngine.MonoBehaviour {
	#region Private Field
	[UnityEngine.SerializeField] private UnityEngine.GameObject _topObj;
	[UnityEngine.SerializeField] private UnityEngine.GameObject _bottonObj;
	[UnityEngine.SerializeField] private TweenersPlayer _player;
	[UnityEngine.SerializeField] private UITexture _image;
	private IHandle _imageHdl;
	/// <summary>
	/// Texture cache keyed by texture name; unloadImage removes the entry of the texture it
	/// releases.
	/// </summary>
	private Hashtable _icons = new Hashtable();
	#endregion


	#region Property
	public UnityEngine.GameObject topObj { get { return _topObj; } }
	public UnityEngine.GameObject bottomObj { get { return _bottonObj; } }
	public UnityEngine.Texture texture { get { return _image.mainTexture; } }
	public UITexture image { get { return _image; } }
	#endregion // Property


	#region Public Method
	public void setIcon(MasterDungeon dungeon, bool isEnabled)
	{
		if (dungeon == null) {
			return;
		}

		Action onEnd = null;
        // isEnabled picks prefabName as the image name; otherwise disabledImageName is used.
        var imageName = isEnabled ? dungeon.prefabName : dungeon.disabledImageName;
        setImage (imageName, onEnd);
	}

	public void destroy() 
	{
		unloadImage();
		_player.playEndTweenerList();
	}

	public void forceEnd() {
		unloadImage();
	}
	#endregion // Public Method


	#region Private Method
	private void Awake()
	{
		Sys.assert (_topObj != null, "topInfo is null.");
		Sys.assert (_bottonObj != null, "bottomInfo is null.");
		Sys.assert (_player != null, "player is null.");
		Sys.assert (_image != null, "image is null.");
		// Seeds the cache with the initial texture under its own name, so a request for that name
		// needs no load. This requires the initial mainTexture to be set.
		_icons.Add(_image.mainTexture.name, _image.mainTexture);
	}

	private void Start()
	{
		_player.onEndTweenerFinished.Add(new EventDelegate(() => {
			UnityEngine.Object.Destroy(this.gameObject);
		}));
		_player.playStartTweenerList();
	}

	/// <summary>
	/// It returns early, keeping the handle, if the manager or the loaded texture cannot be
	/// obtained.
	/// </summary>
	private void unloadImage() {
		if (_imageHdl == null) {
			return;
		}
		var resManager = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (resManager == null) {
			return;
		}
		var prevTexture = resManager.getResource<UnityEngine.Texture>(_imageHdl);
		if (prevTexture == null) {
			return;
		}
		var name = prevTexture.name;

		if (_icons.ContainsKey(name)) {
			_icons.Remove(name);
		}
		resManager.unload(_imageHdl);
		_imageHdl = null;
	}

	private void setImage(string imageName, Action onEnd) {
		if (_icons.ContainsKey(imageName)) {
			_image.mainTexture = _icons[imageName] as UnityEngine.Texture;
			if (onEnd != null) {
				onEnd();
			}
		} else {
			loadImage (imageName, onEnd);
		}
	}

	private void loadImage(string imageName, Action onLoaded = null) {
		// Only one load at a time; a finished image is released first, and a request made while a load is in progress is dropped.
		unloadImage();
		if (_imageHdl != null) {
			return;
		}
		_imageHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance()
			.loadAsync<UnityEngine.Texture>(
				PathDef.TYPE.IMAGE_WORLD_MAP_DUNGEON_ICON_UNIQUE,
				"Icons/" + imageName,
				(tex) => {
					// Unity's overloaded equality makes a destroyed component compare equal to
					// null, so results arriving after destruction are dropped.
					if (this == null) {
						return;
					}
					if (tex == null) {
						return;
					}
					// キャンセルした際に、呼び出すのが間に合わなかった時の対策。
					if (tex.name != imageName) {
						return;
					}
					// The name check above guarantees the key equals tex.name, so unloadImage can
					// later find and remove it.
					if (!_icons.Contains(imageName)) {
						_icons.Add(imageName, tex);
					}
					_image.mainTexture = tex;
					if (onLoaded != null) {
						onLoaded();
					}
				}
			);
	}
	#endregion // Private Method
}
