/*
 * Map icon for one dungeon that switches between a full dungeon look, a secret look and an empty
 * look, according to the character's record for it. init places the icon from master data and
 * plays its intro tween, and updateIconStatus then picks the look. Each setup method clears the
 * previous unique child, may load a new child prefab asynchronously, and installs an _update
 * closure. Update runs that closure every frame, and it calls updateIconStatus again once the
 * conditions behind the current look stop holding. Prefab handles are released through
 * ResourceManager on teardown or on a change of look.
 */
using System;
public class WorldMapUIIconDungeon : AbstractWorldMapEntity
{
	#region Define
	/// <summary>
	/// onClick and updateArrowIcon are asserted non-null. destroyIcon is not checked, yet end and
	/// forceEnd invoke it directly.
	/// </summary>
	public class UIIconDungeonCallbacks {
		private Func<WorldMapUIIconDungeon, bool?> _onClick;
		private Action<WorldMapUIIconDungeon> _updateArrowIcon;
		private Action<WorldMapUIIconDungeon> _destroyIcon;

		public UIIconDungeonCallbacks(
			Func<WorldMapUIIconDungeon, bool?> onClick,
			Action<WorldMapUIIconDungeon> updateArrowIcon,
			Action<WorldMapUIIconDungeon> destroyIcon)
		{
			Sys.assert(onClick != null, "onClick is null.");
			Sys.assert(updateArrowIcon != null, "updateArrowIcon is null.");
			_onClick = onClick;
			_updateArrowIcon = updateArrowIcon;
			_destroyIcon = destroyIcon;
		}

		public Func<WorldMapUIIconDungeon, bool?> onClick {
			get { return _onClick; }
		}
		public Action<WorldMapUIIconDungeon> updateArrowIcon {
			get { return _updateArrowIcon; }
		}
		public Action<WorldMapUIIconDungeon> destroyIcon {
			get { return _destroyIcon; }
		}
	}
	#endregion

	#region Const Fields
	private const float ICON_WIDTH = 100;
	private const float ICON_HEIGHT = 100;
	/// <summary>
	/// Prefab name loaded for the secret look.
	/// </summary>
	private const string SECRET_ICON_NAME = "mapicon_secret";
	#endregion

	#region Fields
	private UIIconDungeonCallbacks _callbacks = null;
	#endregion

	#region Serialize Fields
	[UnityEngine.SerializeField] private TweenersPlayer _player;
	[UnityEngine.SerializeField] private UILabel _floor;
	[UnityEngine.SerializeField] private UILabel _limitTime;
	[UnityEngine.SerializeField] private UnityEngine.GameObject[] _characterIcons;
	[UnityEngine.SerializeField] private UILabel _dungeonName;
	[UnityEngine.SerializeField] private UnityEngine.GameObject _iconButton;
	[UnityEngine.SerializeField] private UnityEngine.GameObject _topObj;
	[UnityEngine.SerializeField] private UnityEngine.GameObject _bottomObj;
	[UnityEngine.SerializeField] private TweenersPlayer _released;
	[UnityEngine.SerializeField] private TweenersPlayer _labels;
	[UnityEngine.SerializeField] private UIButtonTag _buttonTag;
	/// <summary>
	/// Bounds for zoom's clamp; the icon's scale always stays within [_scaleMin, _scaleMax].
	/// </summary>
	[UnityEngine.SerializeField] private float _scaleMax = 1.0f;
	[UnityEngine.SerializeField] private float _scaleMin = 0.5f;
	#endregion

	#region Property
	public CharacterDungeon characterDungeon { get { return _characterDungeon; } }
	public Dungeon dungeon { get { return _dungeon; } }
	#endregion  // Property

	/// <summary>
	/// Instance created from the loaded unique prefab. It is null until the load callback runs, and
	/// null again after destroyUniqueIcon or forceEnd.
	/// </summary>
	private WorldMapUIIconDungeonUnique _childIcon = null;
	private CharacterDungeon _characterDungeon;
	private Dungeon _dungeon = null;
	/// <summary>
	/// Watcher installed by the setup method of the current look. It is null until updateIconStatus
	/// first runs, so until then Update only refreshes the time label.
	/// </summary>
	private Action _update;
	/// <summary>
	/// Handle of the unique-prefab load. It is released before a new load and on every teardown
	/// path.
	/// </summary>
	private IHandle _childIconHdl;

	#region Public Property
	public override float width {
		get { return ICON_WIDTH; }
	}

	public override float height {
		get { return ICON_HEIGHT; }
	}

	public UnityEngine.Texture texture {
		get 
		{
			return (_childIcon == null)
				? null
				:  _childIcon.texture;
		}
	}

