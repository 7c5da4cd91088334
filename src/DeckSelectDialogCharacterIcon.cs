/*
 * Shows one character slot in the deck dialog's character row, with avatar, displayed id and a
 * marker for a character out on a sortie. It forwards clicks to the callback given in init, so
 * init must run before setData, which calls the isSelected callback. A character that is not
 * enabled hides the whole slot. A character with a nonzero dungeon id gets a disabled button.
 */
using UnityEngine;

public class DeckSelectDialogCharacterIcon : MonoBehaviour, IOrderChoicesCell {
	[SerializeField]
	private UITexture _characterTexture;
	[SerializeField]
	private UIButtonCustom _button;
	[SerializeField]
	private GameObject _sortieDuring;
	[SerializeField]
	private UILabel _characterId;

	private DeckSelectDialog.CharacterChoices _characterChoices;
	private System.Action<IOrderChoices> _onClick;
	private System.Func<IOrderChoices, bool> _isSelected;

	/// <summary>
	/// Applied only while the button is enabled, so a disabled sortie slot never shows as selected.
	/// </summary>
	public bool selected {
		set {
			if (_button.isEnabled) {
				_button.selected = value;
			}
		}
	}

	public IOrderChoices orderChoices {
		get { return _characterChoices; }
	}

	public void init(System.Action<IOrderChoices> onClick, System.Func<IOrderChoices, bool> isSelected) {
		_onClick = onClick;
		_isSelected = isSelected;
	}

	public void setData(DeckSelectDialog.CharacterChoices characterChoices) {
		_characterChoices = characterChoices;
		// Set once here with the old enabled state and again after _button.isEnabled is
		// recomputed, so the later call reflects the new state.
		selected = _isSelected(_characterChoices);
		PlayerCharacter character = _characterChoices.item;
		bool isEnabled = character.enabled;
		if (!isEnabled) {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		createCharacterIcon(character);
		_characterId.text = character.dispCharaId.ToString();
		// A dungeon id of 0 means the character is not on a sortie.
		bool isSortie = character.dungeon.dungeonId != 0;
		_button.isEnabled = !isSortie;
		selected = _isSelected(_characterChoices);
		_sortieDuring.SetActive(isSortie);
	}

	public void onClick() {
		UIInteractionUtils.clickIconButtonProc(
			() => _onClick != null,
			() => _onClick(_characterChoices)
		);
	}

	void Start() {
		Sys.assert(_characterTexture != null, "characterTexture is null.");
		Sys.assert(_button != null, "button is null.");
		Sys.assert(_sortieDuring != null, "sortieDuring is null.");
	}

	private void createCharacterIcon(PlayerCharacter character) {
		AvatarIconManager iconManager = AvatarIconManager.getInstance();
		// The texture is assigned in a callback, whenever AvatarIconManager supplies it.
		iconManager.create(character, tex => _characterTexture.mainTexture = tex);
	}
}
