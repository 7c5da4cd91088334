using UnityEngine;

/// <summary>
/// スキル枠
/// </summary>
public class AvatarSkillWindow : MonoBehaviour {
	//==============================
	// フィールド
	//==============================
	/// <summary>
	/// 演出を再生するプレイヤー
	/// </summary>
	[SerializeField]
	private TweenersPlayer _player;

	/// <summary>
	/// バトルカードのセル
	/// </summary>
	[SerializeField]
	private AvatarSkillCell _battlecardCell;

	/// <summary>
	/// 協力カードのセル
	/// </summary>
	[SerializeField]
	private AvatarSkillCell _coopcardCell;

	/// <summary>
	/// 表示しているかどうか（DisplayではView）
	/// </summary>
	private bool _isView;


	//==============================
	// プロパティ
	//==============================
	/// <summary>
	/// 表示しているかどうかのアクセサ
	/// </summary>
	public bool isView {
		get {
			return _isView;
		}
	}


	//==============================
	// パブリック関数
	//==============================
	/// <summary>
	/// 表示開始データを再生する
	/// </summary>
	public void dispStart() {
		//表示中
		if( _isView ) {
			// Ignored while already shown, so repeated calls do not restart the show animation.
			return;
		}

		//演出待ち
		if( !_player.isStartTweenerListEnded() ) {
			// Ignored until any running show animation ends, so a click in the middle does
			// nothing.
			return;
		}

		_player.playStartTweenerList();
	}

	/// <summary>
	/// 表示終了データを再生する
	/// </summary>
	public void dispEnd() {
		//非表示中
		if( !_isView ) {
			return;
		}

		//演出待ち
		if( !_player.isEndTweenerListEnded() ) {
			return;
		}

		// _isView only turns false when the end animation finishes, so dispStart stays blocked
		// until then.
		_player.playEndTweenerList();
	}

	/// <summary>
	/// スキル枠のデータをセットする
	/// </summary>
	/// <param name="classInfo">クラスデータ</param>
	public void setData( MasterClass classInfo ) {
		Sys.assert( classInfo != null, "Class Info is null.");

		_battlecardCell.setCellData( classInfo.battleCardId );
		_coopcardCell.setCellData( classInfo.coopCardId );
	}


	//==============================
	// Unity組み込み関数
	//==============================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Start() {
		//アサート
		Sys.assert( _player != null, "player is null." );
		Sys.assert( _battlecardCell != null, "battlecard Cell is null." );
		Sys.assert( _coopcardCell != null, "coopcard Cell is null." );

		//表示開始
		_player.onStartTweenerFinished.Add( new EventDelegate( () => {
			// The flag changes on animation finish, not when playback starts, so isView is false
			// during the show animation.
			_isView = true;
		} ) );

		//表示終了
		_player.onEndTweenerFinished.Add( new EventDelegate( () => {
			_isView = false;
		} ) );
	}
}
