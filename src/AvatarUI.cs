/*
 * Root controller of the avatar screen. onCreatedPrefab captures the local player, its enabled
 * characters and current character, and wires each created sub-panel back to this object. Update
 * runs the task queue that rebuilds the 3D model, and drags rotate the model only while that queue
 * is empty. Character switching and returning to the union base refuse to act while tasks are
 * pending. Accessory state lives in _isAcceOnOff and is applied by editing the current character's
 * accessory list.
 */
using System.Collections.Generic;


using static TaskSystem;
using UnityEngine;

public class AvatarUI : AbstractUIRoot {
    private const uint CLASS_CATEGORY_ALL = 0u;

    [SerializeField]
    AvatarScene _avatarScene = null;
    [SerializeField]
    AvatarCharaController _avatarChara = null;
    [SerializeField]
    Button[] _buttons = null;

    private uint _currentCharaId;   //現在選択中のキャラID
    private uint _enebleCharaCount; //保持キャラ数
    /// <summary>
    /// Parallel to _enableCharacters by position: _charaNoList[i] is the number icon for
    /// _enableCharacters[i], and setCharaId walks both up to _enebleCharaCount.
    /// </summary>
    private AvatarCharaNoIcon[] _charaNoList;
    private AbstractCharacter[] _enableCharacters;
    public uint currentCharaId {
        get {
            return _currentCharaId;
        }
        set {
            _currentCharaId = value;
        }
    }
    public uint enebleCharaCount {
        get {
            return _enebleCharaCount;
        }
        set {
            _enebleCharaCount = value;
        }
    }
    public AvatarCharaNoIcon[] charaNoList {
        get {
            return _charaNoList;
        }
        set {
            _charaNoList = value;
        }
    }
    public AbstractCharacter[] enableCharacters {
        get {
            return _enableCharacters;
        }
        set {
            _enableCharacters = value;
        }
    }

    private Player _player = null;
    public Player player {
        get {
            return _player;
        }
    }

    private IHandle _dragHdl = null;

    /// <summary>
    /// True while either the queue or the center panel still has work, the same conditions under
    /// which setCharaPrev and setCharaNext refuse.
    /// </summary>
    public bool isRunTask {
        get {
            if (!_taskQ.isEmpty) {
                return true;
            }
            if (_centerObject != null && !_centerObject.isTasksEmpty()) {
                return true;
            }
            return false;
        }
    }

    private AvatarUINear2DCenterLeftObject _near2DCenterLeftObject = null;
    private AvatarUINear2DBottomLeftObject _near2DBottomLeftObject = null;
    private AvatarUICenterObject _centerObject = null;
    private AvatarUITopCenterObject _topCenterObject = null;
    private List<IAvatarUIObject> _uiObjects = new List<IAvatarUIObject>();
    private TaskQueue _taskQ = new TaskQueue();

    /// <summary>
    /// Accessory count saved by retainAcce and consumed once by the next setAcceOnOff.
    /// </summary>
    private int _firstPutOnAcceCount = 0;

    /// <summary>
    /// True means the class accessories should be worn; onCreatedPrefab initialises it from the
    /// current character.
    /// </summary>
    private bool _isAcceOnOff = true;
    public bool isAcceOnOff {
        get {
            return _isAcceOnOff;
        }
        set {
            _isAcceOnOff = value;
        }
    }

    public override AbstractMasterUIButtonStateBase.TYPE uiType {
        get {
            return AbstractMasterUIButtonStateBase.TYPE.AVATAR;
        }
    }

    public override void init() {
        base.init();
        // Registers the drag handler whose handle end removes, so init and end are meant to be
        // paired.
        _dragHdl = SingletonBaseWithGameObject<InputReceiver>.getInstance().addCB(InputReceiver.TYPE.SINGLE_DRAG, onDrag);
        _avatarChara.setCameraRect();
    }

    public override void end() {
        _taskQ.forceEnd();
        if (_dragHdl != null) {
            SingletonBaseWithGameObject<InputReceiver>.getInstance().rmCB(_dragHdl);
            _dragHdl = null;
        }
        // end assumes the center panel was created by onCreatedPrefab.
        _centerObject.end();
    }

