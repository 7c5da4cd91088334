/*
 * Scene root for the notice screen. Once the UI layer has loaded, it starts NoticeUI. It then
 * polls each frame until the UI reports isInit, applies the player's stored button state and opens
 * the section. It also provides the move back to the world map used by the back button.
 */
using UnityEngine;


/*
 *  お知らせ画面のレイアウトを扱うシーンクラス
 *  
 */
public class NoticeScene : GameSceneRoot
{
    [SerializeField] NoticeUI _ui = null;

    TaskQueue _taskQ = new TaskQueue();

    public override CameraManager.LAYER listenLayer { get { return CameraManager.LAYER.FAR_2D; } }

    public override void onSceneStartAfterUiLoaded(AbstractSceneParam param)
    {
        base.onSceneStartAfterUiLoaded(param);

        _ui.init();
        // The task is checked from Update through _taskQ.execute, so the button state and
        // openSection wait until NoticeUI has left its INIT state.
        _taskQ.add(
            new Task(
                null,
                () => { return (_ui.isInit) ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.ING; },
                () =>
                {
                    var dataMng = DataManager.getInstance();
                    var player = dataMng.player.getMine();
                    var state = player.playerUIState.getUIState(_ui.uiType);
                    _ui.setButtonState(state);
                    SectionManager.getInstance().openSection();
                }
            )
        );
    }

    public override void onSceneEnd()
    {
        base.onSceneEnd();
    }

    /// <summary>
    /// Requests a section move to the WorldMap scene with a world-map entry API request in the
    /// parameters, and returns true with no condition so the back click counts as handled.
    /// </summary>
    public bool moveToWorldMap()
    {
        var apiEntry = NetworkApiUtils.createApiWorldMapEntry(URLSchemeManager.getInstance());
        var param = new SectionManager.SectionParam();
        param.networkApi = apiEntry;
        param.nextSceneName = "WorldMap";
        SectionManager.getInstance().moveSection(param);
        return true;
    }

    protected override void Start()
    {
        base.Start();

        Sys.assert(_ui != null, "ui is null.");
    }

    protected override void Update()
    {
        base.Update();

        _taskQ.execute();
    }
}
