/*
 * Drives the centre panel of an avatar screen. For each character it builds and caches a sorted
 * list of owned costume entries, shows the list in a scroll view, applies a picked costume to the
 * current avatar and refreshes the stat labels. Filter dialogs narrow the shown list by class or
 * by grade. Three task queues, pumped every frame in Update, run network requests, dialogs and
 * avatar setup; costume changes are refused while a network task is pending, and dialog buttons
 * act only while the dialog queue is empty. Class changes raise per-character flags, and
 * addSetCassRequestTask turns each raised flag into one set-class request before moving to the
 * union base.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AvatarUICenterObject : AbstractAvatarUIObject {


	/// <summary>
	/// Passed as wideViewObjCount and wideObjHorizonalCount to both the class filter dialog and the
	/// grade filter dialog.
	/// </summary>
	protected const uint FILTER_DIALOG_VIEW_OBJ_COUNT = 12;
	protected const uint FILTER_DIALOG_OBJ_HORIZONTAL_COUNT = 4;

	/// <summary>
	/// Handed to UIClassGrade.setGradePrefab in setCharaInfo to pick how the grade prefab is shown.
	/// </summary>
	[SerializeField] private RankingGradeIcon.DISP_TYPE _dispType = RankingGradeIcon.DISP_TYPE.NORMAL;

	[SerializeField] private UILabel _level;
	[SerializeField] private UILabel _nextLevel;
	[SerializeField] private UILabel _hp;
	[SerializeField] private UILabel _luck;
	[SerializeField] private UILabel _hpMax;
	[SerializeField] private UILabel _luckMax;
	[SerializeField] private UILabel _possNum;
	[SerializeField] private UILabel _className;
	[SerializeField] private UILabel _season;
	[SerializeField] private GameObject _rankGroup;
	[SerializeField] private UILabel _rank;
	[SerializeField] private UILabel _selectedClassName;
	[SerializeField] private UILabel _avatarName;
	[SerializeField] private UISprite _gradeImage;
	[SerializeField] private ClassImage _classEmblem;

	[SerializeField] private GameObject _seasonGroup;

	[SerializeField] private UILabel _currentFiterName;
	[SerializeField] private GameObject _gradeParent;

	[SerializeField] private CommonLoading _loadingIcon;

	// 衣装切り替え
	[SerializeField] AvatarUISelectScrollView _selectCostumeScroll;
	/// <summary>
	/// The entries the scroll view currently shows after filtering. The zoom dialog is given this
	/// list object, and it is refilled with Clear and AddRange rather than replaced.
	/// </summary>
	private List<CostumeSelectScrollCell.Data> _currentCostumeDataList = new List<CostumeSelectScrollCell.Data>();
	/// <summary>
	/// Maps characterId to that character's full sorted costume list. changeAvatarScrollView adds
	/// an entry only the first time it sees a character, so later calls reuse the cached list.
	/// </summary>
	private Hashtable _costumeDataTable = new Hashtable();

	private AvatarUI _ui;

	/// <summary>
	/// Holds set-class network requests. While it is non-empty, changeCostume returns at once.
	/// </summary>
	private TaskQueue _netWorkTaskQ = new TaskQueue(null, null);
	/// <summary>
	/// Holds at most the dialog being shown, because both click handlers run their action only when
	/// this queue is empty.
	/// </summary>
	private TaskQueue _dialogTaskQ = new TaskQueue(null, null);
	/// <summary>
	/// Holds the avatar setup tasks queued by setCharaInfo. controllLoadingIcon shows the spinner
	/// while this queue is non-empty.
	/// </summary>
	private TaskQueue _avatarSetTaskQ = new TaskQueue(null, null);

	/// <summary>
	/// Handle returned by loadAsync in init. It is released once in OnDestroy.
	/// </summary>
	private IHandle _avatarIconHandle = null;

	private PlayerCharacter _selectedPlayerCharacter = null;

	private bool _isLoaded = false;

	/// <summary>
	/// One flag per character, indexed directly by characterId, so ids must be 0 to 4. A raised
	/// flag means a set-class request must be sent for that character.
	/// </summary>
	private bool[] _isChangeClasses = new bool[5];

	// フィルタ
	private EnumBit32<AvatarFilter.FILTER_CATEGORY> _filterCategory = null;
	/// <summary>
	/// The class filter choice that is preselected when the class dialog reopens.
	/// resetFilterSettings seeds it from the current class type.
	/// </summary>
	private MasterRanking _filterClassCategory = null;
	private AvatarFilter.OrderGrade _filterGradeCategory = null;

	/// <summary>
	/// Snapshot of _filterCategory bits taken when the filter dialog opens. selectFilterAll uses it
	/// to do nothing when ALL was already active. The class and grade paths restore _filterCategory
	/// from it, so the category changes only when a sub-dialog choice is actually made.
	/// </summary>
	private uint _prevFilterCategoryBits = 0;

	//------------------------------------------------------------
	public AvatarUI ui { get { return _ui; ; } }

	public override bool isLoaded { get { return _isLoaded; } }
	//------------------------------------------------------------
	public class ClassChoices : IOrderChoices
		, AvatarUICenterObject.IAvatarIcon
		, IItemChoicesOrder<PossessionClass>
	{
		/// <summary>
		/// Pairs a possessed class with an icon texture for order-choice lists. label always
		/// returns an empty string and isChangeSprite always returns false.
		/// </summary>
		public ClassChoices(Texture charaIcon, PossessionClass classInfo)
		{
			_charaIcon = charaIcon;
			_class = classInfo;
        }
		
		private string _label = string.Empty;
		public string label {	get { return _label; } }

		private Texture _charaIcon = null;
		public Texture charaIcon { get { return _charaIcon; } set { _charaIcon = value; } }

		public bool isChangeSprite { get { return false; } }
		//------------------------------------------------------------
		private PossessionClass _class = null;
		public PossessionClass item { get { return _class; } }
	}

	public void init(AvatarUI ui)
	{
		_ui = ui;

		// The character and its class are captured before the asynchronous load starts, so the
		// callback works with the character that was current when init ran.
		PlayerCharacter character = _ui.player.getCurrentPlayerCharacter();
		MasterClass classInfo = character.avatar.classInfo;

		for(int i = 0; i < 5; i++)
		{
			_isChangeClasses[i] = false;
		}

		ResourceManager rm = ResourceManager.getInstance();
		// All setup waits for this callback. The scroll view gets changeCostume as its selection
		// handler. changeAvatarScrollView then fills the cache that getCostumeDataList needs.
		// resetFilterSettings creates _filterCategory, which the filter button reads, so these
		// steps must come before any use of those paths.
		_avatarIconHandle = rm.loadAsync<GameObject>(PathDef.PACK_TYPE.MENU, "AvatarIcon", delegate (GameObject prefab) {
			Sys.assert(prefab != null, "Load failed prefab");

			_selectCostumeScroll.init(changeCostume);

			changeAvatarScrollView(character);

			resetFilterSettings();

			// キャラ情報セット
			setCharaInfo(_ui.currentCharaId);
			_ui.setAcceButtonInfo();
			_ui.setAvatarSkill(classInfo);

		});
	}

	public void changeCostume(CostumeSelectScrollCell.Data data)
	{
		// 通信中かどうかチェック
		if(!_netWorkTaskQ.isEmpty) return;

		PlayerCharacter character = _ui.player.getCurrentPlayerCharacter();
		AbstractCharacter.Avatar avatar = character.avatar;

		// Picking the entry the avatar already wears does nothing. Otherwise any avatar setup
		// still running is force-ended, so only the newest costume's setup keeps going.
		if (compareChoiceData(data, avatar)) return;

		// 前回のアバターセットタスクがまだ動いてたら強制終了
		if(!_avatarSetTaskQ.isEmpty) _avatarSetTaskQ.forceEnd();

		MasterClass nowClassInfo = avatar.classInfo;

		MasterAvatarDriver mAvatar = DataManager.getInstance().masterAvatar;
		// 選択したクラスIDと、所持クラスIDから該当クラスを探す
		PossessionClass diffPossClassInfo = character.getClasses().Find (delegate (PossessionClass tmp) {
			// All five fields must match, so entries that share a class but differ in rank or
			// season resolve to the exact possessed entry.
			return tmp.classId == data.classId && tmp.grade == data.classGrade && tmp.pattern == data.pattern
			&& tmp.season == data.season && tmp.rank == data.rank;
		});
		// The master class is looked up by the possessed entry's id, grade and pattern. Its
		// costume ids then supply the hat and body below.
		MasterClass selectedClassInfo = mAvatar.getClass(diffPossClassInfo.classId, diffPossClassInfo.grade, diffPossClassInfo.pattern);

		// Only a change of class type, grade or pattern raises the save flag. Switching between
		// two entries that differ only in rank or season leaves the flag unchanged.
		if (nowClassInfo.type != diffPossClassInfo.classId || nowClassInfo.grade != diffPossClassInfo.grade
			|| nowClassInfo.pattern != diffPossClassInfo.pattern)
			_isChangeClasses[character.characterId] = true;

		// When the avatar has no accessories, the accessory toggle is forced on and its button
		// refreshed before the accessories are removed.
		if(_ui.player.getCurrentPlayerCharacter().avatar.accessories.Count <= 0)
		{
			_ui.isAcceOnOff = true;
			_ui.setAcceButtonInfo();
		}

		// Accessories are removed before the class and costume fields are swapped, then setAcce
		// and retainAcce run after the swap. This order is kept around the avatar change.
		_ui.removeAllAcce();

		// After these assignments, compareChoiceData matches the picked data against the avatar.
		// Later calls with the same entry therefore return early.
		character.avatar.classInfo = selectedClassInfo;
		character.avatar.hat = mAvatar.getCosHead(selectedClassInfo.costumeHeadId);
		character.avatar.body = mAvatar.getCosBody(selectedClassInfo.costumeBodyId);
		character.avatar.classRank = diffPossClassInfo.rank;
		character.avatar.classSeason = diffPossClassInfo.season;

		_ui.setAcce(true);

		_ui.retainAcce();

		_ui.setAvatarSkill(selectedClassInfo);

		// エフェクトも含めたキャラ情報更新処理
		setCharaInfo(_ui.currentCharaId);
		_ui.setAcceButtonInfo();
		// The stat labels and the accessory button are refreshed before the player model receives
		// the new costume.
		_ui.player.setCostume(diffPossClassInfo, _ui.currentCharaId);

		// SE再生処理
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.WINDOW_OPEN);

	}

	/// <summary>
	/// Only an AvatarUICenterObjectParam moves the object. Any other parameter type is ignored.
	/// </summary>
	public override void setParam(AbstractPrefabParam prefabParam)
	{
		AvatarUICenterObjectParam param = prefabParam as AvatarUICenterObjectParam;
		if (param == null)
		{
			return;
		}

		transform.localPosition = param.localPosition;
	}

	public void onClickZoomDialogButton()
	{
		UIInteractionUtils.clickIconButtonProc(
			delegate {
				// The zoom dialog opens only when no other dialog is queued.
				return _dialogTaskQ.isEmpty;
			}
			, delegate {
					PlayerCharacter character = _ui.player.getCurrentPlayerCharacter();

					List<CostumeSelectScrollCell.Data> costumeList = getCostumeDataList(_ui.currentCharaId);
					// The selected entry is looked up in the full cached list, while the dialog
					// receives the filtered list.
					var selectedData = costumeList.Find(data => compareChoiceData(data, character.avatar));

					// Choices made in the zoom dialog go through externalChangeAvatar, which also
					// moves the scroll view's selection.
					AvatarZoomDialogParam param = new AvatarZoomDialogParam(_currentCostumeDataList, selectedData, changeCostume, externalChangeAvatar);

					_dialogTaskQ.add(new GameMainWaitDialogTask(param));

				}
			, null
			, SoundDef.SE_COMMON.WINDOW_OPEN
			, SoundDef.SE_COMMON.GUI_CANCEL
			, SoundDef.SE_COMMON.GUI_CANCEL);
	}

	public void onClickFilterDialogButton()
	{
		UIInteractionUtils.clickIconButtonProc(
				delegate{
					return _dialogTaskQ.isEmpty;
				}
				, delegate {
						// Taken before the dialog can change the category, so the handlers below
						// can compare against or restore the earlier state.
						_prevFilterCategoryBits = _filterCategory.bits;

						MasterLocaleDriver masterLocale = DataManager.getInstance().masterLocale;

						CategorySelectChoicesController<AvatarFilter.FILTER_CATEGORY> categoryChoices = new CategorySelectChoicesController<AvatarFilter.FILTER_CATEGORY>(false,
							delegate (EnumBit32<AvatarFilter.FILTER_CATEGORY> category) {
								// Checked in the order ALL, CLASS, GRADE. Only the first raised
								// bit is handled.
								if (category.isUp(AvatarFilter.FILTER_CATEGORY.ALL))
								{
									selectFilterAll();
								}
								else if (category.isUp(AvatarFilter.FILTER_CATEGORY.CLASS))
								{
									selectFilterClass();
								}
								else if (category.isUp(AvatarFilter.FILTER_CATEGORY.GRADE))
								{
									selectFilterGrade();
								}
							}
							, _filterCategory
							, true);
						CommonDialogOrderSelectParam param = new CommonDialogOrderSelectParam(categoryChoices)
						{
							title = masterLocale.get(LocaleDef.COMMON.COMMON_11050).msg,
							bits = _filterCategory.bits,
							isCloseSelected = true,
							isExecOnClose = true,
						};
						// Builds one option for each category enum value. Every category must have
						// an entry in FILTER_CATEGORY_LABELS, otherwise the assert fires.
						foreach (AvatarFilter.FILTER_CATEGORY category in EnumExtension.Values<AvatarFilter.FILTER_CATEGORY>())
						{
							Sys.assert(AvatarFilter.FILTER_CATEGORY_LABELS.ContainsKey(category), "category is not define");
							// The label table value is cast through int to a LocaleDef.COMMON key.
							LocaleDef.COMMON label = (LocaleDef.COMMON)(int)AvatarFilter.FILTER_CATEGORY_LABELS[category];
							string text = DataManager.getInstance().masterLocale.get(label).msg;
							param.addOrder(new AvatarFilter(text, new EnumBit32<AvatarFilter.FILTER_CATEGORY>(category)));
						}
						var single = new CommonDialogSingleOrderSelectParam(param);

						_dialogTaskQ.add(new GameMainWaitDialogTask(single, OverlayManager.getInstance().createAvatarFilterDialog));
					}
				, null
				, SoundDef.SE_COMMON.WINDOW_OPEN
				, SoundDef.SE_COMMON.GUI_CANCEL
				, SoundDef.SE_COMMON.GUI_CANCEL);
	}

	/// <summary>
	/// Shows every costume again and centres the scroll on the worn one. If ALL was already the
	/// category when the dialog opened, it returns without changes.
	/// </summary>
	private void selectFilterAll()
	{
		EnumBit32<AvatarFilter.FILTER_CATEGORY> category = new EnumBit32<AvatarFilter.FILTER_CATEGORY>(_prevFilterCategoryBits);
		if (category.isUp(AvatarFilter.FILTER_CATEGORY.ALL))
		{
			return;
		}

		PlayerCharacter character = _ui.player.getCurrentPlayerCharacter();
		AbstractCharacter.Avatar avatar = character.avatar;

		var costumeDataList = getCostumeDataList(character.characterId);
		int selectedDataIndex = costumeDataList.FindIndex(data => compareChoiceData(data, avatar));
		// The worn costume must be in the cached list. Otherwise the index is -1 and the lookup
		// below cannot run.
		Sys.assert(selectedDataIndex >= 0, "costumeDataList index not found.");

		LocaleDef.COMMON label = (LocaleDef.COMMON)(int)AvatarFilter.FILTER_CATEGORY_LABELS[AvatarFilter.FILTER_CATEGORY.ALL];
		_filterCategory = new EnumBit32<AvatarFilter.FILTER_CATEGORY>(new AvatarFilter.FILTER_CATEGORY[1] { AvatarFilter.FILTER_CATEGORY.ALL });
		_currentCostumeDataList.Clear();
		_currentCostumeDataList.AddRange(costumeDataList);

		_selectCostumeScroll.dataSet(costumeDataList, costumeDataList[selectedDataIndex]);
		_currentFiterName.text = DataManager.getInstance().masterLocale.get(label).msg;

		_selectCostumeScroll.centerOn(selectedDataIndex);
	}

	/// <summary>
	/// Opens a second dialog listing one option per ranking entry. Choosing an option narrows the
	/// scroll view to costumes of that class.
	/// </summary>
	private void selectFilterClass()
	{
		DataManager dm = DataManager.getInstance();
		MasterRankingDriver masterRanking = dm.masterRanking;
		MasterLocaleDriver masterLocale = dm.masterLocale;
		//職業フィルタ

		MasterAvatarDriver mAvatar = DataManager.getInstance().masterAvatar;

		// Restores the category that was active when the filter dialog opened. It is replaced only
		// if a class is chosen.
		_filterCategory.clear();
		_filterCategory.up(new EnumBit32<AvatarFilter.FILTER_CATEGORY>(_prevFilterCategoryBits));
		SingleItemSelectChoicesController<MasterRanking> classController = new SingleItemSelectChoicesController<MasterRanking>(
			delegate (MasterRanking category) {
				// When a class is picked, the category becomes CLASS alone and the choice is
				// remembered for the next time the dialog opens.
				_filterCategory = new EnumBit32<AvatarFilter.FILTER_CATEGORY>(new AvatarFilter.FILTER_CATEGORY[1] { AvatarFilter.FILTER_CATEGORY.CLASS });
				_filterClassCategory = category;

				PlayerCharacter character = _ui.player.getCurrentPlayerCharacter();
				List<CostumeSelectScrollCell.Data> costumeList = getCostumeDataList(character.characterId);

				_currentCostumeDataList.Clear();

				foreach (CostumeSelectScrollCell.Data data in costumeList)
				{
					// A costume entry is kept only when its classId equals the ranking's
					// rankingId.
					if (data.classId != category.rankingId)
					{
						continue;
					}

					_currentCostumeDataList.Add(data);
				}

				var selectedData = costumeList.Find(data => compareChoiceData(data, character.avatar));
				_selectCostumeScroll.dataSet(_currentCostumeDataList, selectedData);
				// Unlike the ALL path, this path repositions the scroll view instead of centring
				// it on the worn costume.
				_selectCostumeScroll.reposition();

				// The filter label shows the name of the grade-1, pattern-1 class for the chosen
				// ranking.
				MasterClass masterClass = mAvatar.getClass(category.rankingId, MasterClass.GRADE.GRADE_1, 1);
				_currentFiterName.text = masterClass.name;

			}
			, _filterClassCategory
			, true);
			CommonDialogOrderSelectParam param = new CommonDialogOrderSelectParam(classController)
			{
				title = masterLocale.get(LocaleDef.COMMON.COMMON_11064).msg + masterLocale.get(LocaleDef.COMMON.COMMON_11050).msg,
				isCloseSelected = true,
				isExecOnClose = true,
				wideViewObjCount = FILTER_DIALOG_VIEW_OBJ_COUNT,
				wideObjHorizonalCount = FILTER_DIALOG_OBJ_HORIZONTAL_COUNT,
			};
		
			// Options are sorted by the dispId of each ranking's grade-1, pattern-1 class,
			// matching the costume list order.
			Dictionary<uint, MasterRanking> rankingTable = masterRanking.getAll();
			List<MasterRanking> rankingList = rankingTable.ToValueList<uint, MasterRanking>();
			rankingList.Sort(delegate (MasterRanking a, MasterRanking b)
		{
			MasterClass aClass = mAvatar.getClass(a.rankingId, MasterClass.GRADE.GRADE_1, 1);
			MasterClass bClass = mAvatar.getClass(b.rankingId, MasterClass.GRADE.GRADE_1, 1);
			return aClass.dispId.CompareTo(bClass.dispId);
		});

			foreach (var ranking in rankingList)
			{
				param.addOrder(new AvatarFilterClass(ranking.name, ranking));
			}

			var single = new CommonDialogSingleOrderSelectParam(param);

			_dialogTaskQ.add(new GameMainWaitDialogTask(single, OverlayManager.getInstance().createAvatarFilterClassDialog));
	}

	/// <summary>
	/// Works like selectFilterClass but filters on classGrade. The option list is built from the
	/// GRADE enum values, each mapped through ORDER_GRADES.
	/// </summary>
	private void selectFilterGrade()
	{
		MasterLocaleDriver masterLocale = DataManager.getInstance().masterLocale;

		_filterCategory.clear();
		_filterCategory.up(new EnumBit32<AvatarFilter.FILTER_CATEGORY>(_prevFilterCategoryBits));
		SingleItemSelectChoicesController<AvatarFilter.OrderGrade> gradeController = new SingleItemSelectChoicesController<AvatarFilter.OrderGrade>(
			delegate (AvatarFilter.OrderGrade category) {
				_filterCategory = new EnumBit32<AvatarFilter.FILTER_CATEGORY>(new AvatarFilter.FILTER_CATEGORY[1] { AvatarFilter.FILTER_CATEGORY.GRADE });
				_filterGradeCategory = category;

				PlayerCharacter character = _ui.player.getCurrentPlayerCharacter();
				List<CostumeSelectScrollCell.Data> costumeList = getCostumeDataList(character.characterId);

				_currentCostumeDataList.Clear();

				foreach (CostumeSelectScrollCell.Data data in costumeList)
				{
					// Keeps only the entries whose grade equals the chosen grade, regardless of
					// class.
					if (data.classGrade != category.grade)
					{
						continue;
					}

					_currentCostumeDataList.Add(data);
				}

				var selectedData = costumeList.Find(data => compareChoiceData(data, character.avatar));
				_selectCostumeScroll.dataSet(_currentCostumeDataList, selectedData);
				_selectCostumeScroll.reposition();

				LocaleDef.RANKING label = MasterClass.getGradeParam(category.grade).rankNameDef;
				_currentFiterName.text = DataManager.getInstance().masterLocale.get(label).msg;
			}
			, _filterGradeCategory
			, true);
		CommonDialogOrderSelectParam param = new CommonDialogOrderSelectParam(gradeController)
		{
			title = masterLocale.get(LocaleDef.COMMON.COMMON_11052).msg + masterLocale.get(LocaleDef.COMMON.COMMON_11050).msg,
			isCloseSelected = true,
			isExecOnClose = true,
			wideViewObjCount = FILTER_DIALOG_VIEW_OBJ_COUNT,
			wideObjHorizonalCount = FILTER_DIALOG_OBJ_HORIZONTAL_COUNT,
		};

		// Builds one option per grade enum value. Each option is labelled with that grade's rank
		// name.
		foreach (MasterClass.GRADE grade in EnumExtension.Values<MasterClass.GRADE>())
		{
			LocaleDef.RANKING label = MasterClass.getGradeParam(grade).rankNameDef;
			string text = masterLocale.get(label).msg;
			param.addOrder(new AvatarFilterGrade(text, AvatarFilter.ORDER_GRADES[grade]));
		}
		var single = new CommonDialogSingleOrderSelectParam(param);

		_dialogTaskQ.add(new GameMainWaitDialogTask(single, OverlayManager.getInstance().createAvatarFilterGradeDialog));
	}

	//------------------------------------------------------------
	public void setCharaInfo(uint charaId)
	{
		// Shows the given character's stats. Example: with nextLevelExp 500 and exp 320, the
		// next-level label reads 180; when nextLevelExp is 0, it reads 0.
		_selectedPlayerCharacter = _ui.player.getPlayerCharacter(charaId);

		MasterClass classInfo = _selectedPlayerCharacter.avatar.classInfo;
		AbstractCharacter.Avatar avatar = _selectedPlayerCharacter.avatar;

		_level.text = _selectedPlayerCharacter.level.ToString();
		_nextLevel.text = _selectedPlayerCharacter.nextLevelExp > 0 ? (_selectedPlayerCharacter.nextLevelExp - _selectedPlayerCharacter.exp).ToString() : "0";
		_hp.text = _selectedPlayerCharacter.hp.ToString();
		_hpMax.text = _selectedPlayerCharacter.hpMax.ToString();
		_luck.text = _selectedPlayerCharacter.luck.ToString();
		_luckMax.text = _selectedPlayerCharacter.luckMax.ToString();
		_className.text = classInfo.name;
		_avatarName.text = classInfo.getCosName(avatar.gender);
		_gradeImage.spriteName = MasterClass.getGradeParam(classInfo.grade).imageName;
		_classEmblem.set(classInfo);
		UIClassGrade.setGradePrefab(_gradeParent.transform, classInfo.grade, _dispType);

		// The UI fills this task with the avatar setup for charaId. It is queued so Update runs it
		// and the spinner can track it.
		TaskSystem.Tasks task = new TaskSystem.Tasks();
		_ui.setCharaInfo(task, charaId);
		_avatarSetTaskQ.add(task);

		// updateClassInfo reads the current player character, not the charaId passed in here.
		updateClassInfo();

	}

	/// <summary>
	/// Shows the costume list for a character, building and caching it on first use, then selects
	/// and centres the worn entry.
	/// </summary>
	public void changeAvatarScrollView(PlayerCharacter character)
	{
		AbstractCharacter.Avatar avatar = character.avatar;

		List<CostumeSelectScrollCell.Data> costumeDataList;

		if (_costumeDataTable.ContainsKey(character.characterId))
		{
			costumeDataList = getCostumeDataList(character.characterId);
		}
		else
		{
			MasterAvatarDriver mAvatar = DataManager.getInstance().masterAvatar;
			List<PossessionClass> classes = character.getClasses();
			// Sorted by dispId, then grade, then pattern. Example: dispIds 2 and 1 order as 1 then
			// 2; two entries with dispId 1 and grades 3 and 1 order grade 1 first.
			classes.Sort(delegate (PossessionClass a, PossessionClass b) {
				MasterClass aClass = mAvatar.getClass(a.classId, a.grade, a.pattern);
				MasterClass bClass = mAvatar.getClass(b.classId, b.grade, b.pattern);

				// 並び:クラスID→段位→パターン
				int comp = aClass.dispId.CompareTo(bClass.dispId);
				if (comp == 0)
				{
					comp = aClass.grade.CompareTo(bClass.grade);
					if (comp == 0)
					{
						return aClass.pattern.CompareTo(bClass.pattern);
					}
					else
					{
						return comp;
					}
				}
				return comp;
			});

			costumeDataList = new List<CostumeSelectScrollCell.Data>();

			foreach (var posClass in classes)
			{
				// Each entry takes the avatar's current gender, and the flag passed as false.
				costumeDataList.Add(new CostumeSelectScrollCell.Data(posClass.classId, posClass.grade, avatar.gender, posClass.pattern, false, posClass.rank, posClass.season));
			}

			_costumeDataTable.Add(character.characterId, costumeDataList);
		}
		_currentCostumeDataList.Clear();
		_currentCostumeDataList.AddRange(costumeDataList);
		int currentCharaIndex = costumeDataList.FindIndex(data => compareChoiceData(data, avatar));
		// The worn costume must be in the list, because the index feeds both dataSet and centerOn.
		Sys.assert(currentCharaIndex >= 0, "costumeDataList index not found.");

		_selectCostumeScroll.dataSet(costumeDataList, costumeDataList[currentCharaIndex]);
		_selectCostumeScroll.centerOn(currentCharaIndex);
    }

	/// <summary>
	/// Puts the label and category back to ALL. The class and grade dialogs will preselect the
	/// current class's ranking and grade.
	/// </summary>
	public void resetFilterSettings()
	{
		MasterClass classInfo = _ui.player.getCurrentPlayerCharacter().avatar.classInfo;

		DataManager dm = DataManager.getInstance();
		MasterRankingDriver masterRanking = dm.masterRanking;

		LocaleDef.COMMON filterText = (LocaleDef.COMMON)(int)AvatarFilter.FILTER_CATEGORY_LABELS[AvatarFilter.FILTER_CATEGORY.ALL];
		_currentFiterName.text = dm.masterLocale.get(filterText).msg;

		_filterCategory = new EnumBit32<AvatarFilter.FILTER_CATEGORY>(new AvatarFilter.FILTER_CATEGORY[1] { AvatarFilter.FILTER_CATEGORY.ALL });
		_filterClassCategory = masterRanking.get(classInfo.type);
		_filterGradeCategory = AvatarFilter.ORDER_GRADES[classInfo.grade];
	}

	public void controllLoadingIcon()
	{
		// Hides the spinner once the avatar setup queue is empty, and shows it otherwise. It must
		// be called repeatedly to follow the queue.
		if(_avatarSetTaskQ.isEmpty)
			_loadingIcon.dispEnd();
		else
		{
			_loadingIcon.gameObject.SetActive(true);
			_loadingIcon.dispStart();
		}
	}

	public void upIsChangeClass()
	{
		PlayerCharacter character = _ui.player.getCurrentPlayerCharacter();
		// Raises the save flag for the current character without changing its costume.
		_isChangeClasses[character.characterId] = true;
	}

	public void addSetCassRequestTask()
	{
		int changeCount = 0;
		for (uint i = 0; i < 5; i++)
		{
			// Copied so each success callback captures its own index. The loop variable would
			// otherwise be shared by all the closures.
			uint index = i;
			if (_isChangeClasses[index])
			{
				changeCount++;
				NetworkApiCharacterSetClass api = new NetworkApiCharacterSetClass();
				api.character = _ui.player.getCharacter(i);
				api.successConnectCallback = delegate (NetworkRequest request, NetworkResponse response)
				{
					// The last request to succeed moves to the union base. Example: with flags
					// raised for characters 1 and 3, the first success returns early because the
					// other flag is still raised; the second success calls moveToUnionBase.
					_isChangeClasses[index] = false;

					for(int j = 0; j < 5; j++)
					{
						if (_isChangeClasses[j])
							return;
					}

					_ui.moveToUnionBase();

				};

				_netWorkTaskQ.add(new NetworkApiTask(api));
			}
		}
		// If no flag is raised, no request is sent and the move happens at once.
		if (changeCount == 0)
		{
			_ui.moveToUnionBase();
		}
	}

	public bool isTasksEmpty()
	{
		// True only when no network, dialog or avatar setup task is pending.
		return _netWorkTaskQ.isEmpty && _dialogTaskQ.isEmpty && _avatarSetTaskQ.isEmpty;
	}

	public override void end() {
		// Force-ends every queue, dropping pending requests, dialogs and setup work.
		_netWorkTaskQ.forceEnd();
		_dialogTaskQ.forceEnd();
		_avatarSetTaskQ.forceEnd();
	}

	//------------------------------------------------------------
	protected override void Start()
	{
		base.Start();

		// Checks that every serialized reference this class writes to is assigned.
		Sys.assert(_level != null, "level is null.");
		Sys.assert(_nextLevel != null, "next Level is null.");
		Sys.assert(_hp != null, "hp is null.");
		Sys.assert(_luck != null, "luck is null.");
		Sys.assert(_hpMax != null, "hp Max is null.");
		Sys.assert(_luckMax != null, "luck Max is null.");
		Sys.assert(_possNum != null, "possNum is null.");
		Sys.assert(_className != null, "className is null.");
		Sys.assert(_avatarName != null, "avatarName is null.");
		Sys.assert(_gradeImage != null, "gradeImage is null.");
		Sys.assert(_classEmblem != null, "classEmblem is null.");
		Sys.assert(_season != null, "season is null.");
		Sys.assert(_rankGroup != null, "rankGroup is null.");
		Sys.assert(_rank != null, "rank is null.");
		Sys.assert(_selectedClassName != null, "currentClassName is null.");
		Sys.assert(_gradeParent != null, "gradeParent is null.");
		Sys.assert(_seasonGroup != null, "seasonGroup is null.");
		Sys.assert(_currentFiterName != null, "currentFiterName is null.");

	}

	private void Update()
	{
		// Each queue advances once per frame, in the order network, dialog, avatar setup.
		_netWorkTaskQ.execute();
		_dialogTaskQ.execute();
		_avatarSetTaskQ.execute();
	}
	private void updateClassInfo()
	{
		DataManager dm = DataManager.getInstance();

		MasterLocaleDriver masterLocale = dm.masterLocale;

		AbstractCharacter.Avatar avatar = _ui.player.getCurrentPlayerCharacter().avatar;
		MasterClass classInfo = avatar.classInfo;

		// A season value of 10000 hides the season group. Any other non-zero season is formatted
		// into the season text, and a season of 0 shows a separate fixed text.
		if (avatar.classSeason == 10000)
		{
			_seasonGroup.SetActive(false);
		}
		else if (avatar.classSeason != 0)
		{
			_seasonGroup.SetActive(true);
			_season.text = string.Format(masterLocale.get(LocaleDef.AVATAR.AVATAR_91210).msg, avatar.classSeason.ToString());
		}
		else
		{
			_seasonGroup.SetActive(true);
			_season.text = masterLocale.get(LocaleDef.AVATAR.AVATAR_91211).msg;
		}

		// The rank is shown only for GRADE_7 classes with a non-zero rank.
		if (classInfo.grade == MasterClass.GRADE.GRADE_7 && avatar.classRank != 0)
		{
			_rankGroup.SetActive(true);
			_rank.text = avatar.classRank.ToString();
		}
		else
		{
			_rankGroup.SetActive(false);
		}
	}

	//------------------------------------------------------------
	public interface IAvatarIcon
	{
		/// <summary>
		/// Implemented by ClassChoices to give a choice its icon texture.
		/// </summary>
		Texture charaIcon { get; }
	}

	//------------------------------------------------------------
	void OnDestroy()
	{
		// Releases the prefab handle once. It is skipped when nothing was loaded or the resource
		// manager no longer exists.
		if (_avatarIconHandle == null)
		{
			return;
		}

		var resMng = ResourceManager.getInstance();
		if (resMng == null)
		{
			return;
		}

		resMng.unload(_avatarIconHandle);
		_avatarIconHandle = null;
	}

	//------------------------------------------------------------
	private bool compareChoiceData(CostumeSelectScrollCell.Data data, AbstractCharacter.Avatar avatar)
	{
		// An entry matches only when class type, grade, pattern, rank, season and gender all equal
		// the avatar's.
		MasterClass classInfo = avatar.classInfo;

		// ゲーム中のクラスと照合.

		if (data.classId != classInfo.type)
		{
			return false;
		}
		if (data.classGrade != classInfo.grade)
		{
			return false;
		}
		if (data.pattern != classInfo.pattern)
		{
			return false;
		}
		if (data.rank != avatar.classRank)
		{
			return false;
		}
		if (data.season != avatar.classSeason)
		{
			return false;
		}
		if (data.gender != avatar.gender)
		{
			return false;
		}

		return true;
	}

	//------------------------------------------------------------
	private List<CostumeSelectScrollCell.Data> getCostumeDataList(uint characterId)
	{
		// Requires changeAvatarScrollView to have cached this character first. The as cast returns
		// the stored list.
		Sys.assert(_costumeDataTable.ContainsKey(characterId), "costumeDataTable key is not found. charaId: " + characterId);
		return _costumeDataTable[characterId] as List<CostumeSelectScrollCell.Data>;
	}

	//------------------------------------------------------------
	// クラス選択ダイアログから直接変更する時に使用
	private void externalChangeAvatar(CostumeSelectScrollCell.Data data)
	{
		// changeCostume may return early, but the scroll view's selection is still moved to the
		// chosen entry.
		changeCostume(data);
		_selectCostumeScroll.choiceData(data);
	}
}