    /// <summary>
    /// Ready only when every registered sub-panel and the base root report loaded.
    /// </summary>
    public bool isLoaded() {
        foreach(IAvatarUIObject uiObj in _uiObjects) {
            if (!uiObj.isLoaded) {
                return false;
            }
        }
        return base.isLoaded;
    }

    /// <summary>
    /// 組合せ台に戻ります
    /// </summary>
    public bool backUnionBaseIcon() {
        // Refuses only while this root's queue has tasks; the center panel's tasks are not checked
        // here.
        if (!_taskQ.isEmpty) {
            return false;
        }

        // Reapplies the class accessories when they are switched on, then has the center panel
        // queue its class request.
        bool isAcceOnOff = _isAcceOnOff;
        if (isAcceOnOff) {
            setAcce(isAcceOnOff);
        }

        _centerObject.addSetCassRequestTask();
        return true;
    }

    /// <summary>
    /// 組合せ台に戻ります
    /// </summary>
    public void moveToUnionBase() {
        _avatarScene.moveToUnionBase();
    }

    /// <summary>
    /// アクセサリーの装着状況を設定し更新する
    /// </summary>
    public void setAcceOnOff() {
        // Acts as a toggle: accessories count as on when the character currently wears none, so
        // the state flips from what is shown. On the first call, and on the first after
        // retainAcce, the saved count decides instead: a saved count of 2 gives false, the initial
        // count of 0 gives true.
        var avatar = _player.getCurrentPlayerCharacter().avatar;
        _isAcceOnOff = avatar.accessories.Count <= 0;

        if (_firstAcceOnOffFlag) {
            _isAcceOnOff = (_firstPutOnAcceCount <= 0);

            _firstAcceOnOffFlag = false;
            _firstPutOnAcceCount = 0;
        }

        setAcce(_isAcceOnOff);

        // Rebuilds the model with the new accessory list through the queue, then tells the center
        // panel the class has changed.
        var tasks = new Tasks();
        setAvatar(_currentCharaId, tasks);
        _taskQ.add(tasks);

        _centerObject.upIsChangeClass();
    }

    public override void setButtonState(AbstractMasterUIButtonStateBase data) {
        if (data == null) {
            return;
        }

        // The same state is applied to this root's buttons and then to each sub-panel's buttons.
        var stateObj = data as MasterClassChangeUIButtonState;
        setButtonState(stateObj, _buttons);
        foreach (var uiObj in _uiObjects) {
            setButtonState(stateObj, uiObj.buttons);
        }
    }

    public override void setButtonSelectionIcon(
        AbstractMasterUIButtonStateBase data, System.Action<CommonSelectionTargetIcon> onEnd
    ) {
        instantiateSelectionIcons(data as MasterClassChangeUIButtonState, _buttons, onEnd);
        foreach (var uiObj in _uiObjects) {
            instantiateSelectionIcons(data as MasterClassChangeUIButtonState, uiObj.buttons, onEnd);
        }
    }

    /// <summary>
    /// キャラの情報を設定し更新する
    /// </summary>
    public void setCharaInfo(Tasks tasks, uint charaId) {
        // Selection highlight and current id are set before the model load is queued into the
        // caller's tasks.
        setCharaId(charaId);
        setAvatar(charaId, tasks);
    }

    /// <summary>
    /// アバターの見た目を設定する
    /// </summary>
    public void setAvatar(uint charaId, Tasks tasks) {
        PlayerCharacter chara = _player.getPlayerCharacter(charaId);
        _avatarChara.addAvatarSetTasks(tasks, chara);
    }

    /// <summary>
    /// アバターのIDを設定する
    /// </summary>
    public void setCharaId(uint charId) {
        // Highlights the icon whose character matches charId and clears the rest; the id is then
        // stored on the player even when no enabled character matches.
        for (uint i = 0; i < _enebleCharaCount; i++) {
            AbstractCharacter character = _enableCharacters[i];
            if (character.characterId == charId) {
                _charaNoList[i].select();
            } else {
                _charaNoList[i].unselect();
            }
        }

        _player.setCurrentCharacterId(charId);

    }

