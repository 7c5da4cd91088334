/*
 * Shows a toggleable list of character icons that lets the player pick the active character. init
 * records the current character id and loads the icon prefab asynchronously. When the load
 * finishes, five icons are instantiated into a grid, and the one matching the current character is
 * highlighted. Tapping a disabled character queues a "cannot use" dialog on a task queue that
 * Update drains. Tapping an enabled one calls the caller's handler, which can move the highlight.
 * end unloads the icon prefab.
 */
using System;
using UnityEngine;

public class CommonDialogCharacterSelectParam : AbstractPrefabParam
{
    [SerializeField]
    private bool _defaultActive = true;
    public bool defaultActive { get { return _defaultActive; } }
}

public class CommonDialogCharacterSelect : AbstractPrefab, IGameMainCockpitPrefab
{
    private const string PREFAB_NAME_ICON_CHARA = "IconCharacter";

    [SerializeField]
    private TweenersPlayer _characterList;

    [SerializeField]
    private UIGrid _characterListGrid;

    [SerializeField]
    private UISprite _characterListFrame;

    /// <summary>
    /// Used directly as an index into _characterIconList, so it relies on each icon's character id
    /// being its slot index, which setCharacterIcon assigns.
    /// </summary>
    private uint _curSelectedCharacterId = 0;

    /// <summary>
    /// Stays null until the async prefab load completes.
    /// </summary>
    private CommonDialogCharacterSelectIcon[] _characterIconList = null;

    // キャラクターアイコンタップ時の挙動
    private Func<CommonDialogCharacterSelectIcon, Action<uint>, bool> _onClickCharacterIcon = null;

    // アイコンプレハブのハンドル
    private IHandle _characterIconHdl = null;

    // キャラ変更タスク用変数
    private TaskQueue _taskQ = new TaskQueue();

    public GameMainCockpit.Button[] gameMainCockpitButtons { get { return null; } }

    public void init(Func<CommonDialogCharacterSelectIcon, Action<uint>, bool> onClickCharacterIcon, Action<CommonDialogCharacterSelectIcon> onInit = null)
    {
        Sys.assert(_characterList != null, "TweenersPlayer is null.");
        // Only sets the index that the highlight-move callback clears. The initial highlight in
        // setCharacterIcon is read separately from getCurrentPlayerCharacter.
        _curSelectedCharacterId = SingletonBase<DataManager>.getInstance().player.getMine().currentCharacterId;
        setCharacterIcon(onClickCharacterIcon, onInit);
    }

    public override void end()
    {
        var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        // Returns without doing anything when there is no resource manager or no load handle.
        // Clearing the handle makes a second end a no-op.
        if (resMgr == null) return;

        if (_characterIconHdl == null) return;
        resMgr.unload(_characterIconHdl);
        _characterIconHdl = null;
    }

    public void characterListOpen()
    {
        _characterList.gameObject.SetActive(true); //キャラクター一覧を表示する
        _characterListFrame.ResizeCollider();
        _characterList.playStartTweenerList();
        // Refreshes every icon's labels each time the list opens, so they show current character
        // data.
        foreach (var icon in _characterIconList)
        {
            icon.updateStatus();
        }
    }

    public void characterListClose()
    {
        // Clears earlier handlers so repeated closes don't stack deactivate delegates. The list is
        // hidden only after the end tween finishes.
        _characterList.onEndTweenerFinished.Clear();
        _characterList.onEndTweenerFinished.Add(new EventDelegate(delegate()
        {
            _characterList.gameObject.SetActive(false);
        }));
        _characterList.playEndTweenerList();
    }

