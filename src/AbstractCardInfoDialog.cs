/*
 * Base for dialogs that show one card's details: a rarity or grade area, a description label, and
 * rows of parameter displays that each subclass supplies through cardParams. initRarity shows
 * either a rarity prefab, loaded asynchronously under _rarityParent with its handle kept in _hdl,
 * or a grade sprite. clearRarity destroys those children and releases the handle. setParam and
 * setEmptyParams write into the rows and skip indexes outside the array. selectButton and
 * setSubSkillButtonEnabled drive _descButtons, where index 0 is the description button and index 1
 * the sub-skill button.
 */
using UnityEngine;
using System.Collections;

public abstract class AbstractCardInfoDialog<T> : AbstractDialog<T> where T : class, IDialogParam
{
	#region フィールド
	[SerializeField]
	private RankingGradeIcon.DISP_TYPE _dispType = RankingGradeIcon.DISP_TYPE.NORMAL;

	// レアリティ.
	[SerializeField]
	private UILabel _rarityTitle;		// レアリティ名.
	[SerializeField]
	private GameObject _rarityParent;	// カードレアリティの親.
	[SerializeField]
	private UISprite _raritySprite;		// 等級.

	// ボタン.
	[SerializeField]
	private UIButtonCustom[] _descButtons;	// 選択肢ボタン(0番目は説明文).

	// 説明文.
	[SerializeField]
	private UILabel _description;			// 説明文.

	// カードレアリティのリソースハンドル.
	private IHandle _hdl;
	#endregion

	#region プロパティ
	/// <summary>
	/// Supplied by the subclass; setParam and setEmptyParams bound their indexes by this array's
	/// Length.
	/// </summary>
	protected abstract AbstractCardParamDisp[] cardParams { get; }
	#endregion

	#region メンバ関数
	/**
	 * 初期化をする.
	 */
	protected override IEnumerator initDialog()
	{
		Sys.assert(_rarityTitle != null, "rarityTitle is null.");
		Sys.assert(_rarityParent != null, "rarityParent is null.");
		Sys.assert(_raritySprite != null, "raritySprite is null.");
		Sys.assert(_description != null, "description is null.");
		Sys.assert(_descButtons != null, "descButtons is null.");
		yield return null;
	}

	/**
	 * カードレアリティ/等級の設定.
	 */
	protected void initRarity(CardRarity rarity, MasterClass.GRADE? grade = null)
	{
		// A null rarity leaves the whole rarity area as it was: neither the parent nor the sprite
		// is toggled.
		if (rarity == null)
		{
			return;
		}

		// Rarity mode is chosen only when no grade is passed; any grade value hides the prefab
		// parent and shows the grade sprite instead.
		bool isRarity = grade == null;
		_rarityParent.SetActive(isRarity);
		_raritySprite.gameObject.SetActive(!isRarity);

		// レアリティテキストを取得.
		MasterLocaleDriver localeDriver = DataManager.getInstance().masterLocale;
		if (isRarity)
		{
			// レアリティ.
			_rarityTitle.text = localeDriver.get(LocaleDef.COMMON.RARITY).msg;

			// カードレアリティ.
			_rarityParent.transform.DestroyChildrenWithDetach();
			ResourceManager rscMan = ResourceManager.getInstance();
			// Old children were destroyed just above so a new prefab does not stack on an earlier
			// one; the path is "Card/" plus rarity.ToString(), and the callback runs when loading
			// completes.
			_hdl = rscMan.loadAsync<GameObject>(
				PathDef.PACK_TYPE.MASTER,
				"Card/"+rarity.ToString(),
				(prefab) =>
				{
					Sys.assert(prefab != null, "Failed to get card rarity resource.");
					
					// 読み込んだリソースを親に設定.
					GameObject obj = Instantiate(prefab) as GameObject;
					Sys.assert(obj != null, "failed instantiate");
					// Passing false keeps the prefab's local position, rotation and scale relative
					// to the new parent.
					obj.transform.SetParent(_rarityParent.transform, false);

					RankingGradeIcon gradeObj = obj.GetComponent<RankingGradeIcon>();
					// A prefab without RankingGradeIcon stays displayed as loaded, with no display
					// type applied.
					if (gradeObj == null)
					{
						return;
					}
					gradeObj.setType(_dispType);
				}
			);
		}
		else
		{
			_rarityTitle.text = localeDriver.get(LocaleDef.CLASS.GRADE).msg;	// 等級.
			// grade is non-null in this branch because isRarity was false, so the cast unwraps the
			// nullable.
			_raritySprite.spriteName = MasterClass.getGradeParam((MasterClass.GRADE)grade).imageName;
		}
	}

	/**
	 * カードレアリティ/等級の解放.
	 */
	protected void clearRarity()
	{
		// Runs even when nothing was loaded, so calling it in grade mode is harmless.
		_rarityParent.transform.DestroyChildrenWithDetach();

		if (_hdl != null)
		{
			// Nulling the handle afterwards makes a second clearRarity skip the unload.
			SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(_hdl);
			_hdl = null;
		}
	}

