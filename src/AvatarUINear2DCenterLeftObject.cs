/*
 * Shows the current character's name and a vertical column of numbered icons, one per enabled
 * character, that switch AvatarUI's current character. init allocates AvatarUI.charaNoList, starts
 * an asynchronous prefab load and sets the name. The icons are built only in the load callback, so
 * charaNoList entries stay null until it fires. The prev and next buttons delegate to AvatarUI.
 * OnDestroy releases the load handle.
 */
using UnityEngine;

/// <summary>アバター画面(2DUI)中央左の任意のオブジェクトスクリプト.</summary>
/// @attention ↓アバター画面(2DUI)→アバター画面2D中央左オブジェクト.
public class AvatarUINear2DCenterLeftObject : AbstractAvatarUIObject {
	/// <summary>キャラ名ラベル.</summary>
	[SerializeField]
	private UILabel _charaName = null;
	/// <summary>キャラNoアイコンの親.</summary>
	[SerializeField]
	private GameObject _iconParent = null;
	/// <summary>アイコンの間隔.</summary>
	[SerializeField]
	private float _iconOffset;
	/// <summary>キャラ変更グループ(表示切替用).</summary>
	[SerializeField]
	private GameObject _charaChangeGroup = null;
	/// <summary>キャラNoアイコンのX座標.</summary>
	[SerializeField]
	private float _charaNoIconLocalPosX;

	/// <summary>キャラNoアイコンのプレハブ</summary>
	private GameObject _charaNoIconPrefab = null;
	/// <summary>アバター画面.</summary>
	private AvatarUI _ui = null;
	/// <summary>ハンドル</summary>
	private IHandle _handle = null;
	
	//
	// パブリック関数
	//
	/// <summary>初期化.</summary>
	/// <param name="ui">アバター画面.</param>
	public void init(AvatarUI ui) {
		_ui = ui;
		// The array is sized from enebleCharaCount. setupCharaNoIcon fills index i from
		// enableCharacters[i], so that list needs at least as many entries in the same order.
		_ui.charaNoList = new AvatarCharaNoIcon[_ui.enebleCharaCount];

		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// The callback fetches the prefab through _handle and only asserts that its own argument
		// is non-null.
		_handle = resMgr.loadAsync<GameObject>(
			PathDef.PACK_TYPE.COMMON,
			"AvatarCharaNoIcon",
			delegate (GameObject prefab) {
				Sys.assert(prefab != null, "Load failed prefab");
				_charaNoIconPrefab = resMgr.getResource<GameObject>(_handle);
				Sys.assert(_charaNoIconPrefab != null, "failed get component");
				setupCharaNoIcon();
			});

		Sys.assert(_charaName != null, "charaName is null.");
		// キャラ名更新
		setCharaname();
		// 所持キャラが1体のときはキャラ変更ボタンを無効化
		if (_ui.enebleCharaCount <= 1) {
			_charaChangeGroup.SetActive(false);
		}
	}

	/// <summary>パラメータを設定.</summary>
	/// <param name="prefabParam">パラメータデータ.</param>
	public override void setParam(AbstractPrefabParam prefabParam) {
		AvatarUINear2DCenterLeftObjectParam param = prefabParam as AvatarUINear2DCenterLeftObjectParam;

		if (param == null) {
			return;
		}

		transform.localPosition = param.localPosition;
	}

	//
	// イベントハンドラ
	//
	/// <summary>押下処理「キャラ前」.</summary>
	public void onClickCharaPrev() {
		//※アイコンボタンのため、表示ジェスチャーのみ決定音.その他は非決定音.
		UIInteractionUtils.clickIconButtonProc(
			() => {
				// The bool that setCharaPrev returns is the condition clickIconButtonProc
				// receives; no separate action is passed.
				return _ui.setCharaPrev();
			},
			null,
			null,
			SoundDef.SE_COMMON.BUTTON_1,
			SoundDef.SE_COMMON.BUTTON_2,
			SoundDef.SE_COMMON.BUTTON_2
		);
	}

