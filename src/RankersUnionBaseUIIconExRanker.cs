/*
 * Icon for an ex-ranker unit. It shows the unit's name, replaced by an undisclosed-info text until
 * a linked tutorial step is complete, and a sprite picked by the unit's type.
 */
using System.Collections;
using UnityEngine;

public class RankersUnionBaseUIIconExRanker : AbstractRankersUnionBaseUIIcon {
    /// <summary>
    /// Sprite names per unit type. init asserts the type has an entry here.
    /// </summary>
    private static readonly Hashtable ICON_NAMES = new Hashtable() {
        {RankersUnionBaseExRankerUnit.TYPE.TUTORIAL, "omega_icon_tutorial_tutori_01"},
        {RankersUnionBaseExRankerUnit.TYPE.STORY, "omega_icon_tutorial_story_01"},
        {RankersUnionBaseExRankerUnit.TYPE.TIPS, "omega_icon_tutorial_tips_01"},
    };
    /// <summary>
    /// Links ex-ranker ids 1 to 5 to the tutorial that reveals that ranker's name. Ids missing from
    /// this table are never masked.
    /// </summary>
    private static readonly Hashtable TUTORIAL_CHECK = new Hashtable() {
        {1u, TutorialDef.ID.RANKERS_ICON_CHECK1},
        {2u, TutorialDef.ID.RANKERS_ICON_CHECK2},
        {3u, TutorialDef.ID.RANKERS_ICON_CHECK3},
        {4u, TutorialDef.ID.RANKERSICON_CHECK4},
        {5u, TutorialDef.ID.RANKERS_ICON_CHECK5},
    };
    [SerializeField] private UILabel _name;
    [SerializeField] private UISprite _icon;
    private RankersUnionBaseExRankerUnit _exRanker;
    private RankersUnionBaseExRankerUnit.TYPE _type;

    public override void updateDisp() {
        var dataMgr = SingletonBase<DataManager>.getInstance();
        var nameval = this._exRanker.exRanker.name;
        var exrankerId = this._exRanker.exRanker.id;
        // Example: id 3 with RANKERS_ICON_CHECK3 not complete shows the undisclosed text, while id
        // 6 is not in the table and shows its real name.
        if (TUTORIAL_CHECK.ContainsKey(exrankerId) && !dataMgr.player.getMine().playerTutorialState.isComplete((TutorialDef.ID)TUTORIAL_CHECK[exrankerId])) {
            nameval = dataMgr.masterLocale.get(LocaleDef.COMMON.RUNION_UNDISCLOSURED_INFO_A).msg;
        }
        this._name.text = nameval;
        this._icon.spriteName = ICON_NAMES[this._type] as string;
    }

    /// <summary>
    /// The type is checked before base init. updateDisp runs last, after both fields are set,
    /// because it reads them.
    /// </summary>
    public void init(RankersUnionBaseExRankerUnit exRankerUnit, Transform parent, RankersUnionBaseCamera cameraCtrl, RankersUnionBaseExRankerUnit.TYPE type) {
        Sys.assert(ICON_NAMES.ContainsKey(type), "unknown icon type " + type + ".");
        base.init(exRankerUnit.obj, parent, cameraCtrl);
        this._exRanker = exRankerUnit;
        this._type = type;
        this.updateDisp();
    }

    protected override void Start() {
        Sys.assert(this._name != null, "name is null.");
        Sys.assert(this._icon != null, "icon is null.");
    }
}