    /// <summary>
    /// アクセの見た目を設定する
    /// </summary>
    /// <param name="isAcceOnOff">アクセの装着状態</param>
    public void setAcce(bool isAcceOnOff) {
        // Clears the list first, so afterwards it holds exactly the class accessories when
        // isAcceOnOff is true, and none when it is false or the class has none.
        removeAllAcce();

        var avatar = _player.getCurrentPlayerCharacter().avatar;
        if (!avatar.classInfo.isExistsAcce) {
            return;
        }

        var master = DataManager.getInstance().masterAvatar;
        foreach (var id in avatar.classInfo.acceIds) {
            var acce = master.getAcce(id);
            if (isAcceOnOff) {
                if (!avatar.accessories.Contains(acce)) {
                    avatar.accessories.Add(acce);
                }
            } else {
                if (avatar.accessories.Contains(acce)) {
                    avatar.accessories.Remove(acce);
                }
            }
        }
    }

    /// <summary>
    /// アクセの見た目をリセットします
    /// </summary>
    public void removeAllAcce() {
       var avatar = _player.getCurrentPlayerCharacter().avatar;

       if (avatar.accessories.Count <= 0) {
           return;
       }

       // Removes from a copy so the live list is not changed while being enumerated.
       var removeAcceList = new MasterAvatarAccessory[avatar.accessories.Count];
       avatar.accessories.CopyTo(removeAcceList, 0);

       foreach (var acce in removeAcceList) {
           if (avatar.accessories.Contains(acce)) {
               avatar.accessories.Remove(acce);
           }
       }
    }

    /// <summary>
    /// True until setAcceOnOff first runs and set again by retainAcce, making the next toggle read
    /// _firstPutOnAcceCount instead of the live list.
    /// </summary>
    bool _firstAcceOnOffFlag = true;
    /// <summary>
    /// Records the worn count only when it is above zero, so the next setAcceOnOff resolves to
    /// false (accessories off).
    /// </summary>
    public void retainAcce() {
        var avatar = _player.getCurrentPlayerCharacter().avatar;

        if (avatar.accessories.Count <= 0) {
            return;
        }

        _firstAcceOnOffFlag = true;
        _firstPutOnAcceCount = avatar.accessories.Count;
    }

    /// <summary>
    /// ひとつ前のキャラ
    /// </summary>
    public bool setCharaPrev() {
        // Calls getPreCharacterId for i from the current id down to 1 (current id 3 tries 3, 2,
        // 1), taking the first id whose character has no dungeon in play; uint.MaxValue marks both
        // no predecessor and no candidate found, and either returns false.
        uint tmpId = uint.MaxValue;
        for (uint i = _currentCharaId; i > 0; --i) {
            uint id = _player.getPreCharacterId(i);
            if (id == uint.MaxValue) {
                return false;
            }
            if (!_player.getCharacter(id).dungeon.isPlaying) {
                tmpId = id;
                break;
            }
        }
        if(tmpId == uint.MaxValue) {
            return false;
        }

        // Checked after the search, so a busy queue still rejects the switch even when a candidate
        // exists.
        if (!_taskQ.isEmpty) {
            return false;
        }

        if (!_centerObject.isTasksEmpty()) {
            return false;
        }

        // Only after every check passes are the panels and the accessory button refreshed for the
        // new id.
        _currentCharaId = tmpId;
        updateCharaInfo();
        setAcceButtonInfo();
        return true;
    }

    /// <summary>
    /// 次のキャラ
    /// </summary>
    public bool setCharaNext() {
        uint tmpId = uint.MaxValue;
        // Mirrors setCharaPrev upward: getNextCharacterId is called for i from the current id up
        // to _enebleCharaCount - 2, so with 4 enabled characters and current id 1 it tries i = 1
        // and 2.
        for (uint i = _currentCharaId; i < _enebleCharaCount - 1; ++i) {
            uint id = _player.getNextCharacterId(i);
            if (id == uint.MaxValue) {
                return false;
            }
            if (!_player.getCharacter(id).dungeon.isPlaying) {
                tmpId = id;
                break;
            }
        }
        if (tmpId == uint.MaxValue) {
            return false;
        }

        if (!_taskQ.isEmpty) {
            return false;
        }

        if (!_centerObject.isTasksEmpty()) {
            return false;
        }
        
        _currentCharaId = tmpId;
        updateCharaInfo();
        setAcceButtonInfo();
        return true;
    }

    /// <summary>
    /// アバターのスキル情報を設定する
    /// </summary>
    /// <param name="classInfo"></param>
    public void setAvatarSkill(MasterClass classInfo) {
        _near2DBottomLeftObject.setAvatarSkill(classInfo);
    }