	/// <summary>押下処理「キャラ次」.</summary>
	public void onClickCharaNext() {
		//※アイコンボタンのため、表示ジェスチャーのみ決定音.その他は非決定音.
		UIInteractionUtils.clickIconButtonProc(
			() => {
				return _ui.setCharaNext();
			},
			null,
			null,
			SoundDef.SE_COMMON.BUTTON_1,
			SoundDef.SE_COMMON.BUTTON_2,
			SoundDef.SE_COMMON.BUTTON_2
		);
	}

	/// <summary>キャラ名を更新.</summary>.
	public void setCharaname() {
		// The name is looked up by currentCharaId, so call this after that id changes.
		_charaName.text = _ui.player.getPlayerCharacter(_ui.currentCharaId).name;
	}
	
	//
	// 派生クラスのオーバーライド関数
	//

	/// <summary>Start.</summary>
	protected override void Start() {
		base.Start();
	}

	//
	// プライベート関数
	//
	private void setupCharaNoIcon() {
		Sys.assert(_charaNoIconPrefab != null, "_charaNoIconPrefab is nulls");
		// キャラNo分だけループ
		for (uint i = 0; i < _ui.enebleCharaCount; ++i) {
			GameObject icon = Instantiate(_charaNoIconPrefab) as GameObject;
			Sys.assert(icon != null, "Cant create the game object.");

			// ローカルの設定
			icon.transform.parent = _iconParent.transform;
			// Assigning transform.parent keeps the world scale, so the local scale is reset after
			// reparenting.
			icon.transform.localScale = Vector3.one;
			// キャラNoの文字は1から始める
			var labelNo = i + 1;

			// ボタンの設定
			AvatarCharaNoIcon icb = icon.GetComponent<AvatarCharaNoIcon>();
			// The labels start at 1, so index 0 shows "1" and index 2 shows "3".
			icb.labelNo = labelNo.ToString();
			// ボタン情報を保存
			_ui.charaNoList[i] = icb;

			// ダンジョンに潜っていたら選択不可
			if (_ui.enableCharacters[i].dungeon.isPlaying) {
				// A character in a dungeon gets a disabled icon and no click callback.
				icb.setButtonEnabled(false);
			}
			else {
				// chara is declared inside the loop, so each callback captures its own character
				// rather than a shared loop variable.
				AbstractCharacter chara = _ui.enableCharacters[i];
				icb.setCallback(() => {
					// While a task runs, the click only plays the BUTTON_2 sound and changes
					// nothing.
					if (_ui.isRunTask) {
						SoundManagerExtension.playSE(SingletonBaseWithGameObject<SoundManager>.getInstance(), SoundDef.SE_COMMON.BUTTON_2);
						return;
					}
					UIInteractionUtils.clickIconButtonProc(
						() => {
							// Clicking the character that is already current fails this check, so
							// no update runs.
							return (chara.characterId != _ui.currentCharaId);
						},
						() => {
							// キャラ情報の更新
							_ui.currentCharaId = chara.characterId;
							// The id is set first, then the info is refreshed, then the ACCE
							// button, so each step reads the new character.
							_ui.updateCharaInfo();
							_ui.setAcceButtonInfo();
						},
						null,
						SoundDef.SE_COMMON.BUTTON_1,
						SoundDef.SE_COMMON.BUTTON_2,
						SoundDef.SE_COMMON.BUTTON_2
					);
				});
			}

			// 場所を制御
			UISprite sprite = icon.GetComponent<UISprite>();
			// Icons stack downward at a spacing of sprite height plus _iconOffset. For example,
			// height 40 and offset 10 give y = 0, -50, -100.
			float offsetXY = (sprite.height + _iconOffset) * -(int)i;
			icon.transform.SetLocalPosX(_charaNoIconLocalPosX);
			icon.transform.SetLocalPosY(offsetXY);
		}
	}

	private void OnDestroy() {
		// A null handle means init never started a load or the handle was already released.
		if (_handle == null) {
			return;
		}
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// If the manager instance is null, the handle is left as it is.
		if (resMgr == null) {
			return;
		}
		resMgr.unload(_handle);
		_handle = null;
	}
}
