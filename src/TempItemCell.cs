/*
 * Shows one found treasure as a scroll row: an icon, a name line built per treasure type and, for
 * cards, a rarity display. Awake creates the icon from a prefab, so init and updateView rely on
 * Awake having run. Card rarity either loads a prefab asynchronously under the rarity parent or
 * sets a grade sprite. The load handle is kept so that clearRarity, called before each refresh and
 * on destroy, can unload it. addDispInfoDialogTasks maps a tapped icon to an info dialog task.
 */
using UnityEngine;

public class TempItemCell : AbstractScrollObject<TempItemCell.Data>
{
	public class Data
	{
		private IFoundTreasureContent _foundTreasure;
		private AbstractCharacter _ownCharacter;

		public Data(IFoundTreasureContent foundTreasure, AbstractCharacter ownCharacter = null)
		{
			_foundTreasure = foundTreasure;
			_ownCharacter = ownCharacter;
		}

		public IFoundTreasureContent foundTreasure
		{
			get { return _foundTreasure; }
		}

		public AbstractCharacter ownCharacter
		{
			get { return _ownCharacter; }
		}
	}

	[SerializeField] private UILabel _nameLabel = null;
	[SerializeField] private Transform _iconParent = null;
	[SerializeField] private FoundTreasureIcon _iconPrefab = null;
	[SerializeField] private UISprite _raritySprite = null;
	[SerializeField] private BoxCollider _frameCollider = null;
	[SerializeField] private GameObject _rarityParent = null;

	private FoundTreasureIcon _icon = null;
	private IHandle _hdl = null;
	[SerializeField] private RankingGradeIcon.DISP_TYPE _dispType =
		RankingGradeIcon.DISP_TYPE.NORMAL;

	public BoxCollider frameCollider
	{
		get { return _frameCollider; }
		set { _frameCollider = value; }
	}

	public void init(FoundTreasureIcon.Callbacks callbacks)
	{
		Sys.assert(_icon != null, "Icon is null.");
		_icon.init(callbacks);
	}

	/// <summary>
	/// Queues the info dialog for the icon's treasure and returns true, or returns false for types
	/// not listed. Card ids from 399000 to 399999 get the owning character's class grade when the
	/// row has one. ITEM, LOST, MONEY and STONE share the generic treasure dialog.
	/// </summary>
	public bool addDispInfoDialogTasks(TaskQueue taskQ, FoundTreasureIcon icon)
	{
		IFoundTreasureContent icTreasure = icon.foundTreasure;

		switch(icTreasure.treasureType)
		{
			case Treasure.TYPE.CARD:
			PossessionCard icCard = icTreasure as PossessionCard;

			MasterClass.GRADE? classGrade = null;
			if(icCard.data.m.cardId <= 399999U
				&& icCard.data.m.cardId >= 399000U
				&& data.ownCharacter != null)
			{
				classGrade = data.ownCharacter.avatar.classInfo.grade;
			}

			taskQ.add(new GameMainWaitDialogTask(
				new CardInfoDialogParam(icCard.data, classGrade)
				)
			);
			return true;

			case Treasure.TYPE.ITEM:

			case Treasure.TYPE.LOST_ENEMY:
			case Treasure.TYPE.LOST_SERIES:

			case Treasure.TYPE.MONEY:

			case Treasure.TYPE.STONE:

			taskQ.add(new GameMainWaitDialogTask(
				new TreasureInfoDialogParam(icTreasure.treasure)
				)
			);
			return true;
		}

		return false;
	}

	private void Awake()
	{
		Sys.assert(_iconParent != null, "iconParent is null.");
		Sys.assert(_iconPrefab != null, "iconPrefab is null.");

		// Each cell gets its own instance of the icon prefab, which keeps its local transform
		// relative to the icon parent.
		GameObject foundTreasureIconObj = Instantiate(_iconPrefab.gameObject) as GameObject;
		foundTreasureIconObj.transform.SetParent(_iconParent, false);

		_icon = foundTreasureIconObj.GetComponent<FoundTreasureIcon>();

		Sys.assert(_icon != null, "icon is null.");
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(_nameLabel != null, "Name Label is null.");
		Sys.assert(_rarityParent != null, "rarityParent is null.");
	}

	private void OnDestroy()
	{
		clearRarity ();
	}

