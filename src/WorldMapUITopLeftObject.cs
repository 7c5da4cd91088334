/*
 * Drives the world map's top-left UI: the character placement icons, the player character icon and
 * name, and the character select dialog. Clicks go through UIInteractionUtils, with a sound for
 * each outcome, and the list and icon clicks are refused while the WorldMapUI passed to init has
 * tasks. init must run before any click handler, since each of them reads _ui. Update advances the
 * task queue every frame, and end force-ends that queue and then ends the dialog.
 */
using UnityEngine;

public class WorldMapUITopLeftObject : AbstractWorldMapUIObject
{
    [SerializeField]
    private UnityEngine.GameObject[] _characterIcons;       // キャラクター配置用オブジェクト配列.

    [SerializeField]
    private UITexture _charaIcon;           // プレイヤーキャラアイコン.

    [SerializeField]
    private CommonDialogCharacterSelect _commonDialogCharaSelect;       // プレイヤーキャラ選択UI.

    [SerializeField]
    private UILabel _labelCharacterId;      // キャラクター名表示.

    [SerializeField]
    private UnityEngine.GameObject[] _uiObjs;

    //----------------------------------

    // 上UIヘッダー.
    private WorldMapUI _ui;
    private TaskQueue _taskQ = new TaskQueue();


    //-- プロパティ
    //-- ダイアログ表示用プロパティ.
    public CommonDialogCharacterSelect commonDialogCharaSelect
    {
        get { return _commonDialogCharaSelect; }
    }

    public void init(WorldMapUI ui)
    {
        // Only these two serialized references are asserted here.
        Sys.assert(_characterIcons != null, "characterIcons is null.");
        Sys.assert(_charaIcon != null, "charaIcon is null.");

        _ui = ui;
    }

    public override void end()
    {
        base.end();
        // The queued tasks are force-ended after the base cleanup and before the dialog is ended.
        _taskQ.forceEnd();

        // ダイアログ破棄.
        _commonDialogCharaSelect.end();
    }

    public void onClickUnionBaseIcon()
    {
        UIInteractionUtils.clickButtonProc(() =>
        {
            // No callbacks are passed, so what the click does rests on WorldMapUI; its return
            // value is what clickButtonProc judges.
            return _ui.onClickUnionBaseIcon();
        },
                                           successCB: null, failCB: null,
                                           successSE: SoundDef.SE_WORLDMAP.JUMP_TO_UNIONBASE,
                                           failSE: SoundDef.SE_COMMON.DECIDE,
                                           disabledSE: SoundDef.SE_COMMON.DECIDE);
    }

    //-- キャラ情報ボタン.
    public void onClickCharacterListOpen()
    {
        UIInteractionUtils.clickIconButtonProc(
            () => {
            // Guard: the list is opened only while the WorldMapUI has no pending tasks.
            return !_ui.hasTasks;
        }, () => {
            _commonDialogCharaSelect.characterListOpen();
        },

        successSE: SoundDef.SE_COMMON.OPEN,
        failSE: SoundDef.SE_COMMON.DECIDE,
        disabledSE: SoundDef.SE_COMMON.DECIDE);
    }

    //-- 所属クラン変更画面を閉じる.
    public void onClickCharacterListClose()
    {
        UIInteractionUtils.clickCancelButtonProc(
            () => {
            // Same guard as opening: closing is refused while the WorldMapUI has pending tasks.
            return !_ui.hasTasks;
        }, () => {
            _commonDialogCharaSelect.characterListClose();
        },

        successSE: SoundDef.SE_COMMON.CANCEL,
        failSE: SoundDef.SE_COMMON.DECIDE,
        disabledSE: SoundDef.SE_COMMON.DECIDE);
    }

    //-- キャラクターアイコンクリック時点.
    public void onClickCharacterIcon()
    {
        UIInteractionUtils.clickSwitchButtonProc(
            () => {
            // The outcome comes from clickStateCharacterIcon, which can yield true, false or null.
            return clickStateCharacterIcon();
        },
           successCB: null,
           successSE: SoundDef.SE_COMMON.OPEN,
           failSE: SoundDef.SE_COMMON.CANCEL,
           disabledSE: SoundDef.SE_COMMON.DECIDE);
    }

    //-- セッター
    public void setCharaIcon(Texture texture)
    {
        _charaIcon.mainTexture = texture;
    }

    public void setCharaName(string text)
    {
        _labelCharacterId.text = text;
    }

    public void setUiDisp(bool enabled)
    {
        // _uiObjs must be non-null; an empty array changes nothing.
        foreach(var obj in _uiObjs)
        {
            obj.SetActive(enabled);
        }
    }


    public override void setParam(AbstractPrefabParam prefabParam)
    {
        // A null param or one of another type leaves the position unchanged.
        WorldMapUITopLeftObjectParam param = prefabParam as WorldMapUITopLeftObjectParam;
        if (param == null)
        {
            return;
        }

        transform.localPosition = param.localPosition;
    }

    //-- キャラクター配置.
    public void setCharacterPlace()
    {
        // Player data is read fresh on each call, so this has to be called again after the
        // characters change.
        var mine = SingletonBase<DataManager>.getInstance().player.getMine();

        // Five slots are fixed here, so _characterIcons needs at least five entries or the
        // indexing throws.
        for (uint num = 0; num < 5; ++num)
        {
            var character = mine.getPlayerCharacter(num);
            // An icon shows only for an enabled character whose dungeonId is 0; for example, an
            // enabled character with dungeonId 3 has its icon hidden.
            _characterIcons[num].SetActive(character.enabled && character.dungeon.dungeonId == 0);
        }
    }

    // Use this for initialization
    protected override void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Queued tasks advance once per frame from here.
        _taskQ.execute();
    }

    void Destroy()
    {
        end();
    }

    //-------
    //  クリック系の返答処理.
    //-------
    // キャラクターアイコンクリック.
    bool? clickStateCharacterIcon()
    {
        // Returning null while tasks are pending lets the caller tell a blocked click apart from
        // the dialog's true or false answer.
        if (_ui.hasTasks)
        {
            return null;
        }

        return _commonDialogCharaSelect.onClickCharacterIcon();
    }

}

public class WorldMapUITopLeftObjectParam : AbstractPrefabParam
{

}
