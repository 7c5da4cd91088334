using UnityEngine;

/// <summary>
/// Puts the sprite set in the inspector on the linked UISprite when change is called; a cell holds
/// one changer for each look it can take.
/// </summary>
public class SpriteChanger : MonoBehaviour {
	[SerializeField]
	private UISprite _target = null;
	[SerializeField]
	private string _spriteName = string.Empty;

	public void change() {
		_target.spriteName = _spriteName;
	}
}
