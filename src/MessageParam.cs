/**
 * MessageWindowに渡すパラメーター
 * MessageWindowはこの一個分の処理を行っている
 */
public class MessageParam : IMessageParam {
	public string name {
		get {return _name;}
		set {_name = value;}
	}

	public string contentString {
		get {return _contentString;}
		set {_contentString = value;}
	}

	public string faceSpriteName {
		get {return _faceSpriteName;}
		set {_faceSpriteName = value;}
	}

	public string voice {
		get {return _voice;}
		set {_voice = value;}
	}

	public float volumeRateBGM {
		get {return _volumeRateBGM;}
		set {_volumeRateBGM = value;}
	}

	public bool animFaceImage {
		get {return _animFaceImage;}
		set {_animFaceImage = value;}
	}

	/// <summary>
	/// All string fields start as string.Empty, not null, so a fresh instance can be read without
	/// null checks. The BGM rate starts at 1.0 and face animation starts off, and each property is
	/// a plain read-write wrapper over its field.
	/// </summary>
	string			_name				= string.Empty;
	string			_contentString		= string.Empty;
	string			_faceSpriteName		= string.Empty;
	string			_voice				= string.Empty;
	float			_volumeRateBGM		= 1.0f;
	bool			_animFaceImage		= false;
}
