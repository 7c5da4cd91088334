/*
 * Wraps the title UI prefab for the boot title phase. load() starts the prefab loader, and
 * onCreatedPrefab keeps a created prefab when it is a BootTitleUI. isLoaded is true only once both
 * the base prefab and the loader have finished, so init and end, which forward to the stored UI,
 * must run after loading.
 */
using UnityEngine;

/// <summary>
/// ブート後のタイトルフェーズの処理
/// </summary>
public class BootTitle : AbstractPrefab
{
	[SerializeField]
	BootTitleScene _titleScene;
    [SerializeField]
    PrefabLoader _prefabLoader;

    BootTitleUI _title;

    public override bool isLoaded {
        get {
            return base.isLoaded && _prefabLoader.isLoaded;
        }
    }

    /// <summary>
    /// 読込開始.
    /// </summary>
    public void load()
    {
        _prefabLoader.load();
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void init(bool isStartUp, TitleController.STATE idleNext)
    {
        _title.init(isStartUp, _titleScene, idleNext);
    }

    public override void onCreatedPrefab(AbstractPrefab obj) {
        base.onCreatedPrefab(obj);
        // A created prefab that is not a BootTitleUI casts to null here, and initUiObj ignores it,
        // leaving _title unchanged.
        initUiObj(obj as BootTitleUI);
    }

    /// <summary>
    /// 終了処理.
    /// </summary>
    public override void end()
    {
        base.end();
        _title.end();
    }

    // =========================================================
    // private methods.
    // =========================================================
    // Use this for initialization
    void Start()
    {

    }

    private void initUiObj(BootTitleUI bootTitleUi) {
        if(bootTitleUi == null) {
            return;
        }
        _title = bootTitleUi;
    }
}