	/**
	 * カードの説明文を設定.
	 */
	protected void setCardDesc(string desc)
	{
		_description.text = desc;
	}

	/**
	 * 	カードパラメータを空にする.
	 */
	protected void setEmptyParams(int startIdx)
	{
		// With 5 rows and startIdx 3, rows 3 and 4 get empty strings, which hides their icon and
		// colon in set; a startIdx at or past Length changes nothing.
		for(int i = startIdx; i < cardParams.Length; i++)
		{
			setParam(i, string.Empty, string.Empty, string.Empty);
		}
	}

	/**
	 * カードパラメータを設定.
	 */
	protected void setParam(int idx, string name, string icon, string val)
	{
		// Out-of-range indexes are ignored, so callers may pass more values than the subclass has
		// rows.
		if (idx < 0 || idx >= cardParams.Length)
		{
			return;
		}
		cardParams[idx].set(name, icon, val);
	}

	/**
	 * サブスキルボタンの有効無効.
	 */
	protected void setSubSkillButtonEnabled(bool enabled)
	{
		// サブスキルのindexは1で固定.
		_descButtons[1].enabled = enabled;
	}

	/**
	 * ボタン選択状態にする.
	 */
	protected void selectButton(int id)
	{
		// Exactly the active button whose index equals id is selected; an id outside the array
		// deselects every active button.
		for (int i = 0; i < _descButtons.Length; ++i)
		{
			UIButtonCustom button = _descButtons[i];
			// Inactive buttons are skipped, so they keep whatever selected state they last had.
			if (!button.gameObject.activeSelf)
			{
				continue;
			}
			button.selected = (i == id);
		}
	}

	/**
	 * カード名称のLocale定義値を取得.
	 */
	protected LocaleDef.CARD getNameLocale(string key)
	{
		System.Type enumType = typeof(LocaleDef.CARD);
		// The key must match an enum member name exactly, case included; an unknown key falls back
		// to Name_Num0.
		if(System.Enum.IsDefined(enumType, key))
		{
			return (LocaleDef.CARD)System.Enum.Parse(enumType, key);
		}
		return LocaleDef.CARD.Name_Num0;
	}

	/**
	 * カードいろのLocale定義値を取得.
	 */
	private static readonly LocaleDef.CARD[] ATTR_LOCALES =
	{
		LocaleDef.CARD.Attr_Speed,		// 0:スピード.
		LocaleDef.CARD.Attr_Stamina,	// 1:スタミナ.
		LocaleDef.CARD.Attr_Pow,		// 2:パワー.
		LocaleDef.CARD.Attr_Guts,		// 3:根性.
		LocaleDef.CARD.Attr_Wiz,		// 4:賢さ.
		LocaleDef.CARD.Attr_Friend,		// 5:フレンド.
	};
	/// <summary>
	/// The table is indexed by the enum's integer value, so its order must follow BattleAttr.ATTR's
	/// numeric values.
	/// </summary>
	protected LocaleDef.CARD getAttrLocale(BattleAttr.ATTR attr)
	{
		Sys.assert(System.Enum.IsDefined(typeof(BattleAttr.ATTR), attr), "undefined attr. "+attr);
		return ATTR_LOCALES[(int)attr];
	}
	#endregion

	#region クラス
	/**
	 *  カードパラメータの表示基底クラス.
	 */
	protected abstract class AbstractCardParamDisp
	{
		#region フィールド
		[SerializeField]
		private UILabel _attrName;	// 能力名.
		[SerializeField]
		private UILabel _colon;		// コロン.
		[SerializeField]
		private UISprite _attrIcon;	// 能力アイコン.
		[SerializeField]
		private UILabel _attrVal;	// 能力値.
		/// <summary>
		/// Nullable so the label's authored X is recorded once on the first set; later calls
		/// position from that base instead of compounding shifts.
		/// </summary>
		private float? _attrValBaseX;	// 能力値の基準X座標.
		#endregion

		#region メンバ関数
		/**
		 * 能力を設定する.
		 */
		public void set(string name, string icon, string val)
		{
			// 能力名を設定.
			_attrName.text = name;
			
			// 能力アイコンを設定.
			bool hideIcon = icon == string.Empty;
			// Only an exactly empty string hides the icon; a null icon is not equal to
			// string.Empty and keeps it shown.
			_attrIcon.gameObject.SetActive(!hideIcon);

			// コロンを設定.
			_colon.gameObject.SetActive(name != string.Empty);

			// 能力アイコンのサイズ分ずらして表示する.
			if(_attrValBaseX == null)
			{
				_attrValBaseX = _attrVal.transform.localPosition.x;
			}
			if(!hideIcon)
			{
				_attrIcon.spriteName = icon;
				// Example: with base X 100 and an icon width of 30, the value sits at 100 with an
				// icon and at 70 without one.
				_attrVal.transform.SetLocalPosX((float)_attrValBaseX);
			}
			else
			{
				// With no icon the value label shifts left by the icon width from its original
				// position.
				_attrVal.transform.SetLocalPosX((float)_attrValBaseX - _attrIcon.width);
			}

			// 能力値を設定.
			_attrVal.text = val;
		}
		#endregion
	}
	#endregion
}