    public bool onClickCharacterIcon()
    {
        // Toggles the list. It returns true when the list is opened and false when it is closed.
        if(_characterList.gameObject.activeSelf)
        {
            characterListClose();
            return false;
        }
        characterListOpen();
        return true;
    }

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        var param = prefabParam as CommonDialogCharacterSelectParam;
        // A param of any other type is ignored.
        if(param == null)
        {
            return;
        }
        base.transform.localPosition = param.localPosition;
        this.gameObject.SetActive(param.defaultActive);
    }

    #region MonoBehavior

    private void Start()
    {
        Sys.assert(_characterList != null, "characterList is null.");
        Sys.assert(_characterListGrid != null, "characterListGrid is null.");
        Sys.assert(_characterListFrame != null, "characterListFrame is null.");
    }

    private void Update()
    {
        // Drains queued tasks once per frame. The cannot-use dialog added by
        // checkChangeCharacterEnable is run from here.
        _taskQ.execute();
    }
    #endregion

    #region Privaet Methods
    private void setCharacterIcon(Func<CommonDialogCharacterSelectIcon, Action<uint>, bool> onClickCharacterIcon, Action<CommonDialogCharacterSelectIcon> onInit = null)
    {
        var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        _characterIconHdl = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.UI, PREFAB_NAME_ICON_CHARA, delegate (GameObject prefab)
        {
            if(prefab == null)
            {
                return;
            }
            Sys.assert(prefab != null, "Load Error DungeonIcon Prefab.");
            _onClickCharacterIcon = onClickCharacterIcon;

            int characterListNum = 5;
            _characterIconList = new CommonDialogCharacterSelectIcon[characterListNum];
            // Removes five cells' width and adds characterListNum cells. With 5 the width is
            // unchanged; with 3 it would shrink by two cell widths.
            _characterListFrame.width = _characterListFrame.width - (int)(_characterListGrid.cellWidth * 5) + (int)(_characterListGrid.cellWidth * characterListNum);

            uint curCharacterId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().characterId;
            for (uint i = 0; i < characterListNum; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                var item = go.GetComponent<CommonDialogCharacterSelectIcon>();
                item.selected = false;
                _characterIconList[i] = item;
                item.init(_characterListGrid.gameObject, i, onClickCharacterListIcon, onInit);
                // The loop index doubles as the character id, so the icon at index curCharacterId
                // is the one highlighted.
                item.selected = curCharacterId == i;
            }
            // Asks the grid to lay out the newly parented icons.
            _characterListGrid.repositionNow = true;
        }
        , ResourceManager.IMPORTANCE.INITIAL, NetworkRequest.PRIORITY.HIGH);
    }

    //　キャラクターアイコン押下時の挙動
    private bool onClickCharacterListIcon(CommonDialogCharacterSelectIcon iconCharacter)
    {
        // Disabled characters are rejected before the caller's handler is consulted.
        if (!checkChangeCharacterEnable(iconCharacter.characterId)) { return false; }
        // The handler receives an Action<uint> that moves the highlight if it is invoked. The id
        // argument is ignored; the tapped icon's own characterId becomes the new selection.
        return _onClickCharacterIcon(iconCharacter, (uint id) =>
        {
            Sys.assert(_characterIconList != null, "CharacterIconList is null.");
            _characterIconList[_curSelectedCharacterId].selected = false;
            _curSelectedCharacterId = iconCharacter.characterId;
            _characterIconList[_curSelectedCharacterId].selected = true;
        });
    }

    //　選択しているキャラが装備不可だったらダイアログを出す
    private bool checkChangeCharacterEnable(uint characterId)
    {
        var character = SingletonBase<DataManager>.getInstance().player.getMine().getPlayerCharacter(characterId);
        // An enabled character returns true. Otherwise the result is always false, whether or not
        // a dialog was queued.
        if (character.enabled) { return true; }
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        if (!addDispDontChangeCharacterDialog(tasks, character)) { return false; }
        _taskQ.add(tasks);
        return false;
    }

    //　キャラクター装備不可ダイアログ
    private bool addDispDontChangeCharacterDialog(TaskSystem.Tasks tasks, PlayerCharacter character)
    {
        // Only queues the dialog when nothing else is pending, so repeated taps don't stack
        // several copies.
        if (!_taskQ.isEmpty) { return false; }
        var msgMaster = SingletonBase<DataManager>.getInstance().masterLocale;

        var param = new CommonDialogSingleButtonParam();
        param.titleLabel = msgMaster.get(LocaleDef.COMMON.cannotUseTitle).msg;
        param.contentLabel = msgMaster.get(LocaleDef.COMMON.cannotUseMessage).msg;
        param.button.label = msgMaster.get(LocaleDef.COMMON.ok).msg;

        tasks.Add(new GameMainWaitDialogTask(param));
        return true;
    }
    #endregion
}
