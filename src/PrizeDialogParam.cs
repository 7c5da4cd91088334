/// <summary>
/// 宝物獲得ダイアログ構築時のパラメーター
/// </summary>
public class PrizeDialogParam : AbstractDialogParam {
	#region member variable
	/// <summary>
	/// Character whose temporary treasures initDialog counts for the labels.
	/// </summary>
	private PlayerCharacter _character = null;
	#endregion	// member variable

	public	PrizeDialogParam(PlayerCharacter character) {
		_character = character;
	}

	#region property
	/// <summary>
	/// 対象キャラクター
	/// </summary>
	public PlayerCharacter	character {
		get {
			return	_character;
		}
	}
	#endregion	// property
}
