/*
 * Runs the avatar screen scene: once the UI has loaded it initializes the AvatarUI, applies the
 * local player's stored button state to it, pushes the scene BGM and opens the section. On scene
 * end it pops that BGM and ends the UI, and moveToUnionBase hands a scene switch over to
 * SectionManager.
 */
using UnityEngine;


/// <summary>
/// アバター画面シーン.
/// </summary>
public class AvatarScene : GameSceneRoot
{
    [SerializeField]
    private AvatarUI _avatarUI = null;

    // UIのレイヤ.
    public override CameraManager.LAYER listenLayer
    { get { return CameraManager.LAYER.FAR_2D; } }

    /// <summary>
    /// UIが読み込みされた後に呼ばれ、シーンが開始された時に呼ばれるメソッド.
    /// </summary>
    /// <param name="param">シーンパラメータ.</param>
    public override void onSceneStartAfterUiLoaded(AbstractSceneParam param)
    {
        base.onSceneStartAfterUiLoaded(param);

        // 初期化.
        _avatarUI.init();
        var dataMng = SingletonBase<DataManager>.getInstance();
        Player playerData = dataMng.player.getMine();
        // The state is looked up by this UI's own uiType, so each UI type keeps its own stored
        // value.
        uint state = playerData.playerUIState.getUIState(_avatarUI.uiType);
        _avatarUI.setButtonState(state);

        // BGM.
        SingletonBaseWithGameObject<SoundManager>.getInstance().pushBGM(SoundDef.BGM.RANKERS_UNION_1);

        // Opening the section comes last, after the UI, its button state and the BGM are set up.
        SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
    }

    /// <summary>
    /// シーンが終了する時に呼ばれるメソッド.
    /// </summary>
    public override void onSceneEnd()
    {
        // Pops the BGM pushed at scene start, keeping the push and pop paired.
        SingletonBaseWithGameObject<SoundManager>.getInstance().popBGM();

        base.onSceneEnd();

        // 終了.
        _avatarUI.end();
    }

    /// <summary>
    /// ランカーズユニオンベースシーンに移動.
    /// </summary>
    public void moveToUnionBase()
    {
        // セクションパラメータ初期化.
        SectionManager.SectionParam param = new SectionManager.SectionParam();
        param.nextSceneName = "RankersUnionBase";
        // Asks SectionManager to save as part of this move.
        param.isSave = true;

        // 移動.
        SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection(param);
    }

    /// <summary>
    /// 開始.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // アバターUIのアサート.
        Sys.assert(_avatarUI != null, "Avatar UI is null.");
    }
}
