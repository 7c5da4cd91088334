/*
 * The player's own follow icon. It displays no data, so updateDisp is empty, and init starts the
 * start tweener list after base setup.
 */
using UnityEngine;

public class RankersUnionBaseUIIconPlayer : AbstractRankersUnionBaseUIIcon {
    [SerializeField] private TweenersPlayer _player;

    public override void updateDisp() {
    }

    public void init(RankersUnionBasePlayerUnit character, Transform parent, RankersUnionBaseCamera cameraCtrl) {
        base.init(character.obj, parent, cameraCtrl);
        this._player.playStartTweenerList();
    }
}