	protected override void updateView()
	{
		// アイテム名とイメージを更新
		IFoundTreasureContent foundTreasure = data.foundTreasure;
		AbstractCharacter ownCharacter = data.ownCharacter;
		_icon.set(foundTreasure, ownCharacter, 0, AbstractTreasureImage.IMAGE_SIZE.SMALL);
		// Types not handled below keep the previous row's name text and rarity.
		switch(foundTreasure.treasureType)
		{
			case Treasure.TYPE.CARD:
				setTempCardInfo(foundTreasure as PossessionCard, ownCharacter);
				break;
			case Treasure.TYPE.ITEM:
				setTempItemInfo(foundTreasure as AbstractItem);
				break;
			case Treasure.TYPE.LOST_SERIES:
			case Treasure.TYPE.LOST_ENEMY:
				setTempLostInfo(foundTreasure as Lost);
				break;
			case Treasure.TYPE.MONEY:
				setTempMoneyInfo(foundTreasure as FoundMoney);
				break;
			case Treasure.TYPE.STONE:
				setTempStoneInfo(foundTreasure as FoundStone);
				break;
		}
	}

	private void setTempItemInfo(AbstractItem tempItem)
	{
		// A count of 3 gives "Name × 3"; a count of 1 shows the name alone.
		string strX = tempItem.count > 1 ? " × " + tempItem.count.ToString() : string.Empty;
		_nameLabel.text = tempItem.m.name + strX;

		clearRarity();
	}

	private void setTempLostInfo(Lost tempLost)
	{
		string countX = tempLost.count > 1 ? " × " + tempLost.count.ToString() : string.Empty;
		_nameLabel.text = ((ITreasureContent)tempLost.m).name + countX;

		clearRarity();
	}

	private void setTempCardInfo(PossessionCard card, AbstractCharacter character)
	{
		_nameLabel.text = card.data.m.name;

		clearRarity();

		MasterClass.GRADE? classGrade = null;
		// A class grade is passed only for class cards with a known owner; it decides between the
		// prefab and the sprite rarity in initRarity.
		if(character != null && card.posType == PossessionCard.TYPE.CLASS)
		{
			classGrade = character.avatar.classInfo.grade;
		}

		initRarity(card, classGrade);
	}

	private void setTempMoneyInfo(FoundMoney money)
	{
		if(money == null) return;

		_nameLabel.text = money.treasure.price + money.treasure.name;

		// レアリティ
		clearRarity();
	}

	private void setTempStoneInfo(FoundStone stone)
	{
		if(stone == null) return;

		_nameLabel.text = stone.treasure.name + stone.treasure.price + SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.STONE).msg;

		// レアリティ
		clearRarity();
	}

	private void initRarity(PossessionCard card, MasterClass.GRADE? grade = null)
	{
		if(card == null) return;

		//クラス(召喚獣以外)はレアリティ文字は表示しない
		bool isOnlyGradeRarity = !grade.HasValue && card.posType != PossessionCard.TYPE.CLASS;

		_rarityParent.SetActive(isOnlyGradeRarity);

		//クラスはレアリティアイコン表示がないので無効化
		_raritySprite.gameObject.SetActive(!isOnlyGradeRarity);

		TransformExtension.DestroyChildrenWithDetach(_rarityParent.transform);

		if(isOnlyGradeRarity)
		{
			//カードのレアリティ
			CardRarity rarity = card.data.m.rarity;
			//ランクの設定
			ResourceManager resMng = ResourceManager.getInstance();

			// The handle is stored so clearRarity can unload it. The callback may fire after the
			// cell is destroyed, which the _rarityParent check covers, since a destroyed Unity
			// object compares equal to null.
			_hdl = resMng.loadAsync<GameObject>(PathDef.PACK_TYPE.DEFAULT, "Card/" + rarity,
				(GameObject prefab) =>
				{
					if(_rarityParent == null) return;

					Sys.assert(prefab != null, "Failed to get card rarity resource.");
					GameObject rarityParent = Instantiate(prefab) as GameObject;
					Sys.assert(rarityParent != null, "failed instantiate");
					rarityParent.transform.SetParent(_rarityParent.transform, false);

					//表示の切り替え
					RankingGradeIcon gradeIcon = rarityParent.GetComponent<RankingGradeIcon>();

					if(gradeIcon == null) return;

					gradeIcon.setType(_dispType);
				});
		}
		else if(grade.HasValue)
		{
			_raritySprite.spriteName = MasterClass.getGradeParam(grade.Value).imageName;
		}
	}

	/// <summary>
	/// Removes any loaded rarity prefab, releases the pending or finished load, and hides the grade
	/// sprite; initRarity turns the right display back on.
	/// </summary>
	private void clearRarity()
	{
		TransformExtension.DestroyChildrenWithDetach(_rarityParent.transform);

		if(_hdl != null)
		{
			ResourceManager resMng = ResourceManager.getInstance();

			if(resMng == null) return;

			resMng.unload(_hdl);
			_hdl = null;
		}

		_raritySprite.gameObject.SetActive(false);
	}
}
