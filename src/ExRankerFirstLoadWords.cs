/*
 * Holds a Unity asset's list of messages edited in the inspector, each a name, multiline text,
 * image and voice string, all exposed read-only.
 */
using UnityEngine;

/// <summary>
/// 初回読み込み時に表示される言葉
/// </summary>
public class ExRankerFirstLoadWords : ScriptableObject {
	[SerializeField]
	private Message[] _msgs;
	/// <summary>
	/// Returns the serialized array itself, not a copy, so a caller that writes into an element
	/// changes what every other reader of the asset sees.
	/// </summary>
	public Message[] msgs {
		get {
			return _msgs;
		}
	}

	// --------------------------------------------------------
	// implementation.

	[System.Serializable]
	public class Message {
		[SerializeField]
		private string _name = string.Empty;
		[SerializeField]
		[Multiline]
		private string _msg = string.Empty;
		[SerializeField]
		private string _image = string.Empty;
		[SerializeField]
		private string _voice = string.Empty;

		public string name {
			get {
				return _name;
			}
		}
		public string msg {
			get {
				return _msg;
			}
		}
		public string image {
			get {
				return _image;
			}
		}
		public string voice {
			get {
				return _voice;
			}
		}
	}
}