    /// <summary>
    /// アクセの情報を設定する
    /// </summary>
    public void setAcceButtonInfo() {
        _near2DBottomLeftObject.setAcceButtonInfo();
    }

    protected override void Start() {
        base.Start();
        Sys.assert(_avatarScene != null, "AvatarScene is null.");
        Sys.assert(_buttons != null, "buttons is null.");
    }

    /// <summary>
    /// The queue advances once per frame, so model rebuilds queued by setAcceOnOff run from here.
    /// </summary>
    protected override void Update() {
        base.Update();
        _taskQ.execute();
        if(_centerObject != null) {
            _centerObject.controllLoadingIcon();
        }
    }

    /// <summary>
    /// Runs for each created sub-prefab: player data is re-read on every call, and the prefab is
    /// matched against each panel type it implements and initialised with this root.
    /// </summary>
    protected override void onCreatedPrefab(PrefabCreateParam prefabParam, AbstractPrefab go) {
        _player = DataManager.getInstance().player.getMine();
        _enebleCharaCount = _player.getEnableCharaCount();
        _currentCharaId = _player.getCurrentPlayerCharacter().characterId;
        _enableCharacters = _player.getEnableCharacters().ToArray();
        // Sized to the enabled count but not filled here, while setCharaId indexes every entry.
        _charaNoList = new AvatarCharaNoIcon[_enebleCharaCount];

        PlayerCharacter chara = _player.getCurrentPlayerCharacter();
        _isAcceOnOff = chara.isAcceOnOff();

        IAvatarUIObject iobj = go as IAvatarUIObject;
        if (iobj != null) {
            _uiObjects.Add(iobj);
        }

        var oj_n2d_c_l = go as AvatarUINear2DCenterLeftObject;
        if (oj_n2d_c_l != null) {
            _near2DCenterLeftObject = oj_n2d_c_l;
            _near2DCenterLeftObject.init(this);
        }

        var oj_n2d_b_l = go as AvatarUINear2DBottomLeftObject;
        if (oj_n2d_b_l != null) {
            _near2DBottomLeftObject = oj_n2d_b_l;
            _near2DBottomLeftObject.init(this);
        }

        var oj_c = go as AvatarUICenterObject;
        if (oj_c != null) {
            _centerObject = oj_c;
            _centerObject.init(this);
        }

        var oj_t_c = go as AvatarUITopCenterObject;
        if (oj_t_c != null) {
            _topCenterObject = oj_t_c;
            _topCenterObject.init(this);
        }

    }

    /// <summary>
    /// 画面の情報を更新する
    /// </summary>
    public void updateCharaInfo() {
        // Needs the center, center-left and bottom-left panels to exist; the center panel also
        // rebuilds its avatar scroll view and resets its filters.
        _centerObject.setCharaInfo(_currentCharaId);
        _near2DCenterLeftObject.setCharaname();
        var playerChar = _player.getPlayerCharacter(_currentCharaId);
        var avatarClass = playerChar.avatar.classInfo;
        _centerObject.changeAvatarScrollView(playerChar);
        _centerObject.resetFilterSettings();
        _near2DBottomLeftObject.setAvatarSkill(avatarClass);
    }

    /// <summary>
    /// Drags are ignored while the queue has tasks; only the delta's x component affects the
    /// rotation.
    /// </summary>
    void onDrag(object arg) {
        if (!_taskQ.isEmpty) {
            return;
        }
        Vector3 delta = (Vector3)((InputReceiver.DragArg)arg).delta;
        _avatarChara.setRotate(delta);
    }

    /// <summary>
    /// Serializable pairing of a state-button key with its UI button, used by setButtonState and
    /// setButtonSelectionIcon.
    /// </summary>
    [System.Serializable]
    public class Button : IButton<MasterClassChangeUIButtonState.BUTTON> {
        [SerializeField]
        MasterClassChangeUIButtonState.BUTTON _key;
        [SerializeField]
        UIButtonCustom _button = null;

        public MasterClassChangeUIButtonState.BUTTON key {
            get {
                return _key;
            }
        }

        public UIButtonCustom button {
            get {
                return _button;
            }
        }
    }

    public interface IAvatarIcon {
        UnityEngine.Texture charaIcon { get; }
    }
}
