using UnityEngine;

/// <summary>
/// スキルのセル
/// </summary>
public class AvatarSkillCell : MonoBehaviour {
	//==============================
	// フィールド
	//==============================
	/// <summary>
	/// スキルアイコン
	/// </summary>
	[SerializeField]
	private UISprite _icon;

	/// <summary>
	/// スキル名
	/// </summary>
	[SerializeField]
	private UILabel _name;

	/// <summary>
	/// スキル説明
	/// </summary>
	[SerializeField]
	private UILabel _desc;


	//==============================
	// パブリック関数
	//==============================
	/// <summary>
	/// カードデータをセットする
	/// </summary>
	/// <param name="cardId">カードID</param>
	public void setCellData( uint cardId ) {
		// An unknown ID only triggers the assert; the next lines would then fail on the null card.
		MasterCard masterCard = DataManager.getInstance().masterCard.get( cardId );
		Sys.assert( masterCard != null, "Mastercard couldn't find.");

		setName( masterCard.name );
		// The icon sprite is never set here; only the name and description change.
		setDesc( masterCard.getPreDesc() );
	}


	//==============================
	// Unity組み込み関数
	//==============================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Start() {
		Sys.assert( _icon != null, "icon is null." );
		Sys.assert( _name != null, "name is null" );
		Sys.assert( _desc != null, "desc is null" );
	}


	//==============================
	// プライベート関数
	//==============================
	/// <summary>
	/// スキル名を設定する
	/// </summary>
	/// <param name="name">スキル名</param>
	private void setName( string name ) {
		_name.text = name;
	}

	/// <summary>
	/// スキルの説明を設定する
	/// </summary>
	/// <param name="desc">スキルの説明</param>
	private void setDesc( string desc ) {
		_desc.text = desc;
	}
}
