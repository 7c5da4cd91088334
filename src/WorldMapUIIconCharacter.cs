/*
 * One character entry in a world-map list. init fills the labels from the local player's character
 * with the given id and asks AvatarIconManager for its texture. When the texture arrives it is
 * shown, and if this is the player's current character, the click callback fires at once, so that
 * entry starts out chosen. Later clicks report the id together with whatever texture is shown.
 */
using System;


public class WorldMapUIIconCharacter : UnityEngine.MonoBehaviour
{
	#region public Property
	[UnityEngine.SerializeField] private UILabel _labelCharacterId;
	[UnityEngine.SerializeField] private UISprite _frame;
	[UnityEngine.SerializeField] private UIButtonCustom _button;
	[UnityEngine.SerializeField] private UITexture _charaIcon;
	[UnityEngine.SerializeField] private UILabel _name;
	[UnityEngine.SerializeField] private UILabel _level;
	[UnityEngine.SerializeField] private UILabel _curHp;
	[UnityEngine.SerializeField] private UILabel _maxHp;
	[UnityEngine.SerializeField] private UILabel _curLuck;
	[UnityEngine.SerializeField] private UILabel _maxLuck;
	[UnityEngine.SerializeField] private UILabel _deckName;
	/// <summary>
	/// Zero-based index; it is also used as the uint key for getPlayerCharacter.
	/// </summary>
	[UnityEngine.SerializeField] private int _characterId = 0;
	private Action<int,UnityEngine.Texture> _onClickCharacterIcon;

	/// <summary>
	/// Write-only; it forwards to the button's selected state.
	/// </summary>
	public bool selected
	{
		set { _button.selected = value; }
	}
	#endregion // public Property


	#region public Method
	public void init(
		UnityEngine.GameObject parent,
		int characterId,
		Action<int,UnityEngine.Texture> onClickCharacterIcon)
	{
		this.transform.parent = parent.transform;
		this.transform.localScale = UnityEngine.Vector3.one;
		_characterId = characterId;
		
		// The number shown is one-based: id 0 displays "1".
		_labelCharacterId.text = "" + (characterId+1);

		var chara = SingletonBase<DataManager>.getInstance().player.getMine().getPlayerCharacter
			( (uint)characterId );
		_name.text	 = chara.name;
		_level.text  = chara.level.ToString();
		_curHp.text  = chara.hp.ToString();
		_maxHp.text  = chara.hpMax.ToString();
		_curLuck.text = chara.luck.ToString();
		_maxLuck.text = chara.luckMax.ToString();
		_deckName.text = chara.curDeck.name;
		_onClickCharacterIcon = onClickCharacterIcon;
		// Every entry starts unselected; any highlighting is left to the click callback.
		this.selected = false;

		var avatarIconManager = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
		// The texture can arrive after init returns. The current-character test runs at that
		// point, against the current character at that time.
		avatarIconManager.create( chara, (UnityEngine.Texture tex) =>
		{
			this.setTexture( tex );
			if (characterId == SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().characterId) {
				this.onClickIcon();
			}
		});
	}

	public void onClickIcon() {
		// Needs init to have stored the callback. Before the avatar texture arrives, the texture
		// passed on is whatever the UITexture already holds.
		_onClickCharacterIcon.Invoke(_characterId, _charaIcon.mainTexture);
	}

	#endregion // public Method


	#region Private Method
	private void Start()
	{
		Sys.assert( _labelCharacterId != null, "labelCharacterId is null.");
		Sys.assert( _frame != null, "frame is null.");
		Sys.assert( _button != null, "button is null.");
		Sys.assert( _charaIcon != null, "charaIcon is null.");
		Sys.assert( _name != null, "name is null.");
		Sys.assert( _level != null, "level is null.");
		Sys.assert( _curHp != null, "curHp is null.");
		Sys.assert( _maxHp != null, "maxHp is null.");
		Sys.assert( _curLuck != null, "curLuck is null.");
		Sys.assert( _maxLuck != null, "maxLuck is null.");
		Sys.assert( _deckName != null, "deckName is null.");
	}

	/// <summary>
	/// Also called by the avatar-load callback in init.
	/// </summary>
	public void setTexture(UnityEngine.Texture texture) {
		_charaIcon.mainTexture = texture;
	}
	#endregion // Private Method
}
