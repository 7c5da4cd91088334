/*
 * Follow icon for a passing unit that shows the character's name and avatar emblem. init refreshes
 * it once the unit is stored.
 */
using UnityEngine;

public class RankersUnionBaseUIIconPassing : AbstractRankersUnionBaseUIIcon {
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private CharacterIconClassEmblem _emblem;
    private RankersUnionBasePassingUnit _charaCtrl;

    public override void updateDisp() {
        this._nameLabel.text = this._charaCtrl.character.name;
        this._emblem.set(this._charaCtrl.character.avatar);
        this._emblem.disp();
    }

    public void init(RankersUnionBasePassingUnit character, Transform parent, RankersUnionBaseCamera cameraCtrl) {
        // updateDisp must follow the _charaCtrl assignment, because it reads the character from
        // that field.
        base.init(character.obj, parent, cameraCtrl);
        this._charaCtrl = character;
        this.updateDisp();
    }

    protected override void Start() {
        base.Start();
        Sys.assert(this._nameLabel != null, "nameLabel is null.");
        Sys.assert(this._emblem != null, "emblem is null.");
    }
}