	/// <summary>
	/// True while the release tween's start list is still playing.
	/// </summary>
	public bool isPlayReleaseStartAnim {
		get { return _released.isStartTweenerListEnded() == false; }
	}

	public bool isOpned {
		get { return (_characterDungeon != null) ? _characterDungeon.isOpened : false; }
	}

	public bool isEnabled {
		get { return _dungeon.isAppear || _dungeon.isNotice; }
	}
	#endregion // Public Property
	
	#region Method Property
	public int imageHeight {
		get {
			// Reads _childIcon without a check, so this is only valid once the unique prefab has
			// loaded.
			return _childIcon.image.height;
		}
	}

	public int imageWidth {
		get {
			return _childIcon.image.width;
		}
	}
	#endregion // Method Property

	#region Public Method
	/// <summary>
	/// _dungeon is set first because updateLimitTimeLabel reads it. init picks no look;
	/// updateIconStatus has to be called afterwards.
	/// </summary>
	public void init(UIIconDungeonCallbacks callbacks, UnityEngine.Transform parent, Dungeon dungeon)
	{
		_dungeon = dungeon;

		Sys.assert(callbacks != null, "callBacks is null.");
		Sys.assert(parent != null, "parent is null.");
		_callbacks = callbacks;

		this.transform.SetParent(parent, false);
		this.transform.localPosition = _dungeon.m.prefabPos;
		updateLimitTimeLabel();
		_player.playStartTweenerList();

		_buttonTag.addExtendValue (dungeon.m.dungeonId);
    }

	/// <summary>
	/// Destruction waits for the end tween. When it finishes, the object is destroyed, the owner is
	/// notified through destroyIcon, and the prefab handle is released.
	/// </summary>
	public void end()
	{
		_player.onEndTweenerFinished.Add(new EventDelegate(() => {
			UnityEngine.Object.Destroy(this.gameObject);
			_callbacks.destroyIcon(this);
			if (_childIconHdl != null) {
				SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(_childIconHdl);
				_childIconHdl = null;
			}
		}));
		_player.playEndTweenerList();
	}

	/// <summary>
	/// Same teardown as end but immediate, with no tween. The child's forceEnd unloads its image
	/// before the child object is destroyed.
	/// </summary>
	public void forceEnd()
	{
		UnityEngine.Object.Destroy(this.gameObject);
		_callbacks.destroyIcon(this);
		if (_childIcon != null) {
			_childIcon.forceEnd();
			UnityEngine.Object.Destroy(_childIcon.gameObject);
			_childIcon = null;
		}
		if (_childIconHdl != null) {
			SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(_childIconHdl);
			_childIconHdl = null;
		}
	}

	/// <summary>
	/// Selects the look. A null record gives the dungeon look. An opened record gives the dungeon
	/// look if the dungeon appears, or the secret look if it is only noticed. Anything else gives
	/// the empty look. The character markers are refreshed in every case.
	/// </summary>
	public void updateIconStatus(CharacterDungeon characterDungeon)
	{
		_characterDungeon = characterDungeon;

		if(_characterDungeon == null)
		{
			setupDungeonIcon();
		}
		else if (_characterDungeon.isOpened && _dungeon.isAppear)
		{
			setupDungeonIcon();
		}
		else if(_characterDungeon.isOpened && _dungeon.isNotice)
		{
			setupSecretIcon();
		}
		else
		{
			setupEmptyIcon();
		}

		setCharacterIcon();
	}

	/// <summary>
	/// The null check reads the stored record, not the argument, and a null stored record forces
	/// the empty look. A change in opened state triggers a full rebuild. Otherwise the new record
	/// is stored only when a child icon exists and the dungeon appears, and then only the enabled
	/// or disabled image is swapped.
	/// </summary>
	public void updateIconDisp(CharacterDungeon characterDungeon)
	{
		if(_characterDungeon == null)
		{
			setupEmptyIcon();
			return;
		}

		var isOpened = _characterDungeon.isOpened;

		if(isOpened != characterDungeon.isOpened)
		{
			updateIconStatus(characterDungeon);
			return;
		}

		if (_childIcon != null && _dungeon.isAppear)
		{
            _characterDungeon = characterDungeon;
			_childIcon.setIcon (_characterDungeon.m, isEnabledDungeon(_characterDungeon));
		}
	}

	public void onClick()
	{
		// With no character record the click handler returns false and the owner's onClick is not
		// invoked.
		UIInteractionUtils.clickSwitchButtonProc(
			() => { return (_characterDungeon == null) ? false: _callbacks.onClick(this); },
			null,
			null,
			null,
			SoundDef.SE_COMMON.NEXT_DIALOG,
			SoundDef.SE_COMMON.DECIDE,
			SoundDef.SE_COMMON.CANCEL);
	}

