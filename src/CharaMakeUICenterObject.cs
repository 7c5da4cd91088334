/*
 * Drives the centre panel of character creation. It takes the player's disabled character (or a
 * fresh one when there is no player), shows category tabs, and fills a scroll list with
 * master-data choices for the selected category. Category tabs call actions stored in dictionaries
 * keyed by enum bits; each action switches the visible widgets and rebuilds the list through a
 * `select*` helper. Item controllers write each choice into the shared `_chara` avatar and refresh
 * the preview through `CharaMakeUI`, except while a recommendation is being applied. Dialogs are
 * queued on `_taskQ`, which `Update` runs every frame. `isLoaded` turns true once both
 * asynchronously loaded cell prefabs have arrived.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CharaMakeUICenterObject : AbstractCharaMakeUIObject {
  //--------------------------------------------------------------------------------------------------
  // 定数定義
  //--------------------------------------------------------------------------------------------------
  private static readonly System.Collections.Hashtable CATEGORY_ICON_NAMES = new System.Collections.Hashtable {
    {new EnumBit32<CATEGORY>(CATEGORY.GENDER).bits, "omega_icon_charamake_sex"},
	  {new EnumBit32<CATEGORY>(CATEGORY.CLASS).bits, "omega_icon_charamake_class"},
	  {new EnumBit32<CATEGORY>(CATEGORY.PERSONALITY).bits, "omega_icon_charamake_chara"},
	  {new EnumBit32<CATEGORY>(CATEGORY.HAIR).bits, "omega_icon_charamake_hair"},
	  {new EnumBit32<CATEGORY>(CATEGORY.EYE).bits, "omega_icon_charamake_eyes"},
	  {new EnumBit32<CATEGORY>(CATEGORY.MOUTH).bits, "omega_icon_charamake_mouth"},
	  {new EnumBit32<CATEGORY>(CATEGORY.COLOR).bits, "omega_icon_charamake_color"}
  };
  /// <summary>
  /// Maps each colour sub-tab to its locale key. `initColorCategory` casts the value back to
  /// `LocaleDef.CHARAMAKE` before looking up the text.
  /// </summary>
  private static readonly System.Collections.Hashtable COLOR_CATEGORY_LABELS = new System.Collections.Hashtable {
    {COLOR_CATEGORY.HAIR, LocaleDef.CHARAMAKE._624},
	  {COLOR_CATEGORY.SKIN, LocaleDef.CHARAMAKE._625},    
	  {COLOR_CATEGORY.EYE, LocaleDef.CHARAMAKE._623}
  };
  /// <summary>
  /// Keyed by the plain gender enum, not by bits. It is used both for the gender button labels and
  /// for the title shown when gender changes.
  /// </summary>
  private static readonly System.Collections.Hashtable GENDER_LABELS = new System.Collections.Hashtable {
    {AbstractMasterAvatar.GENDER.FEMALE, LocaleDef.CHARAMAKE._631},
	  {AbstractMasterAvatar.GENDER.MALE, LocaleDef.CHARAMAKE._637}
  };

  /// <summary>
  /// Sprite names for the gender buttons, cast to `string` when each `GenderCategory` is built.
  /// </summary>
  private static readonly System.Collections.Hashtable GENDER_ICONS = new System.Collections.Hashtable {
    {AbstractMasterAvatar.GENDER.FEMALE, "omega_icon_charamake_lady"},
	  {AbstractMasterAvatar.GENDER.MALE, "omega_icon_charamake_gent"}
  };

  //--------------------------------------------------------------------------------------------------
  // enum定義		
  //--------------------------------------------------------------------------------------------------
  public enum CATEGORY {
    /// <summary>
    /// The declaration order is also the index into `_categoryButtons`, and `init` asserts the
    /// array length equals the member count.
    /// </summary>
    GENDER,
    CLASS,
    PERSONALITY,
    HAIR,
    EYE,
    MOUTH,
    COLOR
  }
  /// <summary>
  /// Not referenced anywhere in this class.
  /// </summary>
  public enum ACCESSORIES_CATEGORY {
    ACCESSORIES,
    // 装備品
    PAINT,
    // ペイント
  }
  /// <summary>
  /// Tells an image cell whether its image is a sprite or a texture. Gender buttons use sprites;
  /// the list choices use textures.
  /// </summary>
  public enum IMAGE_TYPE {
    SPRITE,
    TEXTURE
  }
  /// <summary>
  /// The order is the index into `_colorCategoryButtons`, whose length `init` asserts against this
  /// enum.
  /// </summary>
  public enum COLOR_CATEGORY {
    HAIR,
    SKIN,
    EYE
  }
  /// <summary>
  /// The display layouts that `ctlDispBy` switches between. `COMMON` shows the shared scroll list
  /// at full size.
  /// </summary>
  private enum PARTS_CATEGORY {
    GENDER,
    COMMON,
    COLOR,
    PERSONALITY
  }
  //--------------------------------------------------------------------------------------------------
  // クラス定義	
  //--------------------------------------------------------------------------------------------------	
  public class CharaMakeCategory : IOrderChoices, ICategorySelectOrder<CATEGORY> {
    private string _label;
    private EnumBit32<CATEGORY> _category;

    public CharaMakeCategory(string label, EnumBit32<CATEGORY> category) {
      _label = label;
      _category = category;
    }

    public string label {
      get {
        return category;
      }
    }
    public string category {
      get {
        return _label;
      }
    }
    public EnumBit32<CATEGORY> bits {
      get {
        return _category;
      }
    }
    public bool isChangeSprite {
      get {
        return false;
      }
    }
  }
  /// <summary>
  /// Describes the image a choice carries: whether it is a sprite or a texture, its name, and which
  /// path type it is resolved under.
  /// </summary>
  public interface ICharaImageCell {
    IMAGE_TYPE imageType {
      get;
    }
    string imageName {
      get;
    }
    PathDef.TYPE pathType {
      get;
    }
  }
  /// <summary>
  /// Data for one gender button. It carries the localized label, the gender bit and a sprite drawn
  /// from the common image path.
  /// </summary>
  public class GenderCategory : IOrderChoices, ICharaImageCell, ICategorySelectOrder<AbstractMasterAvatar.GENDER> {
    private string _label;
    private EnumBit32<AbstractMasterAvatar.GENDER> _category;
    private string _imageName;

    public GenderCategory(string label, EnumBit32<AbstractMasterAvatar.GENDER> category, string imageName) {
      _label = label;
      _category = category;
      _imageName = imageName;
    }
    public string label {
      get {
        return category;
      }
    }
    public string category {
      get {
        return _label;
      }
    }
    public EnumBit32<AbstractMasterAvatar.GENDER> bits {
      get {
        return _category;
      }
    }
    public bool isChangeSprite {
      get {
        return false;
      }
    }
    public IMAGE_TYPE imageType {
      get {
        return IMAGE_TYPE.SPRITE;
      }
    }
    public string imageName {
      get {
        return _imageName;
      }
    }
    public PathDef.TYPE pathType {
      get {
        return PathDef.TYPE.IMAGE_COMMON_01;
      }
    }
  }
  /// <summary>
  /// Data for one colour sub-tab, holding its localized label and the colour category bit.
  /// </summary>
  public class ColorCategory : IOrderChoices, ICategorySelectOrder<COLOR_CATEGORY> {
    private string _label;
    private EnumBit32<COLOR_CATEGORY> _category;

    public ColorCategory(string label, EnumBit32<COLOR_CATEGORY> category) {
      _label = label;
      _category = category;
    }
    public string label {
      get {
        return category;
      }
    }
    public string category {
      get {
        return _label;
      }
    }
    public EnumBit32<COLOR_CATEGORY> bits {
      get {
        return _category;
      }
    }
    public bool isChangeSprite {
      get {
        return false;
      }
    }
  }
  /// <summary>
  /// Wraps one avatar part from master data as a list choice. It carries a texture whose name comes
  /// from the part's gender-dependent icon path.
  /// </summary>
  public class AvatarChoices<T> : IOrderChoices, ICharaImageCell, IItemChoicesOrder<T> where T : AbstractMasterAvatar {
    private T _avatar;
    private string _imageName;
    private string _label = string.Empty;

    public AvatarChoices(string label, T avatar, string imageName) {
      _label = label;
      _avatar = avatar;
      _imageName = imageName;
    }

    public string label {
      get {
        return _label;
      }
    }
    public T item {
      get {
        return _avatar;
      }
    }
    public bool isChangeSprite {
      get {
        return false;
      }
    }
    public IMAGE_TYPE imageType {
      get {
        return IMAGE_TYPE.TEXTURE;
      }
    }
    public string imageName {
      get {
        return _imageName;
      }
    }
    public PathDef.TYPE pathType {
      get {
        return PathDef.TYPE.IMAGE_COMMON_01;
      }
    }
  }
  /// <summary>
  /// Wraps one personality entry. It has no image, and the personality list shows these entries in
  /// its own scroll view.
  /// </summary>
  public class PersonalityChoices<T> : IOrderChoices, IItemChoicesOrder<T> where T : MasterPersonality {
    private T _personality;
    private string _label = string.Empty;

    public PersonalityChoices(string label, T personality) {
      _label = label;
      _personality = personality;
    }

    public string label {
      get {
        return _label;
      }
    }
    public T item {
      get {
        return _personality;
      }
    }

    public bool isChangeSprite {
      get {
        return false;
      }
    }
  }
  /// <summary>
  /// Wraps one skin, hair or eye colour entry as a texture choice for the shared scroll list.
  /// </summary>
  public class AvatarColorChoices<T> : IOrderChoices, ICharaImageCell, IItemChoicesOrder<T> where T : AbstractMasterAvatarColor {
    private T _color;
    private string _imageName;
    private string _label = string.Empty;

    public AvatarColorChoices(string label, T color, string imageName) {
      _label = label;
      _color = color;
      _imageName = imageName;
    }

    public string label {
      get {
        return _label;
      }
    }
    public T item {
      get {
        return _color;
      }
    }
    public bool isChangeSprite {
      get {
        return false;
      }
    }
    public IMAGE_TYPE imageType {
      get {
        return IMAGE_TYPE.TEXTURE;
      }
    }
    public string imageName {
      get {
        return _imageName;
      }
    }
    public PathDef.TYPE pathType {
      get {
        return PathDef.TYPE.IMAGE_COMMON_01;
      }
    }
  }
  /// <summary>
  /// Wraps one class entry. Unlike the other choices, its texture is resolved under the class
  /// thumbnail path.
  /// </summary>
  public class ClassChoices<T> : IOrderChoices, ICharaImageCell, IItemChoicesOrder<T> where T : MasterClass {
    private T _class;
    private string _imageName;
    private string _label = string.Empty;

    public ClassChoices(string label, T classInfo, string imageName) {
      _label = label;
      _class = classInfo;
      _imageName = imageName;
    }

    public string label {
      get {
        return _label;
      }
    }
    public T item {
      get {
        return _class;
      }
    }
    public bool isChangeSprite {
      get {
        return false;
      }
    }
    public IMAGE_TYPE imageType {
      get {
        return IMAGE_TYPE.TEXTURE;
      }
    }
    public string imageName {
      get {
        return _imageName;
      }
    }
    public PathDef.TYPE pathType {
      get {
        return PathDef.TYPE.CLASS_THUMBNAIL;
      }
    }
  }
  //--------------------------------------------------------------------------------------------------
  // public 変数 
  //--------------------------------------------------------------------------------------------------
  public override bool isLoaded
  {
    get
    {
      // Set only in the prefab load callbacks, once both cell prefabs are present.
      return _isLoaded;
    }
  }

  //--------------------------------------------------------------------------------------------------
  // public 関数 
  //--------------------------------------------------------------------------------------------------
  public void init(CharaMakeUI ui) {
    // Must run before anything else here. The category and item callbacks and `end` all depend on
    // the state set up below.
    _ui = ui;
    
    // Buttons are indexed by enum integer value, so a length mismatch would leave a category
    // without a button or fail on indexing.
    Sys.assert(_categoryButtons.Length == EnumExtension.Length<CATEGORY>(), "buttons size error");
    Sys.assert(_colorCategoryButtons.Length == EnumExtension.Length<COLOR_CATEGORY>(), "buttons size error");
    
    // プレイヤーキャラの取得
    Player player = SingletonBase<DataManager>.getInstance().player.getMine();
    // With no player, a new character built with argument 0 is edited instead of a disabled one.
    PlayerCharacter chara = player == null ? new PlayerCharacter(0) : player.findDisabledCharacter() as PlayerCharacter;
    Sys.assert(chara != null, "findDisabledCharacter failed.");
    _chara = chara;
    _labelCharaName.text = _chara.name;
    _labelCharaName.maxLineCount = 1;
    _inputCharaName.value = _chara.name;
    // Limits typed names to 10 characters; `applyCharaName` trims the result before use.
    _inputCharaName.characterLimit = 10;
    _ui.updateAvatar(_chara);
    _ui.setAvatarSkill(_chara.avatar.classInfo);    
    // category初期化
    initCategory();
    // color category 初期化
    initColorCategory();
    // gender category 初期化
    initGenderCategory();

    _classController = new SingleItemSelectChoicesController<MasterClass>(
      delegate (MasterClass mClass) {
        Sys.assert(mClass!=null,"Cant cast to MasterClass.");
        // Reselecting the current class returns early, so the costume and avatar are not rebuilt
        // needlessly.
        if (_chara.avatar.classInfo == mClass) {
          return;
        }
        MasterAvatarDriver master = SingletonBase<DataManager>.getInstance().masterAvatar;
        _chara.avatar.classInfo = mClass;
        // A class change also swaps the head and body costumes to the ones that class names.
        _chara.avatar.hat = master.getCosHead(mClass.costumeHeadId);
        _chara.avatar.body = master.getCosBody(mClass.costumeBodyId);
        _ui.setAvatarSkill(mClass);
        // During a recommendation the title and preview are left alone; `setPartsRecommend`
        // refreshes the avatar once at the end.
        if (_isRecommending == false) {
          _partsTitle.text = mClass.name;
          _ui.updateAvatar(_chara);
        }
      }
    , _chara.avatar.classInfo, true);
    _personarityController = new SingleItemSelectChoicesController<MasterPersonality>(
      delegate (MasterPersonality personality) {
        Sys.assert(personality != null, "Cant cast to MasterPersonality.");
        if (_chara.avatar.personality == personality) {
          return;
        }
        _chara.avatar.personality = personality;
        // The thanks word updates even while recommending. A personality change does not rebuild
        // the avatar.
        _ui.setThanksWord(_chara);
        if (_isRecommending == false) {
          _partsTitle.text = personality.name;
        }
      }
      , _chara.avatar.personality, true);
    _hairController = new SingleItemSelectChoicesController<MasterAvatarHair>(
      delegate(MasterAvatarHair hair) {
        Sys.assert(hair != null, "Cant cast to MasterAvatarColoredHair.");
        if (_chara.avatar.hair == hair) {
          return;
        }
        _chara.avatar.hair = hair;
        if (_isRecommending == false) {
          _partsTitle.text = hair.name;
          _ui.updateAvatar(_chara);
        }
      }
    , _chara.avatar.hair, true);
    _eyeController = new SingleItemSelectChoicesController<MasterAvatarEye>(
      delegate(MasterAvatarEye eye) {
        Sys.assert(eye != null, "Cant cast to MasterAvatarColoredEye.");
        if (_chara.avatar.eye == eye) {
          return;
        }
        _chara.avatar.eye = eye;
        if (_isRecommending == false) {
          _partsTitle.text = eye.name;
          _ui.updateAvatar(_chara);
        }
      }
    , _chara.avatar.eye, true);
    _mouthController = new SingleItemSelectChoicesController<MasterAvatarMouth>(
      delegate(MasterAvatarMouth mouth) {
        Sys.assert(mouth != null, "Cant cast to MasterAvatarMouth.");
        if (_chara.avatar.mouth == mouth) {
          return;
        }
        _chara.avatar.mouth = mouth;
        if (_isRecommending == false) {
          _partsTitle.text = mouth.name;
          _ui.updateAvatar(_chara);
        }
      }
    , _chara.avatar.mouth, true);
    _colorSkinController = new SingleItemSelectChoicesController<MasterAvatarColorSkin>(
      delegate(MasterAvatarColorSkin color) {
        Sys.assert(color != null, "Cant cast to MasterAvatarColorSkin.");
        // Colour choices are compared by id, because the avatar stores only the colour id.
        if (_chara.avatar.skinColorId == color.id) {
          return;
        }
        _chara.avatar.skinColorId = color.id;
        if (_isRecommending == false) {         
          _ui.updateAvatar(_chara);
        }
      }
    , SingletonBase<DataManager>.getInstance().masterAvatar.colorSkins.First(), true);
    _colorHairController = new SingleItemSelectChoicesController<MasterAvatarColorHair>(
      delegate(MasterAvatarColorHair color) {
        Sys.assert(color != null, "Cant cast to MasterAvatarColorHair.");
        if (_chara.avatar.hairColorId == color.id) {
          return;
        }
        _chara.avatar.hairColorId = color.id;
        if (_isRecommending == false) {
          _ui.updateAvatar(_chara);
        }
      }
    , SingletonBase<DataManager>.getInstance().masterAvatar.colorHairs.First(), true);
    _colorEyeController = new SingleItemSelectChoicesController<MasterAvatarColorEye>(
      delegate(MasterAvatarColorEye color) {
        Sys.assert(color != null, "Cant cast to MasterAvatarColorEye.");
        if (_chara.avatar.eyeColorId == color.id) {
          return;
        }
        _chara.avatar.eyeColorId = color.id;
        if (_isRecommending == false) {
          _ui.updateAvatar(_chara);
        }
      }
    , SingletonBase<DataManager>.getInstance().masterAvatar.colorEyes.First(), true);
    
    // パーツ
    ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
    // The load is asynchronous, so the callback may run after `init` returns. Both callbacks
    // recompute `_isLoaded`, and whichever finishes second sets it to true.
    _ccHdl = resMgr.loadAsync<GameObject>(
      PathDef.PACK_TYPE.UI,
      "CharaMakePartsCell",
      delegate (GameObject prefab)
      {
        Sys.assert(prefab != null, "Load failed prefab");
        _cellPrefab = resMgr.getResource<GameObject>(_ccHdl);
        Sys.assert(_cellPrefab != null, "failed get component");

        // The pool holds `_cellCountH` × `_cellCountV` cells (4 × 4 = 16 by default) in rows of
        // `_cellCountH`, scrolling vertically.
        _scrollview.init<IOrderChoices, CharaMakePartsChoicesCell>(_cellPrefab.gameObject, (uint)(_cellCountH * _cellCountV), (uint)_cellCountH, UIScrollView.Movement.Vertical);
        _isLoaded = _cellPrefab != null && _personalCellPrefab != null;
      }, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.MIDDLE0
    );

    // 個性
    _pccHdl = resMgr.loadAsync<GameObject>(
      PathDef.PACK_TYPE.UI,
      "CharaMakePersonalPartsCell",
      delegate (GameObject prefab)
      {
        Sys.assert(prefab != null, "Load failed prefab");
        _personalCellPrefab = resMgr.getResource<GameObject>(_pccHdl);
        Sys.assert(_personalCellPrefab != null, "failed get component");

        // The personality pool is 2 × 4 = 8 cells by default, in rows of 2.
        _scrollviewPersonal.init<IOrderChoices, CharaMakePersonalChoicesCell>(_personalCellPrefab.gameObject, (uint)(_cellCountHPersonal * _cellCountV), (uint)_cellCountHPersonal, UIScrollView.Movement.Vertical);
        _isLoaded = _cellPrefab != null && _personalCellPrefab != null;
      }, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.MIDDLE0
    );

    // Runs only after the action tables and every item controller exist, because the category
    // callbacks use both.
    _categoryController.exec();
  }
    
  public void onClickRecommend() {
    // The button is enabled only while no dialog is queued. Confirming the dialog runs
    // `setPartsRecommend`.
    UIInteractionUtils.clickIconButtonProc(
      delegate()
      {
        return _taskQ.isEmpty;
      },
      delegate()
      {
        // 確認ダイアログ
        MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
        string contentLabel = ml.get(LocaleDef.CHARAMAKE._627).msg;
        CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
        param.titleLabel = ml.get(LocaleDef.CHARAMAKE._641).msg;
        param.contentLabel = contentLabel;
        param.rightButton.label = ml.get(LocaleDef.COMMON._126).msg;
        param.rightButton.callback = setPartsRecommend;
        param.leftButton.label = ml.get(LocaleDef.COMMON._62).msg;
        _taskQ.add(new GameMainWaitDialogTask(param));
      },
      null,
      SoundDef.SE_COMMON._3, SoundDef.SE_COMMON._4, SoundDef.SE_COMMON._4
    );
  }

  public void onClickDecide() {
    UIInteractionUtils.clickDecideButtonProc(
      delegate ()
      {
        // Reads the name from the label rather than from the input field, and reports whether the
        // confirmation dialog was queued.
        return applyCharaName(_labelCharaName.text);
      }
      , null, null
      , SoundDef.SE_COMMON._0, SoundDef.SE_COMMON._4, SoundDef.SE_COMMON._4);
  }

  public void dispLoadingIcon() {
    // The icon object is activated before `disp` is called, so that call acts on an active object.
    _loadingIcon.gameObject.SetActive(true);
    _loadingIcon.disp(_ui.isRunAvatarTask);
  }
  public void dispEndLoadingIcon() {
    _loadingIcon.dispEnd();
  }
  #region スキル表示ポップアップ
  public void onClickAvatarSKill() {
    // ポップアップ
    _ui.onClickAvatarSKill();
  }
  #endregion

  public override void end() {
    ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
    // Each handle is unloaded once and then set to null, so a second `end` skips the unload.
    if (_ccHdl != null) {
      resMgr.unload(_ccHdl);
      _ccHdl = null;
    }
    if (_pccHdl != null) {
        resMgr.unload(_pccHdl);
        _pccHdl = null;
    }
    _taskQ.end();
  }
  public override void setParam(AbstractPrefabParam prefabParam) {
    CharaMakeUICenterObjectParam uiObjectParam = prefabParam as CharaMakeUICenterObjectParam;
    // Parameters of any other type are ignored, leaving the position unchanged.
    if (uiObjectParam == null) {
      return;
    }
    transform.localPosition = uiObjectParam.localPosition;
  }

  //--------------------------------------------------------------------------------------------------
  // privete 変数 
  //--------------------------------------------------------------------------------------------------

  #region [UNITY] 
  [SerializeField]
  int _cellCountH = 4;
  /// <summary>
  /// Number of columns in the personality list.
  /// </summary>
  [SerializeField]
  int _cellCountHPersonal = 2;
  [SerializeField]
  int _cellCountV = 4;
  /// <summary>
  /// Width and height in pixels of each cell in the shared scroll list.
  /// </summary>
  [SerializeField]
  int _cellAlignment = 114;
  /// <summary>
  /// Cell width and height for the personality list.
  /// </summary>
  [SerializeField]
  int _cellAlignmentXPersonal = 230;
  [SerializeField]
  int _cellAlignmentYPersonal = 95;
  [SerializeField]
  private GameObject _genderParentObj;
  [SerializeField]
  private GameObject _colorTabList;
  [SerializeField]
  private UILabel _partsTitle;
  [SerializeField]
  private UILabel _labelCharaName;
  [SerializeField]
  private UIInput _inputCharaName;
  [SerializeField]
  OrderChoicesCell[] _categoryButtons;
  [SerializeField]
  OrderChoicesCell[] _colorCategoryButtons;
  [SerializeField]
  CharaMakePartsChoicesCell[] _genderButtons;   // 性別切り替え用のボタン
  [SerializeField]
  SavingObjectScrollView _scrollview;
  [SerializeField]
  SavingObjectScrollView _scrollviewPersonal;
  [SerializeField]
  UISprite _partsCategoryIcon;
  /// <summary>
  /// Size and position template used when the colour tabs take space above the list.
  /// </summary>
  [SerializeField]
  UIWidget _scrollAreaSmall;
  /// <summary>
  /// Size and position template used for every other list category.
  /// </summary>
  [SerializeField]
  UIWidget _scrollAreaLarge;
  /// <summary>
  /// Enabled when the player confirms creation, just before the character is submitted.
  /// </summary>
  [SerializeField]
  private GameObject _screenMask;
  [SerializeField]
  private CommonLoading _loadingIcon;
  #endregion
    
  /// <summary>
  /// While true, item callbacks skip title and preview updates so that a recommendation rebuilds
  /// the avatar only once.
  /// </summary>
  bool _isRecommending = false;
  /// <summary>
  /// Chooses which gender's icon paths the list choices use. It starts as `FEMALE` and changes only
  /// in the gender callback.
  /// </summary>
  AbstractMasterAvatar.GENDER _gender = AbstractMasterAvatar.GENDER.FEMALE;
  CategorySelectChoicesController<CATEGORY> _categoryController;
  /// <summary>
  /// Action per main category, keyed by single-category bits; the category callback runs it.
  /// </summary>
  Dictionary<uint, Action> _selectCategories;
  CategorySelectChoicesController<COLOR_CATEGORY> _colorSubCategoryController;
  Dictionary<uint, Action> _selectColorSubCategories;
  CategorySelectChoicesController<AbstractMasterAvatar.GENDER> _genderController;
  SingleItemSelectChoicesController<MasterClass> _classController;
  SingleItemSelectChoicesController<MasterPersonality> _personarityController;
  SingleItemSelectChoicesController<MasterAvatarHair> _hairController;
  SingleItemSelectChoicesController<MasterAvatarEye> _eyeController;
  SingleItemSelectChoicesController<MasterAvatarMouth> _mouthController;
  SingleItemSelectChoicesController<MasterAvatarColorSkin> _colorSkinController;
  SingleItemSelectChoicesController<MasterAvatarColorHair> _colorHairController;
  SingleItemSelectChoicesController<MasterAvatarColorEye> _colorEyeController;

  IHandle _ccHdl = null;  // リソースハンドル
  IHandle _pccHdl = null;  // リソースハンドル

  PlayerCharacter _chara = null;
  TaskQueue _taskQ = new TaskQueue();
  /// <summary>
  /// The last main category opened. It is re-clicked after a recommendation so the visible list is
  /// rebuilt. Before any tab runs, it holds the enum's zero value.
  /// </summary>
  CATEGORY _curCategory;
  GameObject _cellPrefab; //!< セルのプレファブ
  GameObject _personalCellPrefab; //!< セルのプレファブ

  CharaMakeUI _ui = null;
  bool _isLoaded = false;
  //--------------------------------------------------------------------------------------------------
  // privete 関数 
  //--------------------------------------------------------------------------------------------------
  private void initCategory() {
    // The callback reads `_selectCategories` only when it fires, so building the dictionary after
    // the controller is fine as long as no selection happens in between. `GENDER` is the initial
    // selection.
    _categoryController = new CategorySelectChoicesController<CharaMakeUICenterObject.CATEGORY>(
      false,
      delegate (EnumBit32<CATEGORY> bits) {
          Sys.assert(_selectCategories.ContainsKey(bits.bits), "Not found selectCategories callback");
          _selectCategories[bits.bits]();
          _partsCategoryIcon.spriteName = CATEGORY_ICON_NAMES[bits.bits] as string;
      },
      new EnumBit32<CATEGORY>(CATEGORY.GENDER), true
    );
    MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
    _selectCategories = new Dictionary<uint, Action>
    {
      {
        new EnumBit32<CATEGORY>(CATEGORY.CLASS).bits, delegate ()
        {
          // Each action sets the title, switches the layout, rebuilds the list and records the
          // category, which `setPartsRecommend` uses later.
          _partsTitle.text = _chara.avatar.classInfo.name;
          ctlDispBy(PARTS_CATEGORY.COMMON);
          // Classes are listed in the order returned by the master's first-rankers sorted lookup.
          selectClass(SingletonBase<DataManager>.getInstance().masterAvatar.getFirstRankersSortedDispId(), _classController);
          _curCategory = CATEGORY.CLASS;
        }
      },
      {
        new EnumBit32<CATEGORY>(CATEGORY.GENDER).bits, delegate ()
        {
          _partsTitle.text = ml.get((LocaleDef.CHARAMAKE)GENDER_LABELS[_chara.avatar.gender]).msg;
          ctlDispBy(PARTS_CATEGORY.GENDER);
          _genderController.exec();
          _curCategory = CATEGORY.GENDER;
        }
      },
      {
        new EnumBit32<CATEGORY>(CATEGORY.PERSONALITY).bits, delegate ()
        {
          _partsTitle.text = _chara.avatar.personality.name;
          ctlDispBy(PARTS_CATEGORY.PERSONALITY);
          selectPersonality(SingletonBase<DataManager>.getInstance().masterAvatar.personalities, _personarityController);
          _curCategory = CATEGORY.PERSONALITY;
        }
      },
      {
        new EnumBit32<CATEGORY>(CATEGORY.HAIR).bits, delegate ()
        {
          _partsTitle.text = _chara.avatar.hair.name;
          ctlDispBy(PARTS_CATEGORY.COMMON);
          selectMasterAvatar(SingletonBase<DataManager>.getInstance().masterAvatar.hairs, _hairController);
          _curCategory = CATEGORY.HAIR;
        }
      },
      {
        new EnumBit32<CATEGORY>(CATEGORY.EYE).bits, delegate ()
        {
          _partsTitle.text = _chara.avatar.eye.name;
          ctlDispBy(PARTS_CATEGORY.COMMON);
          selectMasterAvatar(SingletonBase<DataManager>.getInstance().masterAvatar.eyes, _eyeController);
          _curCategory = CATEGORY.EYE;
        }
      },
      {
        new EnumBit32<CATEGORY>(CATEGORY.MOUTH).bits, delegate ()
        {
          _partsTitle.text = _chara.avatar.mouth.name;
          ctlDispBy(PARTS_CATEGORY.COMMON);
          selectMasterAvatar(SingletonBase<DataManager>.getInstance().masterAvatar.mouths, _mouthController);
          _curCategory = CATEGORY.MOUTH;
        }
      },
      {
        new EnumBit32<CATEGORY>(CATEGORY.COLOR).bits, delegate ()
        {
          // The colour tab sets no title itself; running the sub-controller lets the chosen colour
          // tab set both the title and the list.
          ctlDispBy(PARTS_CATEGORY.COLOR);
          _colorSubCategoryController.exec();
          _curCategory = CATEGORY.COLOR;
        }
      }
    };
    // Each button is bound to the controller before it receives its data, with an empty label.
    foreach (CATEGORY e in EnumExtension.Values<CATEGORY>()) {
      var obj = _categoryButtons[(int)e];
      _categoryController.init(obj);
      obj.setData(new CharaMakeCategory(string.Empty, new EnumBit32<CATEGORY>(e)));
    }
  }

  private void initColorCategory() {
    MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
    _selectColorSubCategories = new Dictionary<uint, Action>
    {
        {
            new EnumBit32<COLOR_CATEGORY>(COLOR_CATEGORY.SKIN).bits, delegate ()
            {
              _partsTitle.text = ml.get(LocaleDef.CHARAMAKE._643).msg;
                selectMasterAvatarColor(SingletonBase<DataManager>.getInstance().masterAvatar.colorSkins, _colorSkinController);
            }
        },
        {
            new EnumBit32<COLOR_CATEGORY>(COLOR_CATEGORY.HAIR).bits, delegate ()
            {
              _partsTitle.text = ml.get(LocaleDef.CHARAMAKE._633).msg;
                selectMasterAvatarColor(SingletonBase<DataManager>.getInstance().masterAvatar.colorHairs, _colorHairController);
            }
        },
        {
            new EnumBit32<COLOR_CATEGORY>(COLOR_CATEGORY.EYE).bits, delegate ()
            {
              _partsTitle.text = ml.get(LocaleDef.CHARAMAKE._630).msg;
                selectMasterAvatarColor(SingletonBase<DataManager>.getInstance().masterAvatar.colorEyes, _colorEyeController);
            }
        }
    };
    // `HAIR` is the default colour sub-tab, so opening the colour category first shows hair
    // colours.
    _colorSubCategoryController = new CategorySelectChoicesController<CharaMakeUICenterObject.COLOR_CATEGORY>(
      false,
      delegate (EnumBit32<COLOR_CATEGORY> bits) {
          Sys.assert(_selectColorSubCategories.ContainsKey(bits.bits), "Not found selectColorSubCategories");
          _selectColorSubCategories[bits.bits]();
      },
      new EnumBit32<COLOR_CATEGORY>(COLOR_CATEGORY.HAIR), true
    );
    foreach (COLOR_CATEGORY e in EnumExtension.Values<COLOR_CATEGORY>()) {
      var obj = _colorCategoryButtons[(int)e];
      _colorSubCategoryController.init(obj);
      // Labels come from the locale key that `COLOR_CATEGORY_LABELS` holds for each sub-tab.
      obj.setData(new ColorCategory(ml.get((LocaleDef.CHARAMAKE)COLOR_CATEGORY_LABELS[e]).msg, new EnumBit32<COLOR_CATEGORY>(e)));
    }
  }

  private void initGenderCategory() {
    MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
    _genderController = new CategorySelectChoicesController<AbstractMasterAvatar.GENDER>(
      false,
      delegate (EnumBit32<AbstractMasterAvatar.GENDER> bits) {
        // Any bit set for `MALE` means male; every other value falls back to female.
        var gender = bits.isUp(AbstractMasterAvatar.GENDER.MALE) == true ? AbstractMasterAvatar.GENDER.MALE : AbstractMasterAvatar.GENDER.FEMALE;
        // Reselecting the same gender returns early, so neither the title nor the avatar is
        // rebuilt.
        if (_chara.avatar.gender == gender) {
          return;
        }
        _chara.avatar.gender = gender;
        _gender = gender;
        _partsTitle.text = ml.get((LocaleDef.CHARAMAKE)GENDER_LABELS[gender]).msg;
        _ui.updateAvatar(_chara);
      },
      new EnumBit32<AbstractMasterAvatar.GENDER>(AbstractMasterAvatar.GENDER.FEMALE), true
    );
    foreach (AbstractMasterAvatar.GENDER e in EnumExtension.Values<AbstractMasterAvatar.GENDER>()) {
      // Buttons are indexed by each gender's integer value, so `_genderButtons` must have an entry
      // at each one.
      var obj = _genderButtons[(int)e];
      _genderController.init(obj);
      obj.setData(new GenderCategory(ml.get((LocaleDef.CHARAMAKE)GENDER_LABELS[e]).msg, new EnumBit32<AbstractMasterAvatar.GENDER>(e), GENDER_ICONS[e] as string));
    }
  }

  /// マスタからデータを取得して表示物作成.
  private void selectMasterAvatar<T>(List<T> avatars, SingleItemSelectChoicesController<T> controller) where T : AbstractMasterAvatar {
    // The pooled cells are cleared and then bound to the new controller, so clicks on them go to
    // the category now shown.
    _scrollview.clear();
    // Controller初期
    foreach (CharaMakePartsChoicesCell cell in _scrollview.getObjs<IOrderChoices, CharaMakePartsChoicesCell>()) {
      controller.init(cell);
    }
    foreach (T master in avatars) {
      // Each choice is sized `_cellAlignment` square and shows the icon for the current `_gender`.
      _scrollview.addData(new AvatarChoices<T>(master.name, master, master.getIconPath(_gender)), new Vector2(_cellAlignment, _cellAlignment));
    }
    // Layout is recomputed and scrolling is reset to the start before the controller runs on the
    // new data.
    _scrollview.reposition();
    _scrollview.resetPosition();
    controller.exec();
  }
  private void selectMasterAvatarColor<T>(List<T> avatars, SingleItemSelectChoicesController<T> controller) where T : AbstractMasterAvatarColor {
    _scrollview.clear();
    // Controller初期
    foreach (CharaMakePartsChoicesCell cell in _scrollview.getObjs<IOrderChoices, CharaMakePartsChoicesCell>()) {
      controller.init(cell);
    }
    foreach (T master in avatars) {
      _scrollview.addData(new AvatarColorChoices<T>(master.name, master, master.getIconPath(_gender)), new Vector2(_cellAlignment, _cellAlignment));
    }
    _scrollview.reposition();
    _scrollview.resetPosition();
    controller.exec();
  }
  private void selectPersonality<T>(List<T> avatars, SingleItemSelectChoicesController<T> controller) where T : MasterPersonality {
    // Same sequence as `selectMasterAvatar`, but on the personality scroll view with 230 × 95
    // cells and no icon.
    _scrollviewPersonal.clear();
    // Controller初期
    foreach (CharaMakePersonalChoicesCell cell in _scrollviewPersonal.getObjs<IOrderChoices, CharaMakePersonalChoicesCell>()) {
      controller.init(cell);
    }
    foreach (T master in avatars) {
      _scrollviewPersonal.addData(new PersonalityChoices<T>(master.name, master), new Vector2(_cellAlignmentXPersonal, _cellAlignmentYPersonal));
    }
    _scrollviewPersonal.reposition();
    _scrollviewPersonal.resetPosition();
    controller.exec();
  }
  private void selectClass<T>(List<T> avatars, SingleItemSelectChoicesController<T> controller) where T : MasterClass {
    _scrollview.clear();
    // Controller初期
    foreach (CharaMakePartsChoicesCell cell in _scrollview.getObjs<IOrderChoices, CharaMakePartsChoicesCell>()) {
      controller.init(cell);
    }
    foreach (T master in avatars) {
        // Class icons are also resolved by gender, but from the class thumbnail path that
        // `ClassChoices` reports.
        _scrollview.addData(new ClassChoices<T>(master.name, master, master.getIconPath(_gender)), new Vector2(_cellAlignment, _cellAlignment));
    }
    _scrollview.reposition();
    _scrollview.resetPosition();
    controller.exec();
  }
  #region キャラ名決定
  bool applyCharaName(string charaName) {
    // Refuses while a dialog is still queued, so two dialogs cannot stack.
    if (_taskQ.isEmpty == false) {
      return false;
    }
    MasterLocaleDriver ml = SingletonBase<DataManager>.getInstance().masterLocale;
    charaName = charaName.Trim();
    // A true result from the word check shows a single-button error dialog and keeps the name
    // unchanged.
    if (UICheckWord.checkWord(charaName)) {
      // ダイアログ
      CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
      param.titleLabel = ml.get(LocaleDef.CHARAMAKE._636).msg;
      param.contentLabel = ml.get(LocaleDef.CHARAMAKE._635).msg;
      param.button.label = ml.get(LocaleDef.COMMON._63).msg;
      _taskQ.add(new GameMainWaitDialogTask(param));
      return false;
    }
    // The trimmed name is stored on the character before confirmation, so cancelling the dialog
    // still leaves it applied.
    _chara.setName(charaName);
    _labelCharaName.text = charaName;
    // 確認ダイアログ
    string contentLabel = ml.get(LocaleDef.CHARAMAKE._628).msg;
    CommonDialogDoubleButtonParam dParam = new CommonDialogDoubleButtonParam();
    dParam.titleLabel = ml.get(LocaleDef.CHARAMAKE._629).msg;
    dParam.contentLabel = contentLabel;
    dParam.rightButton.label = ml.get(LocaleDef.COMMON._63).msg;
    dParam.rightButton.callback = delegate ()
    {
      // Confirming masks the screen before submitting the character. Nothing here removes the
      // mask.
      setScreenMaskActive(true);
      _ui.execCharaMake(_chara);
    };
    dParam.leftButton.label = ml.get(LocaleDef.COMMON._69).msg;
    _taskQ.add(new GameMainWaitDialogTask(dParam));
    // True means the confirmation was queued, not that the character was created.
    return true;
  }
  #endregion

  private void setPartsRecommend() {
    // persoanl情報を元に初期推奨をランダムではめる
    uint personality = _chara.avatar.personality.id;
    MasterAvatarDriver master = SingletonBase<DataManager>.getInstance().masterAvatar;
    MasterPartsGroup group = master.getPartsGroup(personality);
    // Suppresses per-part preview and title updates until every part has been picked.
    _isRecommending = true;
    int id;
    // `Random.Range` with integers excludes the upper bound. For example, a length of 3 gives an
    // index of 0, 1 or 2.
    id = UnityEngine.Random.Range(0, group.hairIds.Length);
    MasterAvatarHair hair = master.getHair(group.hairIds[id]);
    Sys.assert(hair != null, "recommenHair get error.");
    // `select` runs the same controller callback as a click, which writes the part onto `_chara`.
    _hairController.select(hair);
    id = UnityEngine.Random.Range(0, group.eyeIds.Length);
    MasterAvatarEye eye = master.getEye(group.eyeIds[id]);
    Sys.assert(eye != null, "recommenEye get error.");
    _eyeController.select(eye);
    id = UnityEngine.Random.Range(0, group.mouthIds.Length);
    MasterAvatarMouth mouth = master.getMouth(group.mouthIds[id]);
    Sys.assert(mouth != null, "recommendMouth get error.");
    _mouthController.select(mouth);
    id = UnityEngine.Random.Range(0, group.colorHairIds.Length);
    MasterAvatarColorHair colHair = master.getColorHair(group.colorHairIds[id]);
    Sys.assert(colHair != null, "recommendColorHair get error.");
    _colorHairController.select(colHair);
    id = UnityEngine.Random.Range(0, group.colorSkinIds.Length);
    MasterAvatarColorSkin colSkin = master.getColorSkin(group.colorSkinIds[id]);
    Sys.assert(colSkin != null, "recommendColorSkin get error.");
    _colorSkinController.select(colSkin);
    id = UnityEngine.Random.Range(0, group.colorEyeIds.Length);
    MasterAvatarColorEye colEye = master.getColorEye(group.colorEyeIds[id]);
    Sys.assert(colEye != null, "recommendColorEye get error.");
    _colorEyeController.select(colEye);
    _isRecommending = false;
    // A single avatar refresh covers all six randomized parts.
    _ui.updateAvatar(_chara, true);
    // Re-clicking the current category rebuilds its list and title so they show the new parts.
    _categoryButtons[(int)_curCategory].onClick();
  }

  /** \brief カテゴリ切り替えによって表示オブジェクトの切り替え制御.
  *
  */
  private void ctlDispBy(PARTS_CATEGORY category)
  {
    // Exactly one flag can be true; `COMMON` leaves all three false.
    bool isDispGenderParent = (category == PARTS_CATEGORY.GENDER);
    bool isDispColorTab = (category == PARTS_CATEGORY.COLOR);
    bool isDispPersonal = (category == PARTS_CATEGORY.PERSONALITY);
    setDispActive(isDispGenderParent, isDispColorTab, isDispPersonal);
  }

  /** \brief 表示オブジェクトの切り替え制御.
   *
   */
  private void setDispActive(bool gender, bool colorTab, bool personality)
  {
    _genderParentObj.gameObject.SetActive(gender);
    _scrollviewPersonal.gameObject.SetActive(personality);
    // The shared list is hidden only for the gender and personality layouts, so it stays visible
    // beside the colour tabs.
    _scrollview.gameObject.SetActive(!gender && !personality);
    var scrollAreaWidget = colorTab ? _scrollAreaSmall : _scrollAreaLarge;
    // The list is moved and resized to the small area when colour tabs are shown, and to the large
    // area otherwise.
    _scrollview.transform.position = scrollAreaWidget.transform.position;
    _scrollview.changeSize(new Vector2(scrollAreaWidget.width, scrollAreaWidget.height));
    _colorTabList.gameObject.SetActive(colorTab);
  }

  private void setScreenMaskActive(bool active)
  {
    _screenMask.SetActive(active);
  }

  //--------------------------------------------------------------------------------------------------
  // Unityイベント
  //--------------------------------------------------------------------------------------------------
  protected override void Start() {
    base.Start();

    // Checks that every serialized reference used by `init` and the layout methods has been
    // assigned.
    Sys.assert(_genderParentObj != null, "genderParentObj is null.");
    Sys.assert(_colorTabList != null, "_colorTabList is null.");
    Sys.assert(_partsTitle != null, "_partsTitle is null.");
    Sys.assert(_labelCharaName != null, "_labelCharaName is null.");
    Sys.assert(_inputCharaName != null, "_inputCharaName is null.");
    Sys.assert(_categoryButtons != null, "_categoryButtons is null.");
    Sys.assert(_colorCategoryButtons != null, "_colorCategoryButtons is null.");
    Sys.assert(_genderButtons != null, "_genderButtons is null.");
    Sys.assert(_scrollview != null, "_scrollview is null.");
    Sys.assert(_scrollviewPersonal != null, "_scrollviewPersonal is null.");
    Sys.assert(_partsCategoryIcon != null, "_partsCategoryIcon is null.");
    Sys.assert(_scrollAreaSmall != null, "_scrollAreaSmall is null.");
    Sys.assert(_scrollAreaLarge != null, "_scrollAreaLarge is null.");
    Sys.assert(_screenMask != null, "ScreenMask is null.");
    Sys.assert(_loadingIcon != null, "loadingIcon is null.");
  }

  private void Update() {
    // Runs queued dialog tasks each frame; `isEmpty` on this queue gates the recommend and decide
    // buttons.
    _taskQ.execute();
  }
}
