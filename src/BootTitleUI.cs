/*
 * Initialises the title controller with its idle state and wires state callbacks back to the
 * scene. Leaving LOAD switches the next scene to the world map if the own player has an enabled
 * character, and entering TAKE_OVER always switches it. Entering FINISH calls the scene's
 * moveSection.
 */
using UnityEngine;

/// <summary>
/// タイトルUI.
/// </summary>
public class BootTitleUI : AbstractPrefab {

    [SerializeField]
    TitleController _titleCtrl;

    BootTitleScene _titleScene;

    public void init(bool isStartUp, BootTitleScene bootTitleScene, TitleController.STATE idleNext) {
        // 初期化
        base.init();
        _titleScene = bootTitleScene;

        _titleCtrl.init(idleNext);

        _titleCtrl.setExitCallback(TitleController.STATE.LOAD, () => {
            DataManager dm = DataManager.getInstance();
            if(dm.player.getMine() != null && dm.player.getMine().getEnableCharaCount() > 0) {
                // ワールドマップへの遷移予定に変更
                _titleScene.changeToNextSceneWorldMap();
            }
        });
        _titleCtrl.setEntryCallback(TitleController.STATE.FINISH, _titleScene.moveSection);
        _titleCtrl.setEntryCallback(TitleController.STATE.TAKE_OVER, _titleScene.changeToNextSceneWorldMap);
    }

    public override void end() {
        base.end();
        _titleCtrl.end();
    }

    // Use this for initialization
    void Start () {
	
	}
}