	public void zoom(float zoomRatioInv) {
		// With the defaults of 0.5 to 1.0, an input of 2 gives scale 1, and an input of 0.3 gives
		// 0.5.
		float scale = UnityEngine.Mathf.Clamp(zoomRatioInv, _scaleMin, _scaleMax);
		this.transform.localScale = new UnityEngine.Vector3(scale, scale, scale);
	}

	/// <summary>
	/// Only appeared dungeons play it. It re-activates _released, which every setup method hides.
	/// </summary>
	public void startReleaseAnim()
	{
		if (_dungeon.isAppear == false) {
			return;
		}

		_released.gameObject.SetActive(true);
		_released.playStartTweenerList();
	}

	public void dispLabels()
	{
		_labels.playStartTweenerList();
	}

 	public void unDispLabels()
	{
		_labels.playEndTweenerList();
	}
	#endregion // Public Method

	#region Private Method
	private void Start()
	{
		Sys.assert(_floor != null, "floor is null.");
		Sys.assert(_limitTime != null, "limitTime is null.");
		Sys.assert(_characterIcons != null, "characterIcons is null.");
		// Exactly five markers are required, because setCharacterIcon indexes 0 to 4.
		Sys.assert(_characterIcons.Length == 5, "characterIcons is less.");
		Sys.assert(_dungeonName != null, "dungeonName is null.");
		Sys.assert(_iconButton != null, "iconButton is null.");
		Sys.assert(_topObj != null, "topObj is null.");
		Sys.assert(_bottomObj != null, "bottomObj is null.");
		Sys.assert(_labels != null, "labels is null.");
		Sys.assert (_buttonTag != null, "buttonTag is null.");
    }

	private void Update()
	{
		updateLimitTimeLabel();

		if(_update == null) { return; }
		_update();
	}

	private void updateLimitTimeLabel()
	{
		// While the dungeon is only noticed, the label counts toward its start time; otherwise it
		// counts toward its close time.
		_limitTime.text = UIFormat.formatDungeonRemainingTime(_dungeon.isNotice ? _dungeon.startTime : _dungeon.closeTime);
	}

	private void setCharacterIcon()
	{
		// With no local player, every marker is hidden. Otherwise marker i reflects player
		// character i.
		var player = SingletonBase<DataManager>.getInstance().player.getMine();
		if (player == null) {
			foreach (var charIcon in _characterIcons) {
				charIcon.SetActive(false);
			}
			return;
		}
		for(uint i = 0; i < 5; i++) {
			var character = player.getPlayerCharacter(i);
         _characterIcons[i].SetActive(isDispCharacterIcon(_dungeon, character));
		}
	}

	/// <summary>
	/// The child's destroy plays its end tween, and the child destroys itself when that tween
	/// finishes. Here only the reference is dropped and the handle released.
	/// </summary>
	private void destroyUniqueIcon() {
		if (_childIcon != null)
		{
			_childIcon.destroy ();
			_childIcon = null;
		}
		if (_childIconHdl != null) {
			SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(_childIconHdl);
			_childIconHdl = null;
		}
	}

	private void setupEmptyIcon() {
		destroyUniqueIcon();
		_iconButton.SetActive(false);

		setDungeonInfo(string.Empty, string.Empty);

		// Each frame while the record exists, is opened and the dungeon is not closed, the look is
		// evaluated again.
		_update = () => {
			if(_characterDungeon == null) { return; }

			// 開放するまで進行していない
			if(!_characterDungeon.isOpened) { return; }

			// 終了するまでは更新
			if(_dungeon.isClosed) { return; }

			updateIconStatus(_characterDungeon);
		};

		_released.gameObject.SetActive(false);
	}

	private void setupSecretIcon() {
		destroyUniqueIcon();
		_iconButton.SetActive(true);
		SoundManagerExtension.playSE(
			SingletonBaseWithGameObject<SoundManager>.getInstance(),
			SoundDef.SE_WORLDMAP.WMAP_DUMMY_BOW);

		loadIcon(SECRET_ICON_NAME);

		setDungeonInfo(_dungeon.m.preName, "---F");

		// The secret look holds while the record is opened and the dungeon is only noticed. Any
		// other state re-evaluates it.
		_update = () => {
			if(_characterDungeon == null) { return; }

			// 条件を満たし適性レベルアップしているので
			// 終了まで隠し迷宮として扱う
			if (_characterDungeon.isOpened && _dungeon.isNotice) { return; }

			updateIconStatus(_characterDungeon);
		};

		_released.gameObject.SetActive(false);
	}

