/*
 * Fills a dialog with one character's details from its param: the avatar icon, id, level, name,
 * class icon and name, a place text and a class-grade prefab. initDialog asserts that every
 * serialized reference is set and then calls updateView once. The place comes from the dungeon
 * master when the character is in a dungeon, and from a locale message otherwise. The decide
 * button closes the dialog and routes the param's decide action through close.
 */
using UnityEngine;
using System.Collections;

public class ClanIdResultDialog : AbstractDialog<ClanIdResultDialogParam>
{
    [SerializeField]
    UITexture _icon;

    [SerializeField]
    UILabel _id;

    [SerializeField]
    UILabel _level;

    [SerializeField]
    UILabel _name;

    [SerializeField]
    ClassImage _classIcon;

    [SerializeField]
    UILabel _className;

    [SerializeField]
    UILabel _place;

    [SerializeField]
    Transform _gradeParent;

    [SerializeField]
    RankingGradeIcon.DISP_TYPE _dispType = RankingGradeIcon.DISP_TYPE.NORMAL;

    /// <summary>
    /// The decide action is not called here. It is handed to close as its callback, so it runs
    /// through close's own completion path.
    /// </summary>
    public void onClickDecide()
    {
        UIInteractionUtils.clickDecideButtonProc(
            () => close(() => { this.callCallback(base.param.decide); })
        );
    }

#region Dialog
    protected override IEnumerator initDialog()
    {
        Sys.assert(_icon != null, "icon is null.");
        Sys.assert(_id != null, "id is null.");
        Sys.assert(_level != null, "level is null.");
        Sys.assert(_name != null, "name is null.");
        Sys.assert(_classIcon != null, "classIcon is null.");
        Sys.assert(_className != null, "className is null.");
        Sys.assert(_place != null, "place is null.");
        Sys.assert(_gradeParent != null, "gradeParent is null.");
        updateView();
        yield break;
    }

#endregion

#region Updater
    void updateView()
    {
        var c = base.param.character;
        var classInfo = c.avatar.classInfo;
        var aim = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
        // The icon texture arrives through a callback from AvatarIconManager, so it can be set
        // after the labels below are already filled.
        aim.create(c, tex => { _icon.mainTexture = tex; });
        _id.text = c.dispCharaId.ToString();
        _level.text = c.level.ToString();
        _name.text = c.name;
        _classIcon.set(classInfo);
        _className.text = classInfo.name;
        uint dungeonId = c.dungeon.dungeonId;
        // A dungeonId of 0 is the case with no dungeon entry. It reads the locale text instead of
        // looking up the dungeon master.
        if (dungeonId != 0)
        {
            _place.text = SingletonBase<DataManager>.getInstance().masterDungeon.get(dungeonId).name;
        }
        else
        {
            _place.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.franceNow).msg;
        }
        UIClassGrade.setGradePrefab(_gradeParent, classInfo.grade, _dispType);
    }
#endregion
}
