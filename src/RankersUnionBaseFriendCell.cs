/*
 * Scroll-list cell for an AbstractPlayer that shows its first enabled character's name and dungeon
 * location. Clicks are forwarded to a predicate supplied by init. Data comes from the inherited
 * scroll object, and updateView redraws the labels from it.
 */
using System;
using UnityEngine;

public class RankersUnionBaseFriendCell : AbstractScrollObject<AbstractPlayer> {
    [SerializeField] private UISprite _mainFrame;
    [SerializeField] private UILabel _playerName;
    [SerializeField] private UISprite _charaIcon;
    [SerializeField] private UILabel _grade;
    [SerializeField] private UILabel _charaName;
    [SerializeField] private UISprite _dungeonIcon;
    [SerializeField] private UILabel _dungeonName;
    [SerializeField] private UILabel _dungeonFloor;
    [SerializeField] private UIButtonCustom _button;
    private Predicate<AbstractPlayer> _onClick;

    public int height { get { return this._mainFrame.height; } }
    /// <summary>
    /// The frame height scaled by the button's pressed y scale. For example, height 100 with scale
    /// 0.9 gives 90.
    /// </summary>
    public float pressedHeight { get { return this._mainFrame.height * this._button.pressedScale.y; } }

    public void init(Predicate<AbstractPlayer> onClick) {
        this._onClick = onClick;
    }

    public void onClick() {
        // The predicate is wrapped in a lambda together with the window and icon close sounds.
        // With no predicate set, the lambda returns false instead of calling it.
        UIInteractionUtils.clickIconButtonProc(() => this._onClick != null && this._onClick(base.data), null, null, SoundDef.SE_COMMON.MENU_WINDOW_CLOSE, SoundDef.SE_COMMON.MENU_ICON_CLOSE, SoundDef.SE_COMMON.MENU_ICON_CLOSE);
    }

    protected override void Start() {
        base.Start();
        Sys.assert(this._mainFrame != null, "mainFrame is null.");
        Sys.assert(this._playerName != null, "playerName is null.");
        Sys.assert(this._charaIcon != null, "charaIcon is null.");
        Sys.assert(this._grade != null, "grade is null.");
        Sys.assert(this._charaName != null, "charaName is null.");
        Sys.assert(this._dungeonIcon != null, "dungeonIcon is null.");
        Sys.assert(this._dungeonName != null, "dungeonName is null.");
        Sys.assert(this._dungeonFloor != null, "dungeonFloor is null.");
        Sys.assert(this._button != null, "button is null.");
    }

    protected override void updateView() {
        // Only the first enabled character is shown, even if the player has several.
        var chara = base.data.getEnableCharacters().First();
        var dungeonId = chara.dungeon.dungeonId;
        // Dungeon id 0 skips the dungeon master lookup and uses the story dungeon name text
        // instead.
        if (dungeonId == 0) {
            this._dungeonName.text = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.STORY_DUNGEON_NAME_VALUE).msg;
        } else {
            var dungeonM = SingletonBase<DataManager>.getInstance().dungeon.get(dungeonId).m;
            this._dungeonName.text = dungeonM.name;
        }
        this._playerName.text = chara.name;
        this._charaName.text = chara.name;
        // The floor id is shown as a bare number with no extra text.
        this._dungeonFloor.text = chara.dungeon.floorId.ToString();
    }
}