	private void setupDungeonIcon() {
		destroyUniqueIcon();
		_iconButton.SetActive(true);
		SoundManagerExtension.playSE(
			SingletonBaseWithGameObject<SoundManager>.getInstance(),
			SoundDef.SE_WORLDMAP.WMAP_DUMMY_BGM);

		var localData = SingletonBase<DataManager>.getInstance().masterLocale;
		var md = _dungeon.m;

		// Once the child exists, it receives the enabled or disabled image that matches the
		// record.
		loadIcon(md.prefabName, () => {
			if (_childIcon != null) {
				_childIcon.setIcon(md, isEnabledDungeon (_characterDungeon));
			}
		});

		var strFloorFormat = localData.get(LocaleDef.WORLD_MAP.DUNGEON_FLOOR).msg;
		var strFloorCount = (md.dispFloorEnabled) ? md.floorCount.ToString() : localData.get(LocaleDef.WORLD_MAP.DUNGEON_FLOOR_UNKNOWN).msg;
		// The locale format receives, as {0}, either floorCount or the unknown-floor message when
		// dispFloorEnabled is false.
		var strFloor = string.Format(strFloorFormat, strFloorCount);

		setDungeonInfo(md.name, strFloor);

		// The dungeon look holds while the record is opened and the dungeon appears. A null record
		// also leaves it unchanged.
		_update = () => {
			if(_characterDungeon == null) { return; }

			if(_characterDungeon.isOpened && _dungeon.isAppear) { return; }

			updateIconStatus(_characterDungeon);
		};

		_released.gameObject.SetActive(false);
	}

	/// <summary>
	/// For hero dungeons, an accepted record counts as enabled too; other dungeons use isEnabled
	/// alone. A null record is never enabled.
	/// </summary>
	private bool isEnabledDungeon(CharacterDungeon characterDungeon) {
		if (characterDungeon == null) {
			return false;
		}
		var enabled = characterDungeon.isEnabled;
		var accepted = characterDungeon.isAccepted;
		var dataManager = SingletonBase<DataManager>.getInstance();
		var dungeonId = characterDungeon.m.dungeonId;
		var isHeroDungeon = dataManager.masterDungeonRequire.isHeroDungeon (dungeonId);
		if (isHeroDungeon) {
			return enabled || accepted;
		}
		return enabled;
	}

	/// <summary>
	/// All checks read the field _dungeon. A marker shows only when the dungeon is visible, the
	/// character is enabled, and the character's dungeon id equals this one.
	/// </summary>
	private bool isDispCharacterIcon(Dungeon dungeon, PlayerCharacter character) {
		var dispAll = _dungeon.isAppear || _dungeon.isNotice;
		if (!dispAll) {
			return false;
		}
		if (!character.enabled) {
			return false;
		}
		// 迷宮同士が重なっていた場合の対策
		if (character.dungeon.dungeonId != _dungeon.m.dungeonId) {
			return false;
		}
		return true;
	}

	private void setDungeonInfo(string dungeonName, string floor) {
		_dungeonName.text = dungeonName;
		_floor.text = floor;
	}

	/// <summary>
	/// Releases any earlier handle first, so only one prefab load is held at a time. The callback
	/// ignores a null prefab, parents the instance under _iconButton, and moves _topObj and
	/// _bottomObj onto the child's anchors before calling onLoaded.
	/// </summary>
	private void loadIcon(string prefabName, Action onLoaded = null) {
		var resourceManager = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (_childIconHdl != null) {
			resourceManager.unload(_childIconHdl);
			_childIconHdl = null;
		}
		_childIconHdl = resourceManager.loadAsync <UnityEngine.GameObject>(
			PathDef.TYPE.PREFAB_WORLD_MAP_DUNGEON_ICON_UNIQUE,
			prefabName,
			(prefab) => {
				var md = _dungeon.m;

				if (prefab == null) { return; }

				var iconObject = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
				Sys.assert(iconObject != null, "Failed Instantiate UniqueDungeonIcon");
				iconObject.transform.SetParent(_iconButton.transform, false);
				_childIcon = iconObject.GetComponent<WorldMapUIIconDungeonUnique>();
				Sys.assert(_childIcon != null, "Failed GetComponent<WorldMapUIIconDungeonUnique>()");

				_topObj.transform.position = _childIcon.topObj.transform.position;
				_bottomObj.transform.position = _childIcon.bottomObj.transform.position;

				if(onLoaded == null) { return; }
				onLoaded();
			}
		);
	}
	#endregion // Private Method
}
