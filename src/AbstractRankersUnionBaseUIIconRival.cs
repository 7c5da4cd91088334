/*
 * Rival icon that shows the rank gap between the player's current character and a rival, plus the
 * rival's name and emblem. Subclasses supply the rival unit, and init refreshes the display right
 * after the base setup.
 */
using UnityEngine;

public abstract class AbstractRankersUnionBaseUIIconRival : AbstractRankersUnionBaseUIIcon {
    [SerializeField] private UILabel _rankLabel;
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private CharacterIconClassEmblem _emblem;
    protected abstract IRankersUnionBaseRankingRivalUnit rivalUnit { get; }

    protected override void init(GameObject followObj, Transform parent, RankersUnionBaseCamera cameraCtrl) {
        base.init(followObj, parent, cameraCtrl);
        this.updateDisp();
    }

    public override void updateDisp() {
        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        var mineChara = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
        var character = this.rivalUnit.character;
        var rankingId = this.rivalUnit.rankingId;
        // A ranking id of zero skips the rank text, so the label keeps whatever it held before.
        if (rankingId != 0) {
            var rankDispMap = mineChara.getRanking(rankingId).displayRank;
            var rank = character.getRanking(rankingId).displayRank;
            // Example: player display rank 10 and rival 7 gives the TOP_FIGHTERS text followed by
            // 3. Player 7 and rival 10 gives TOP_RIVALS followed by 3. Equal ranks take the else
            // branch and append 0.
            if (rankDispMap > rank)
                this._rankLabel.text = masterLocale.get(LocaleDef.COMMON.RUNION_EX_TOP_FIGHTERS).msg + (rankDispMap - rank);
            else
                this._rankLabel.text = masterLocale.get(LocaleDef.COMMON.RUNION_EX_TOP_RIVALS).msg + (rank - rankDispMap);
        }
        this._nameLabel.text = character.name;
        // The emblem is unset and then shown, so no avatar is passed in, unlike the friend and
        // passing icons.
        this._emblem.unset();
        this._emblem.disp();
    }

    protected override void Start() {
        base.Start();
        Sys.assert(this._rankLabel != null, "rankLabel is null.");
        Sys.assert(this._nameLabel != null, "nameLabel is null.");
        Sys.assert(this._emblem != null, "emblem is null.");
    }
}
