/*
 * Runs the bottom message window. It tweens the window in and out and shows a speaker name, text,
 * face texture and voice for each message. Face textures are loaded ahead by loadImages, cached by
 * file name in _imageHandles and released by unloadImages, which end calls. _isDisp makes frameIn
 * and frameOut no-ops when the window is already in that state, so tweens are not replayed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FirstLoadUIBottomObject : AbstractPrefab, IFirstLoadUIObject {
	[SerializeField]
	private TweenersPlayer _msgPlayer = null;
	[SerializeField]
	private TweenersPlayer _wordsPlayer = null;
	[SerializeField]
	private UITexture _image = null;
	[SerializeField]
	private UILabel _name = null;
	[SerializeField]
	private UILabel _label = null;
	[SerializeField]
	private GameObject _nameGo = null;

	private Dictionary<string, IHandle> _imageHandles = new Dictionary<string, IHandle>();
	private IHandle _voiceHdl = null;
	private bool _isDisp = false;

	/// <summary>
	/// This also waits for the end tween list to finish, which init starts through forceFrameOut.
	/// </summary>
	public override bool isLoaded {
		get { return base.isLoaded && _msgPlayer.isEndTweenerListEnded(); }
	}
	public override void init() {
		base.init();
		this.forceFrameOut();
	}
	public override void end() {
		base.end();
		this.unloadImages();
	}
	public void frameIn() {
		if(_isDisp) {
			return;
		}
		_isDisp = true;
		_msgPlayer.playStartTweenerList();
	}
	public void frameOut() {
		if(!_isDisp) {
			return;
		}
		_isDisp = false;
		_msgPlayer.playEndTweenerList();
	}
	/// <summary>
	/// Plays the end tween regardless of _isDisp, to set a known hidden start state.
	/// </summary>
	public void forceFrameOut() {
		_isDisp = false;
		_msgPlayer.playEndTweenerList();
	}
	public void updateMessage(MessageParam param) {
		_name.text = param.name;
		// The name plate is hidden when the message has no speaker name.
		_nameGo.SetActive(!string.IsNullOrEmpty(param.name));
		_label.text = param.contentString;

		this.changeImage(param.faceSpriteName);

		// Only a message with a voice replaces the current one, stopping the previous voice first.
		// Messages without a voice leave any playing voice alone.
		if(!string.IsNullOrEmpty(param.voice)) {
			this.stopVoice();
			SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
			_voiceHdl = sm.playVoiceByName(param.voice);
		}
	}
	/// <summary>
	/// Empty names and already-requested files are skipped, so each texture loads once. No callback
	/// is given; changeImage reads the texture through the handle later.
	/// </summary>
	public void loadImages(ExRankerFirstLoadWords words) {
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		foreach(ExRankerFirstLoadWords.Message msg in words.msgs) {
			string fileName = msg.image;
			if(string.IsNullOrEmpty(fileName)) {
				continue;
			}
			if(_imageHandles.ContainsKey(fileName)) {
				continue;
			}
			
			IHandle hdl = rm.loadAsync<Texture>(
				PathDef.PACK_TYPE.MASTER_UI,
				"Textures/" + fileName,
				null, 
				ResourceManager.IMPORTANCE.HIGH,
				NetworkRequest.PRIORITY.HIGH,
				false
			);
			_imageHandles.Add(fileName, hdl);
		}
	}
	// Use this for initialization
	void Start () {
		Sys.assert(_msgPlayer != null, "msgPlayer is null.");
		Sys.assert(_wordsPlayer != null, "wordsPlayer is null.");
		Sys.assert(_name != null, "name is null.");
		Sys.assert(_image != null, "image is null.");
		Sys.assert(_nameGo != null, "nameGo is null.");
		Sys.assert(_label != null, "label is null.");
	}
	/// <summary>
	/// An image name with no cached handle clears the texture.
	/// </summary>
	private void changeImage(string imageName) {
		_image.mainTexture = _imageHandles.ContainsKey(imageName) ? 
			SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<Texture>(_imageHandles[imageName]) :
			null;
	}
	private void stopVoice() {
		if(_voiceHdl == null) {
			return;
		}
		SingletonBaseWithGameObject<SoundManager>.getInstance().stop(_voiceHdl);
		_voiceHdl = null;
	}
	public void unloadImages() {
		// The texture is detached before its handles are released.
		_image.mainTexture = null;
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		foreach(var kv in _imageHandles) {
			rm.unload(kv.Value);
		}
		_imageHandles.Clear();
	}
}
