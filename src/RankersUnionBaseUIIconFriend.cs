/*
 * Follow icon for a friend unit that shows the character's name and avatar emblem. init refreshes
 * it once the unit is stored.
 */
using UnityEngine;

public class RankersUnionBaseUIIconFriend : AbstractRankersUnionBaseUIIcon {
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private CharacterIconClassEmblem _emblem;
    private RankersUnionBaseFriendUnit _charaCtrl;

    public override void updateDisp() {
        this._nameLabel.text = this._charaCtrl.character.name;
        this._emblem.set(this._charaCtrl.character.avatar);
        this._emblem.disp();
    }

    public void init(RankersUnionBaseFriendUnit character, Transform parent, RankersUnionBaseCamera cameraCtrl) {
        // updateDisp comes only after _charaCtrl is set, because it reads the character from it.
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
