/*
 * Draws a name label that follows a character avatar on the ranking board, plus a check mark for
 * the received ranking and a loading indicator. The icon destroys itself once the followed object
 * is gone.
 */
using UnityEngine;

public class RankingBoardUIIcon : AbstractIcon
{
// フィールド -------------------------------------------------------

	[SerializeField]
	private UILabel _name = null;							// 名前
	[SerializeField]
	private	GameObject _check = null;						// チェックマーク
	[SerializeField]
	private CommonLoading _loadingIcon = null;				// ローディングアイコン

	/// <summary>
	/// When this is null, init shows a localized fallback text instead of a character name.
	/// </summary>
	private AbstractCharacter	_character = null;			// キャラクター

// プロパティ -------------------------------------------------------

	override protected float targetDistance { get { return 1100; } }
	override protected int cameraDistanceMin { get { return 550; } }
	override protected int cameraDistanceMax { get { return 1650; } }

// メソッド -------------------------------------------------------

	// 初期化
	public void init(AbstractCharacter character, GameObject followObj, bool isReceived)
	{
		// フォロー情報と本体を設定
		this.init(followObj.transform);

		// キャラクターの情報を設定
		_character = character;

		// キャラクターの名前を設定
		_name.text = _character != null ?
			_character.name :
			DataManager.getInstance().masterLocale.get(LocaleDef.RANKING_BOARD.M0389).msg;

		// 獲得済みならアイコンを表示
		_check.SetActive(isReceived);
	}

	public void	loadingDispCtrl(bool isDisp)
	{
		// Shows or hides the loading indicator; nothing else about the icon changes.
		_loadingIcon.disp(isDisp);
	}

	override protected void Start(){
		base.Start();

		Sys.assert(_name != null, "name is null.");
		Sys.assert(_check != null, "check is null.");
		Sys.assert(_loadingIcon != null, "loadingIcon is null.");
	}

	override protected void Update(){
		// A destroyed followed object compares equal to null in Unity. The icon then removes its
		// own GameObject and returns before the base update runs without a target.
		if (followObj == null) {
			Destroy(this.gameObject);
			return;
		}

		base.Update();
	}
}
